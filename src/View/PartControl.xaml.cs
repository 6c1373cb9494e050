/*
 * Code-behind for a part view that reads its ConfiguratorViewModel from DataContext and drives it
 * from tab and menu events. Choosing tab index 2 starts state polling through the PartStat
 * command. Leaving that tab, or calling CancelStatePolling, clears the selected part's
 * State.Refresh flag and calls PollingAbort. Menu handlers set or clear Exclusion on every loop
 * entry of the selected part type. Opening a submenu re-raises the lock-related property
 * notifications so their bindings re-read current values.
 */
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for PartControl.xaml
    /// </summary>
    public partial class PartControl : UserControl
    {
        #region constructor

        public PartControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Event stuff 

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Index 2 is the same tab that OnSelectionChanged treats as the polling tab.
            MainPartTab.SelectedIndex = 2;
        }

        private void ExcludeAll(object sender, RoutedEventArgs e)
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if(vm.SelectedPart == null) return;
            // ExcludeAll sets Exclusion to true on every entry of the selected part type's
            // collection, and IncludeAll sets it to false; an empty collection changes nothing.
            foreach (var str in vm.SelectedPart.SelectedPartTypeOn.LoopTypeONCollection)
            {
                str.Exclusion = true;
            }
        }

        private void IncludeAll(object sender, RoutedEventArgs e)
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm.SelectedPart == null) return;
            foreach (var str in vm.SelectedPart.SelectedPartTypeOn.LoopTypeONCollection)
            {
                str.Exclusion = false;
            }
        }


        #endregion


        #region Event Handler

        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // SubmenuOpened is a routed event that bubbles, so nested submenus also reach this
            // handler; comparing sender with Source lets only the item whose own submenu opened
            // raise the notifications.
            if (sender == e.Source)
            {
                MenuItem menuOpen = sender as MenuItem;
                ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
                if (vm.SelectedPart != null)
                {
                    // Raising PropertyChanged by name, with no value changed, makes bound menu
                    // items re-read these lock flags just as the menu appears.
                    vm.SelectedPart.OnPropertyChanged("SettingType1IsLocked");
                    vm.SelectedPart.OnPropertyChanged("SettingType2IsLocked");
                    vm.SelectedPart.OnPropertyChanged("SettingType3IsLocked");
                    vm.SelectedPart.OnPropertyChanged("SettingType4IsLocked");
                    vm.SelectedPart.OnPropertyChanged("AllPartIsLocked");
                    vm.SelectedPart.OnPropertyChanged("ObjIsLocked");
                    vm.SelectedPart.OnPropertyChanged("ObjIsUnLocked");
                }
            }
        }

        public void CancelStatePolling()
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm != null && vm.SelectedPart != null)
            {
                // Switches back to the first tab, then clears Refresh and stops polling, the same
                // steps OnSelectionChanged takes for any tab other than index 2.
                MainPartTab.SelectedIndex = 0;
                vm.SelectedPart.State.Refresh = false;
                vm.PollingAbort();
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm == null) return;
            if (vm.SelectedPart == null) return;
            if (MainPartTab.SelectedIndex == 2)
            {
                // Refresh works as a started flag: repeated selection events while tab 2 stays
                // selected return here instead of starting a second poll.
                if (vm.SelectedPart.State.Refresh) return;
                vm.SelectedPart.State.Refresh = true;
                if (vm.PartStat.CanExecute)
                {
                    vm.PartStat.DoExecute(false);
                }
            }
            else
            {
                // Any tab other than index 2 stops state polling for the selected part.
                vm.SelectedPart.State.Refresh = false;
                vm.PollingAbort();
            }
        }
        #endregion
    }
}
