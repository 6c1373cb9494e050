/*
 * A WPF dialog that collects settings for one device entry and writes them into an AddLadogaVM,
 * which also serves as its DataContext. Choosing a control period (timeCtrl) rebuilds the 15-entry
 * missList for that period. The miss interval then sets the base K from GetMinTOtime, from which
 * the timeOutCtrl list is rebuilt, and choosing a radio module rebuilds the literw list. Each
 * refill clears and reloads an ObservableCollection in place and tries to keep the previous
 * selection. On OK the selections and the parsed text fields are copied into vm and DialogResult
 * is set to true.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для DialogAddLadogaRK.xaml
    /// </summary>
    public partial class DialogAddLadogaRK : Window
    {
        /// <summary>
        /// Built in the constructor and set as DataContext. BtnDialogOk_Click overwrites several of
        /// its properties from the current controls.
        /// </summary>
        public AddLadogaVM vm;


        /// <summary>
        /// Returns the miss interval in seconds: (missList index + 2) times the step for the chosen
        /// timeCtrl period. For example, period 3 with miss index 4 gives 6 * 60 = 360. An
        /// unselected missList (-1) counts as a multiplier of 1, and a period index outside 0..5
        /// gives 0.
        /// </summary>
        private int GetMissControlTime ()
        {
            int tpr = 0;

            switch (timeCtrl.SelectedIndex)
            {
                case 0:
                    tpr = (missList.SelectedIndex + 2)*10; break;
                case 1:
                    tpr = (missList.SelectedIndex + 2)*15; break;
                case 2:
                    tpr = (missList.SelectedIndex + 2)*30; break;
                case 3:
                    tpr = (missList.SelectedIndex + 2)*60; break;
                case 4:
                    tpr = (missList.SelectedIndex + 2) * 60 * 5; break;
                case 5:
                    tpr = (missList.SelectedIndex + 2) * 60 * 10; break;
            }
            
            return tpr;
        }

        /// <summary>
        /// Turns the miss interval into the base K for the timeout list: whole minutes, at least
        /// 10, rounded up to a multiple of 10, then doubled. For example, period 4 with miss index
        /// 2 gives 1200 s, then 20 min, then 40. The largest case, period 5 with miss index 14,
        /// gives 9600 s, then 160 min, then 320.
        /// </summary>
        private int GetMinTOtime ()
        {
            // Before the XAML element exists, this falls back to a fixed base instead of reading
            // the controls.
            if (timeCtrl == null) return 600;
            int miss = GetMissControlTime();
            // Integer division drops leftover seconds, so 90 s becomes 1 minute before the floor
            // of 10 applies.
            int min = (miss / 60);

            if (min < 10) min = 10;

            min = (int)Math.Ceiling(min / (float)(10)) * 10;

            return min * 2;
        }

        /// <summary>
        /// These three collections back the timeout, miss and radio-channel combo boxes. They are
        /// cleared and refilled in place, so the ItemsSource assigned once in the constructor keeps
        /// showing current contents.
        /// </summary>
        private readonly ObservableCollection<string> timeOutItems = new ObservableCollection<string>();
        private readonly ObservableCollection<string> missListItems = new ObservableCollection<string>();
        private readonly ObservableCollection<string> literasItems = new ObservableCollection<string>();

        /// <summary>
        /// timeCtrlIdx is stored in vm.TimeControl unchanged, but on OK that property gets
        /// timeCtrl.SelectedIndex + 1. miss fills both Miss and MissTimeIndex.
        /// </summary>
        public DialogAddLadogaRK(int newAdr = 1, int liter = 1, int timeCtrlIdx = 4, int miss = 2, int radio = 0, bool oneAdr = false, sbyte timeOutCtrlIdx = 0, byte restoreTime = 0, bool showAddr = false)
        {
            InitializeComponent();
            // The first fill uses whatever timeCtrl selection the XAML sets. The missList is
            // filled before GetMinTOtime reads its selection.
            FillMissList(timeCtrl.SelectedIndex);
            FillList(GetMinTOtime());

            FillLiteras();

            missList.ItemsSource = missListItems;
            timeOutCtrl.ItemsSource = timeOutItems;
            literw.ItemsSource = literasItems;

            vm = new AddLadogaVM()
            {
                Miss = miss,
                Liter = liter,
                Adr = newAdr,
                TimeControl = timeCtrlIdx,
                TimeOutControlIndex = timeOutCtrlIdx,
                MissTimeIndex = miss,
                Radio = radio,
                OneAdr = oneAdr,
                RestoreTime = restoreTime,
            };


            this.DataContext = vm;

        }

        /// <summary>
        /// Fills the channel list with "1".."4" when radio index 0 is chosen, and with "1".."8"
        /// otherwise. It keeps the previous selection if it still fits and falls back to the first
        /// entry if the list got shorter. No selection (-1) stays -1.
        /// </summary>
        private void FillLiteras ()
        {
            int basic = literw.SelectedIndex;

            literasItems.Clear();

            for (int idx = (radio.SelectedIndex == 0 ? 5 : 9), n = 1; n < idx; n++)
            {
                literasItems.Add(n.ToString());
            }

            if (basic != -1)
            {
                if (literasItems.Count <= basic) basic = 0;
            }
            literw.SelectedIndex = basic;
        }

        /// <summary>
        /// Builds 20 entries: K/2 first, then K, K+20, … K+360, each suffixed with " мин". With K =
        /// 40 that is 20, 40, 60 … 400. The count never changes, so the restored index stays in
        /// range.
        /// </summary>
        private void FillList (double K)
        {
            int basic = timeOutCtrl.SelectedIndex;

            timeOutItems.Clear();
            timeOutItems.Add((K / 2d).ToString() + " мин");

            for (var n = 0; n < 19; n++)
            {
                timeOutItems.Add((K + (20*n)).ToString() + " мин");
            }

            timeOutCtrl.SelectedIndex = basic;
        }

        /// <summary>
        /// Loads 15 preset labels for the period index. Their first figures match
        /// GetMissControlTime: entry i of period 0 reads (i+2)*10 seconds, and periods 3–5 are
        /// shown in minutes. The previous missList index is restored afterwards.
        /// </summary>
        private void FillMissList(int Index)
        {
            int basic = missList.SelectedIndex;
            
            missListItems.Clear();

            switch (Index)
            {
                case 0:
                    {
                        missListItems.Add ("20 c (1 пропуск)");
                        missListItems.Add ("30 c (2 пропуска)");
                        missListItems.Add("40 c (3 пропуска)");
                        missListItems.Add("50 c (4 пропуска)");
                        missListItems.Add("60 c (5 пропусков)");
                        missListItems.Add("70 c (6 пропусков)");
                        missListItems.Add("80 c (7 пропусков)");
                        missListItems.Add("90 c (8 пропусков)");
                        missListItems.Add("100 c (9 пропусков)");
                        missListItems.Add("110 c (10 пропусков)");
                        missListItems.Add("120 c (11 пропусков)");
                        missListItems.Add("130 c (12 пропусков)");
                        missListItems.Add("140 c (13 пропусков)");
                        missListItems.Add("150 c (14 пропусков)");
                        missListItems.Add("160 c (15 пропусков)");
                    }
                    break;
                case 1:
                    {
                        missListItems.Add("30 c (1 пропуск)");
                        missListItems.Add("45 c (2 пропуска)");
                        missListItems.Add("60 c (3 пропуска)");
                        missListItems.Add("75 c (4 пропуска)");
                        missListItems.Add("90 c (5 пропусков)");
                        missListItems.Add("105 c (6 пропусков)");
                        missListItems.Add("120 c (7 пропусков)");
                        missListItems.Add("135 c (8 пропусков)");
                        missListItems.Add("150 c (9 пропусков)");
                        missListItems.Add("165 c (10 пропусков)");
                        missListItems.Add("180 c (11 пропусков)");
                        missListItems.Add("195 c (12 пропусков)");
                        missListItems.Add("210 c (13 пропусков)");
                        missListItems.Add("225 c (14 пропусков)");
                        missListItems.Add("240 c (15 пропусков)");
                    }
                    break;
                case 2:
                    {
                        missListItems.Add("60 c (1 пропуск)");
                        missListItems.Add("90 c (2 пропуска)");
                        missListItems.Add("120 c (3 пропуска)");
                        missListItems.Add("150 c (4 пропуска)");
                        missListItems.Add("180 c (5 пропусков)");
                        missListItems.Add("210 c (6 пропусков)");
                        missListItems.Add("240 c (7 пропусков)");
                        missListItems.Add("270 c (8 пропусков)");
                        missListItems.Add("300 c (9 пропусков)");
                        missListItems.Add("330 c (10 пропусков)");
                        missListItems.Add("360 c (11 пропусков)");
                        missListItems.Add("390 c (12 пропусков)");
                        missListItems.Add("420 c (13 пропусков)");
                        missListItems.Add("450 c (14 пропусков)");
                        missListItems.Add("480 c (15 пропусков)");
                    }
                    break;
                case 3:
                    {
                        missListItems.Add("2 м (1 пропуск)");
                        missListItems.Add("3 м (2 пропуска)");
                        missListItems.Add("4 м (3 пропуска)");
                        missListItems.Add("5 м (4 пропуска)");
                        missListItems.Add("6 м (5 пропусков)");
                        missListItems.Add("7 м (6 пропусков)");
                        missListItems.Add("8 м (7 пропусков)");
                        missListItems.Add("9 м (8 пропусков)");
                        missListItems.Add("10 м (9 пропусков)");
                        missListItems.Add("11 м (10 пропусков)");
                        missListItems.Add("12 м (11 пропусков)");
                        missListItems.Add("13 м (12 пропусков)");
                        missListItems.Add("14 м (13 пропусков)");
                        missListItems.Add("15 м (14 пропусков)");
                        missListItems.Add("16 м (15 пропусков)");
                    }
                    break;
                case 4:
                    {
                        missListItems.Add("10 м (1 пропуск)");
                        missListItems.Add("15 м (2 пропуска)");
                        missListItems.Add("20 м (3 пропуска)");
                        missListItems.Add("25 м (4 пропуска)");
                        missListItems.Add("30 м (5 пропусков)");
                        missListItems.Add("35 м (6 пропусков)");
                        missListItems.Add("40 м (7 пропусков)");
                        missListItems.Add("45 м (8 пропусков)");
                        missListItems.Add("50 м (9 пропусков)");
                        missListItems.Add("55 м (10 пропусков)");
                        missListItems.Add("60 м (11 пропусков)");
                        missListItems.Add("65 м (12 пропусков)");
                        missListItems.Add("70 м (13 пропусков)");
                        missListItems.Add("75 м (14 пропусков)");
                        missListItems.Add("80 м (15 пропусков)");
                    }
                    break;
                case 5:
                    {
                        missListItems.Add("20 м (1 пропуск)");
                        missListItems.Add("30 м (2 пропуска)");
                        missListItems.Add("40 м (3 пропуска)");
                        missListItems.Add("50 м (4 пропуска)");
                        missListItems.Add("60 м (5 пропусков)");
                        missListItems.Add("70 м (6 пропусков)");
                        missListItems.Add("80 м (7 пропусков)");
                        missListItems.Add("90 м (8 пропусков)");
                        missListItems.Add("100 м (9 пропусков)");
                        missListItems.Add("110 м (10 пропусков)");
                        missListItems.Add("120 м (11 пропусков)");
                        missListItems.Add("130 м (12 пропусков)");
                        missListItems.Add("140 м (13 пропусков)");
                        missListItems.Add("150 м (14 пропусков)");
                        missListItems.Add("160 м (15 пропусков)");
                    }
                    break;
            }
            missList.SelectedIndex = basic;
        }

        private void Miss_SelectionChanged (object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// SelectionChanged can fire while InitializeComponent is still creating controls, so the
        /// null checks skip work until timeRest and timeCtrl exist. A new period changes the miss
        /// intervals, so both dependent lists are rebuilt in order.
        /// </summary>
        private void OnSelect(object sender, RoutedEventArgs e)
        {
            if (timeRest == null) return;
            if (timeCtrl == null) return;

            FillMissList(timeCtrl.SelectedIndex);
            FillList(GetMinTOtime());

        }

        /// <summary>
        /// A new miss selection only changes K, so only the timeout list is rebuilt.
        /// </summary>
        private void OnSelect2(object sender, RoutedEventArgs e)
        {
            if (timeCtrl == null) return;
            FillList(GetMinTOtime());
        }

        /// <summary>
        /// Assignments run in order, so if parsing literw.Text or adr.Text throws, the properties
        /// set before it have already changed in vm. The error is logged, a message is shown, and
        /// the dialog stays open with DialogResult unset.
        /// </summary>
        private void BtnDialogOk_Click (object sender, RoutedEventArgs e)
        {
            try
            {
                vm.TimeControl = timeCtrl.SelectedIndex + 1;
                vm.Miss = missList.SelectedIndex;
                vm.TimeOutControlIndex = (sbyte)timeOutCtrl.SelectedIndex;
                vm.Radio = radio.SelectedIndex;
                vm.Liter = int.Parse(literw.Text);
                vm.Adr = int.Parse(adr.Text);
            }
            catch (Exception Ex)
            {
                Service.Log.Err (Ex);
                new DialogMessage("Ошибка во введенных параметрах !").ShowDialog();
                return;
            }

            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, and vm keeps its
        /// constructor values.
        /// </summary>
        private void BtnDialogEsc_Click (object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// The handler can run before literw is created during XAML loading, hence the guards. A
        /// new module changes how many channels exist, so the list is refilled.
        /// </summary>
        private void RadioModuleSelected(object sender, SelectionChangedEventArgs e)
        {
            if (radio == null) return;
            if (literw == null) return;

            FillLiteras();
        }

        private void Miss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
