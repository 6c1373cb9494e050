/*
 * Shows a firmware update window over a FirmwareUpdaterViewModel. Loading the window calls
 * WindowLoaded, and a 30-second timer calls it again while SoftVerDev is still an empty string and
 * stops once it is not. The window closes when the view model raises UpdateIsSuccess.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Fiber.ViewModel;

namespace Fiber.View {
    /// <summary>
    /// Interaction logic for FirmwareUpdater.xaml
    /// </summary>
    public partial class FirmwareUpdater : Window {
        public FirmwareUpdaterViewModel vm;
        private DispatcherTimer timer;

        public FirmwareUpdater() {
            InitializeComponent();
            vm = new FirmwareUpdaterViewModel();
            vm.UpdateIsSuccess += UpdateIsSuccess;
            DataContext = vm;
            timer = new DispatcherTimer();
            timer.Tick += timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 30);
            timer.Start();
        }

        /// <summary>
        /// Closes whether result is true or false; s is not used.
        /// </summary>
        private void UpdateIsSuccess(bool result, string s) {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            vm.WindowLoaded();
        }

        private void timer_Tick(object sender, EventArgs e) {
            if(vm.SoftVerDev == "")
                vm.WindowLoaded();
            else
                timer.Stop();
        }
    }
}
