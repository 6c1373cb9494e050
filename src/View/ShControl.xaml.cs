/*
 * Code-behind that starts and stops state polling for the selected Sh object as its tabs change.
 * It follows the same scheme as the part view, but uses tab index 1 and the LoopStat command.
 * Selecting that tab sets SelectedSh.State.Refresh and executes LoopStat. Selecting any other tab,
 * or calling CancelStatePolling, clears the flag and calls PollingAbort on the view model.
 */
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ShControl.xaml
    /// </summary>
    public partial class ShControl : UserControl
    {
        #region constructor

        public ShControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods
        public void CancelStatePolling()
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm != null && vm.SelectedSh != null)
            {
                // Returns to the first tab, then clears Refresh and aborts polling, as leaving the
                // state tab does.
                MainShTab.SelectedIndex = 0;
                vm.SelectedSh.State.Refresh = false;
                vm.PollingAbort();
            }
        }
        #endregion


        #region Event Handler

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm == null) return;
            if (vm.SelectedSh == null) return;

            if (MainShTab.SelectedIndex == 1) //Состояние
            {
                // If Refresh is already true, polling has been started, so a repeated selection
                // event on tab 1 returns here without running LoopStat again.
                if (vm.SelectedSh.State.Refresh) return;
                vm.SelectedSh.State.Refresh = true;
                if (vm.LoopStat.CanExecute)
                {
                    vm.LoopStat.DoExecute(false);
                }
            }
            else
            {
                // Any tab except index 1 stops polling.
                vm.SelectedSh.State.Refresh = false;
                vm.PollingAbort();
            }
        }

      #endregion
    }
}
