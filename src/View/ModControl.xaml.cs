/*
 * Code-behind for a module list control that reads ConfiguratorViewModel from DataContext.
 * InitControl applies the view model's module filter and selects the first item if nothing is
 * selected. Tab index 1 of MainTab starts technical-state refresh for the selected module through
 * ModStatusInf. Other tabs or CancelStatePolling stop it, and the tech button starts it for the
 * main module.
 */
using System.Windows;
using System.Windows.Threading;
using Fiber.Model;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ModControl.xaml
    /// </summary>
    public partial class ModControl : System.Windows.Controls.UserControl
    {
        public ModControl()
        {
            InitializeComponent();
        }

        public void InitControl()
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            // DataContext must already be set, or the cast gives null and this assignment throws.
            vm.ModCollectionView.Filter = vm.ModFilter;

            if (listBoxMod.SelectedItem == null)
            {
                if (listBoxMod.Items.Count > 0)
                {
                    // An empty list leaves the selection null.
                    listBoxMod.SelectedItem = listBoxMod.Items[0];
                }
            }
        }

        /// <summary>
        /// Отменяет авто Обновление
        /// </summary>
        public void CancelStatePolling()
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;

            if (vm != null && vm.SelectedMod != null)
            {
                MainTab.SelectedIndex = 0; // устанавливаем на первую вкладку
                vm.SelectedMod.Tech.Refresh = false;
                vm.PollingAbort();
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            if (vm == null) return;

            if (vm.SelectedMod == null) return;

            // Here the polled tab is index 1, not index 2 as in MSControl.
            if (MainTab.SelectedIndex == 1)
            {
                if (vm.SelectedMod.Tech.Refresh) return; // уже идет обновление?

                // Refresh is set before ModStatusInf runs and stays on even if the command cannot
                // execute.
                vm.SelectedMod.Tech.Refresh = true;
                if (vm.ModStatusInf.CanExecute)
                {
                    vm.ModStatusInf.DoExecute(false);
                }
            }
            else
            {
                vm.SelectedMod.Tech.Refresh = false;
                vm.PollingAbort();
            }
        }

        /// <summary>
        /// Напряжения: ModPolling polls only while Refresh is on, and its ModTechControl is on the
        /// state tab, which keeps polling because Refresh is already on.
        /// </summary>
        private void TechButton_Click(object sender, RoutedEventArgs e)
        {
            Fiber.ViewModel.ConfiguratorViewModel vm = (Fiber.ViewModel.ConfiguratorViewModel)DataContext;
            // This works on SelectedMainMod, not SelectedMod, and sets its Refresh before
            // switching to tab 1 and running ModMainTechInf.
            vm.SelectedMainMod.Tech.Refresh = true;
            MainTab.SelectedIndex = 1;
            if (vm.ModMainTechInf.CanExecute)
                vm.ModMainTechInf.DoExecute(false);
        }

        private void ListBoxMod_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ListBox lbx = sender as System.Windows.Controls.ListBox;

            if (e.AddedItems.Count > 0)
            {
                // The newly selected item is scrolled into view. lbx is null if the sender is not
                // a ListBox.
                lbx.ScrollIntoView(e.AddedItems[0]);
            }
        }
    }
}
