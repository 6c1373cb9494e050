/*
 * Dialog that lets the user pick sensors for a zone, bound to a ConfiguratorViewModel passed as
 * the first constructor argument. When it loads, it asks the model to compose the sensor list for
 * the selected zone. Use, Replace, Show and ShowDialog keep at most one open instance by scanning
 * Application.Current.Windows. They either return it, close and recreate it, activate it, or
 * create a new one. Clicking a column header flips every sensor's Active flag.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Model;
using Fiber.ViewModel;

namespace Fiber.View.ConfiguratorControls.Zone
{
    /// <summary>
    /// Interaction logic for AddLoopDialog.xaml
    /// </summary>
    public partial class AddLoopDlg : Window
    {
        /// <summary>
        /// Holds the instance last created by Replace, Show or ShowDialog.
        /// </summary>
        private object window;

        public AddLoopDlg(params object[] Args)
        {
            InitializeComponent();
            // Loaded and the header handler cast DataContext to ConfiguratorViewModel, so Args[0]
            // must be one.
            sensorsList.DataContext = Args[0];
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var model = (ConfiguratorViewModel) sensorsList.DataContext;

            model.SensorsCompose(model.SelectedZone);
        }

        /// <summary>
        /// Returns the first open AddLoopDlg, or null when none is open.
        /// </summary>
        public AddLoopDlg Use()
        {
            foreach (Window window in Application.Current.Windows)
                if (window is AddLoopDlg)
                    return (AddLoopDlg) window;
            return null;
        }

        public void Replace(params object[] Args)
        {
            foreach (Window win in Application.Current.Windows)
                if (win is AddLoopDlg)
                    win.Close();
            // Any open instances are closed before a fresh non-modal one is shown.
            window = Args.Length == 0 ? new AddLoopDlg() : new AddLoopDlg(Args);
            (window as Window)?.Show();
        }

        public void Show(params object[] Args)
        {
            foreach (Window win in Application.Current.Windows)
                if (win is AddLoopDlg)
                {
                    // An open instance is brought forward and the new arguments are ignored.
                    win.Activate();
                    return;
                }

            window = Args.Length == 0 ? new AddLoopDlg() : new AddLoopDlg(Args);
            (window as Window)?.Show();
        }

        public bool? ShowDialog(params object[] Args)
        {
            foreach (Window win in Application.Current.Windows)
                if (win is AddLoopDlg)
                {
                    win.Activate();
                    // Returns null, not false, when an instance is already open, so callers must
                    // handle null.
                    return null;
                }

            window = Args.Length == 0 ? new AddLoopDlg() : new AddLoopDlg(Args);
            return (window as Window)?.ShowDialog();
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting true closes the dialog and makes ShowDialog return true; the Esc handler's
            // plain Close yields false.
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GridViewColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            var model = (ConfiguratorViewModel) sensorsList.DataContext;
            // Each flag is toggled on its own, so a mix is inverted, not unified: Active true,
            // false becomes false, true.
            foreach (var sensors in model.SensorsCollection)
                sensors.Active = !sensors.Active;
        }
    }
}
