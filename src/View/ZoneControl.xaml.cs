/*
 * Code-behind for the zone editor control, whose DataContext is cast to a ConfiguratorViewModel.
 * InitControl picks the first zone of the current virtual part when the zone list has no
 * selection. OnSelectionChanged ties state polling of the selected zone to the tab shown: tab
 * index 1 starts polling, any other tab stops it. CancelStatePolling returns to tab 0 and aborts
 * polling, and list box selection changes scroll the newly added item into view.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Properties;
using Fiber.ViewModel;
using Fiber.Model;
using Microsoft.Win32;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для ZoneControl.xaml
    /// </summary>
    public partial class ZoneControl : UserControl
    {

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MainZoneTab.SelectedIndex = 1;
        }

        public ZoneControl()
        {
            InitializeComponent();
        }

        public void InitControl()
        {
            ConfiguratorViewModel ConfVM = (ConfiguratorViewModel)DataContext;
            // Runs only when the list has no selection and a virtual part exists; an empty zone
            // collection leaves everything unselected.
            if (listBoxZone.SelectedItem == null
                && ConfVM.CurrentVirtualPart != null)
                if (ConfVM.CurrentVirtualPart.VirtualZoneCollection.Count > 0)
                {
                    ConfVM.CurrentVirtualPart.CurrentVirtualZone = ConfVM.CurrentVirtualPart.VirtualZoneCollection[0];
                    listBoxZone.SelectedItem = ConfVM.CurrentVirtualPart.VirtualZoneCollection[0];
                    ConfVM.OnPropertyChanged("ZonaIsSelected");
                }
        }

        private void ZoneTypeLoopItemsCombo_Click(object sender, RoutedEventArgs e)
        {
        }

        public void CancelStatePolling()
        {
            ConfiguratorViewModel ConfVM = (ConfiguratorViewModel)DataContext;
            // With no view model or no selected zone, nothing happens, including the tab switch.
            if (ConfVM != null && ConfVM.SelectedZone != null)
            {
                MainZoneTab.SelectedIndex = 0;
                ConfVM.SelectedZone.State.Refresh = false;
                ConfVM.PollingAbort();
            }
        }

        //For info on scrolling into view in a list box, see:
        //http://msdn.microsoft.com/en-us/library/ms751462.aspx
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (e.AddedItems.Count > 0)
                listBox.ScrollIntoView(e.AddedItems[0]);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            ConfiguratorViewModel ConfVM = (ConfiguratorViewModel)DataContext;
            if (ConfVM == null) return;
            if (ConfVM.SelectedZone == null) return;
            if (MainZoneTab.SelectedIndex == 1)
            {
                // Refresh already true means polling was started earlier, so selecting the tab
                // again does not start a second poll.
                if (ConfVM.SelectedZone.State.Refresh == true) return;
                ConfVM.SelectedZone.State.Refresh = true;
                if (ConfVM.ZoneStat.CanExecute)
                {
                    ConfVM.ZoneStat.DoExecute(false);
                }
            }
            else
            {
                // Clearing Refresh here lets the next visit to tab 1 start polling again.
                ConfVM.SelectedZone.State.Refresh = false;
                ConfVM.PollingAbort();
            }
        }
    }
}
