/*
 * Collects settings for a new radio device and hands them to the caller through the public vm
 * field. Choosing an entry in timeCtrl rebuilds the timeout list in timeOutItems, keeping the same
 * timeout position. On OK, the selections are copied into vm and DialogResult is set. Bad input
 * instead shows an error and keeps the dialog open.
 */
using Fiber.Service;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View.WrlsDialog
{
    /// <summary>
    /// ЛОГИКА ВЗАИМОДЕЙСТВИЯ ДЛЯ DialogAddAstraM.xaml
    /// </summary>
    public partial class DialogAddAstraM : Window
    {
        /// <summary>
        /// Backing list for timeOutCtrl, rebuilt in place by FillList so the binding set in the
        /// constructor stays valid.
        /// </summary>
        ObservableCollection<string> timeOutItems = new ObservableCollection<string>();
        public AddAstraVM vm;

        public DialogAddAstraM()
        {
            InitializeComponent();            
            // Starts with multiplier 3, which matches timeCtrl index 0 in OnSelect.
            FillList(3);
            timeOutCtrl.ItemsSource = timeOutItems;
            vm = new AddAstraVM() { Liter = 0, TimeControl = 0 };
            this.DataContext = vm;
        }

        void FillList(double K)
        {
            // Always produces six entries. For K = 3 they are "3 мин (БРШС)", "30 мин", "60 мин",
            // "90 мин", "120 мин" and "150 мин".
            timeOutItems.Clear();
            timeOutItems.Add(K.ToString() + " мин (БРШС)");
            for (int i = 1; i < 6; i++)
            {
                timeOutItems.Add((K * i * 10).ToString() + " мин");
            }

        }

        private void OnSelect(object sender, RoutedEventArgs e)
        {
            // Clear drops the current selection, so the timeout index is saved first and restored
            // afterwards. Every list has six items, so a saved index of 0 to 5 stays valid.
            int s = timeOutCtrl.SelectedIndex;
            switch (timeCtrl.SelectedIndex)
            {
                // Indices 0 to 7 map to multipliers 3 to 10; indices 8 to 11 map to 15, 20, 30 and
                // 40. Any other index leaves the list unchanged.
                case 0:
                    FillList(3);
                    break;
                case 1:
                    FillList(4);
                    break;
                case 2:
                    FillList(5);
                    break;
                case 3:
                    FillList(6);
                    break;
                case 4:
                    FillList(7);
                    break;
                case 5:
                    FillList(8);
                    break;
                case 6:
                    FillList(9);
                    break;
                case 7:
                    FillList(10);
                    break;
                case 8:
                    FillList(15);
                    break;
                case 9:
                    FillList(20);
                    break;
                case 10:
                    FillList(30);
                    break;
                case 11:
                    FillList(40);
                    break;

            }           
            timeOutCtrl.SelectedIndex = s;

        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This index+1 value survives only if the switch below matches no case. For
                // example, no selection (-1) gives 0.
                vm.TimeControl = (byte)(timeCtrl.SelectedIndex + 1);
                // Stores the position in the list, not the minutes, so -1 means no timeout was
                // chosen.
                vm.TimeOutControl = (sbyte)timeOutCtrl.SelectedIndex;

                switch (timeCtrl.SelectedIndex)
                {
                    case 0:
                        vm.TimeControl = 3;
                        break;
                    case 1:
                        vm.TimeControl = 4;
                        break;
                    case 2:
                        vm.TimeControl = 5;
                        break;
                    case 3:
                        vm.TimeControl = 6;
                        break;
                    case 4:
                        vm.TimeControl = 7;
                        break;
                    case 5:
                        vm.TimeControl = 8;
                        break;
                    case 6:
                        vm.TimeControl = 9;
                        break;
                    case 7:
                        vm.TimeControl = 10;
                        break;
                    case 8:
                        vm.TimeControl = 15;
                        break;
                    case 9:
                        vm.TimeControl = 20;
                        break;
                    case 10:
                        vm.TimeControl = 30;
                        break;
                    case 11:
                        vm.TimeControl = 40;
                        break;

                }

                // int.Parse throws on empty or non-numeric text, which the catch handles. The byte
                // cast keeps only the low 8 bits, so 256 becomes 0.
                vm.Liter = (byte)int.Parse(liter.Text);
                vm.RadioType = (byte)rtype.SelectedIndex;

                switch (timeRest.SelectedIndex)
                {
                    // Only the second entry sets a restore time of 10; every other index gives 0.
                    case 1:
                        vm.RestoreTime = 10;
                        break;
                    default:
                        vm.RestoreTime = 0;
                        break;

                }

            }
            catch (Exception ex)
            {
                Log.Err(ex);
                new DialogMessage("Ошибка во введенных параметрах !").ShowDialog();
                // Returns before DialogResult is set, so the window stays open for correction.
                return;
            }
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog returns false.
            Close();
        }
    }
}
