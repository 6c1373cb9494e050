/*
 * Lets the user choose miss-control, timeout, restore-time and litera settings, and writes the
 * chosen values into an AddLadogaVM that serves as the DataContext. The timeCtrl selection picks
 * which set of miss-count entries fills missList. timeCtrl and missList together give a
 * miss-control time in seconds, which GetMinTOtime turns into a base minute value K that FillList
 * uses to build the timeout entries. The selection handlers rebuild these lists in that order, and
 * each rebuild puts back the previously selected index. The radio selection sets how many litera
 * numbers are offered.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    ///     Interaction logic for DialogGetLadogaRK.xaml
    /// </summary>
    public partial class DialogGetLadogaRK : Window
    {
        /// <summary>
        /// Created in the constructor with the caller's initial values. BtnDialogOk_Click writes
        /// RestoreTime, TimeOutControlIndex and TimeOut into it, and it is public so those values
        /// can be read from outside the dialog.
        /// </summary>
        public AddLadogaVM vm;

        public DialogGetLadogaRK(sbyte timeOutCtrlIdx = 0, byte restoreTime = 0)
        {
            InitializeComponent();
            // The miss list is filled before the timeout list because GetMinTOtime reads
            // missList.SelectedIndex. With no selection the index is -1, so for timeCtrl index 0
            // the miss time is (-1+2)*10 = 10 s, which rounds to K = 10 and gives a timeout base
            // of 20 minutes.
            FillMissList(timeCtrl.SelectedIndex);
            FillList(GetMinTOtime());
            FillLiteras();


            // The collections are assigned as ItemsSource after filling. Later rebuilds clear and
            // refill these same instances, so the bindings stay in place.
            missList.ItemsSource = missListItems;
            timeOutCtrl.ItemsSource = timeOutItems;

            literw.ItemsSource = literasItems;

            vm = new AddLadogaVM
            {
                TimeOutControlIndex = timeOutCtrlIdx,
                RestoreTime = restoreTime
            };
            DataContext = vm;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these collections already exist
        /// when the constructor's Fill calls run.
        /// </summary>
        private readonly ObservableCollection<string> timeOutItems = new ObservableCollection<string>();
        private readonly ObservableCollection<string> missListItems = new ObservableCollection<string>();
        private readonly ObservableCollection<string> literasItems = new ObservableCollection<string>();

        /// <summary>
        /// Builds 20 timeout entries in minutes: K/2 first, then K, K+20 up to K+360. For K = 40
        /// the entries are 20, 40, 60 up to 400. The selected index is saved before Clear and
        /// restored afterwards, so the choice keeps its position while the minute values change.
        /// </summary>
        void FillList(double K)
        {
            int q = timeOutCtrl.SelectedIndex;
            this.timeOutItems.Clear();
            this.timeOutItems.Add((K/2).ToString() + " мин");
            for (var i = 0; i < 19; i++)
                this.timeOutItems.Add((K+20*i).ToString() + " мин");
            timeOutCtrl.SelectedIndex = q;
        }

        private void FillLiteras()
        {
            int idx = literw.SelectedIndex;
            this.literasItems.Clear();
            // Radio index 0 offers litera 1 to 4, and any other index offers 1 to 8. A saved index
            // past the new end, such as 6 after shrinking to four entries, drops to 0; -1 (no
            // selection) is kept.
            int max = radio.SelectedIndex == 0 ? 5 : 9;
            for (var i = 1; i < max; i++)
                this.literasItems.Add(i.ToString());
            if (idx != -1)
                if (literasItems.Count <= idx) idx = 0;
            literw.SelectedIndex = idx;
        }

        /// <summary>
        /// Each of the six sets has 15 entries, where entry i shows (i+2) times a step. The steps
        /// are 10 s, 15 s, 30 s, 1 min, 5 min or 10 min for Index 0 to 5, matching
        /// GetMissControlTime. An Index outside 0 to 5 leaves the list empty. Because every set has
        /// the same length, the restored index stays valid when switching sets.
        /// </summary>
        private void FillMissList(int Index)
        {
            int q = missList.SelectedIndex;
            this.missListItems.Clear();
            switch (Index)
            {
                case 0: missListItems.Add("20 c (1 пропуск)");
                    missListItems.Add("30 c (2 пропуска)");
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
                    break;
                case 1: missListItems.Add("30 c (1 пропуск)");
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
                    break;
                case 2: missListItems.Add("60 c (1 пропуск)");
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
                    break;
                case 3: missListItems.Add("2 м (1 пропуск)");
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
                    break;
                case 4: missListItems.Add("10 м (1 пропуск)");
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
                    break;
                case 5: missListItems.Add("20 м (1 пропуск)");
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
                    break;
            }

            missList.SelectedIndex = q;
        }

        /// <summary>
        /// Returns the miss-control time in seconds for the current selections, the same value the
        /// chosen missList entry displays. For example, timeCtrl 4 with missList index 2 gives
        /// (2+2)*300 = 1200 s, shown as "20 м". A timeCtrl index outside 0 to 5 yields 0.
        /// </summary>
        int GetMissControlTime()
        {
            int result = 0;
            switch (timeCtrl.SelectedIndex)
            {
                case 0: result = (missList.SelectedIndex + 2) * 10; break;
                case 1: result = (missList.SelectedIndex + 2) * 15; break;
                case 2: result = (missList.SelectedIndex + 2) * 30; break;
                case 3: result = (missList.SelectedIndex + 2) * 60; break;
                case 4: result = (missList.SelectedIndex + 2) * 60 * 5; break;
                case 5: result = (missList.SelectedIndex + 2) * 60 * 10; break;
            }
            return result;
        }

        /// <summary>
        /// Converts the miss time to whole minutes (integer division drops the seconds), raises it
        /// to at least 10, rounds it up to a multiple of 10 and doubles it. For example, 1500 s
        /// becomes 25, then 30, then 60; 390 s becomes 6, then 10, then 20. Once timeCtrl exists,
        /// the result is a multiple of 20 and at least 20.
        /// </summary>
        int GetMinTOtime()
        {
            // Before timeCtrl has been created, a fixed 600 is returned instead.
            if (timeCtrl == null) return 600;
            int missCtrl = GetMissControlTime();
            int K = (missCtrl/60);
            if (K < 10) K = 10;
            K = (int) System.Math.Ceiling((float) K/10)*10;
            return K*2;
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each timeRest step is worth 10, so index 3 stores 30.
                vm.RestoreTime = (byte) (timeRest.SelectedIndex*10);
                vm.TimeOutControlIndex = (sbyte) timeOutCtrl.SelectedIndex;
                // TimeOut follows the minute values shown in the list: K/2 for item 0, then K+20*(index-1).
                vm.TimeOut = timeOutCtrl.SelectedIndex == 0 ? GetMinTOtime()/2 : GetMinTOtime() + 20*(timeOutCtrl.SelectedIndex - 1);
            }
            catch (System.Exception ex)
            {
                Log.Err(ex);
                new DialogMessage("Ошибка во введенных параметрах !").ShowDialog();
            }
            // Setting DialogResult closes the dialog and makes ShowDialog return true. This line
            // sits after the try/catch, so it is reached on both paths.
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e) {
            // Closes without setting DialogResult, so ShowDialog returns false.
            Close();
        }

        /// <summary>
        /// Rebuilds the miss list for the current timeCtrl set, then the timeout list, whose base K
        /// depends on the miss selection. The null guards skip this work while those controls do
        /// not exist yet.
        /// </summary>
        private void OnSelect(object sender, RoutedEventArgs e) {
            if (timeRest == null) return;
            if (timeCtrl == null) return;
            FillMissList(timeCtrl.SelectedIndex);
            FillList(GetMinTOtime());
        }

        /// <summary>
        /// Rebuilds only the timeout list from the current selections and leaves the miss entries
        /// untouched.
        /// </summary>
        private void OnSelect2(object sender, RoutedEventArgs e) {
            if (timeCtrl == null) return;
            FillList(GetMinTOtime());
        }

        /// <summary>
        /// Rebuilds the litera list for the currently selected radio index.
        /// </summary>
        private void RadioModuleSelected(object sender, SelectionChangedEventArgs e) {
            if (radio == null) return;
            if (literw == null) return;
            FillLiteras();
        }

        private void TimeCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }
    }
}
