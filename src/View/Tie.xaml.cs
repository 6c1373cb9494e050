/*
 * Connection setup window: it fills the device and connection combos from enums, picks their
 * starting values from saved settings on a first start or from CurrentDevice otherwise, and
 * pre-fills SelectedTie fields from CurrentDevice. Changing the connection type swaps the view
 * model's CurControl between USB and web controls, and choosing device index 0 locks the
 * connection to index 0. Closing is passed to the view model's WindowClosing command.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Model;
using Fiber.Service;
using Fiber.ViewModel;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для Tie.xaml
    /// </summary>
    public partial class Tie
    {
        /// <summary>
        /// Used as DataContext by both constructors; this window's code sets its CurControl and
        /// SelectedTie fields directly.
        /// </summary>
        private TieViewModel tieViewModel = new TieViewModel();

        private bool isFirst;

        public Tie()
        {
            DataContext = tieViewModel;
            InitializeComponent();
            isFirst = true;
        }

        /// <summary>
        /// A call written as new Tie() binds to the parameterless constructor, which C# prefers
        /// over this one, so isFirst is false here unless true is passed.
        /// </summary>
        public Tie(bool isFirstStart = false)
        {
            InitializeComponent();
            DataContext = tieViewModel;
            isFirst = isFirstStart;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!FrameworkCheck.IsFit())
            {
                new DialogMessage("Необходимо установить обновление KB2468871 !").ShowDialog();
                Close();
            }

            // The selection handlers cast SelectedIndex back to the enums, so the combo item order
            // has to follow the enum values.
            EnumHelper.SetComboFromEnum<ConnectType>(ChosenTypeConnect);
            EnumHelper.SetComboFromEnumStrict<DeviceType>(ChosenTypeDevice);
            // Changing SelectedIndex raises SelectionChanged, so these assignments also create the
            // matching connection control and apply the device-type lock.
            if (isFirst)
            {
                ChosenTypeConnect.SelectedIndex = Properties.Settings.Default.LastChannel;
                ChosenTypeDevice.SelectedIndex = 1;
            }
            else
            {
                ChosenTypeConnect.SelectedIndex = (int)CurrentDevice.CurCon;
                ChosenTypeDevice.SelectedIndex = (int)CurrentDevice.CurDev;
                // Zero counts as unset: only nonzero stored values overwrite SelectedTie, and the
                // work password fills both the web and USB password fields.
                if (CurrentDevice.workPass != 0)
                {
                    tieViewModel.SelectedTie.PassWeb = CurrentDevice.workPass.ToString();
                    tieViewModel.SelectedTie.PassUsb = CurrentDevice.workPass.ToString();
                }
                if (CurrentDevice.sysId != 0) tieViewModel.SelectedTie.SysId = CurrentDevice.sysId.ToString();
                if (CurrentDevice.serNmb != 0) tieViewModel.SelectedTie.Serial = CurrentDevice.serNmb.ToString();
                if (CurrentDevice.remoteCode != 0) tieViewModel.SelectedTie.RemotePassword = CurrentDevice.remoteCode.ToString();

            }

            (tieViewModel?.CurControl as ImproveView)?.SetDefaultFocus();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The view model's command receives this window as its parameter.
            tieViewModel.WindowClosing.DoExecute(this);
        }

        private void ChosenTypeConnect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, or any value other than USB and Web, falls to default and clears
            // CurControl.
            switch ((ConnectType)(sender as ComboBox).SelectedIndex)
            {
                case ConnectType.USB:
                    tieViewModel.CurControl = new ByUsbControl();
                    break;
                case ConnectType.Web:
                    tieViewModel.CurControl = new ByWebControl();
                    break;
                default:
                    tieViewModel.CurControl = null;
                    break;
            }
        }

        private void ChosenTypeDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Device index 0 forces connection index 0 and disables the combo; any other device
            // re-enables it without changing the chosen connection.
            if (ChosenTypeDevice.SelectedIndex == 0)
            {
                ChosenTypeConnect.SelectedIndex = 0;
                ChosenTypeConnect.IsEnabled = false;
            }
            else
            {
                ChosenTypeConnect.IsEnabled = true;
            }
        }

    }
}
