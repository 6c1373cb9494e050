/*
 * Code-behind for the outputs view that preselects the first virtual output when nothing is
 * selected. It switches status polling on when the tab at index 1 is chosen and off for any other
 * tab. It also scrolls the output list to each newly selected item. The ConfiguratorViewModel in
 * DataContext supplies the outputs, the selected output and the polling commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fiber.ViewModel;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для OutControl.xaml
    /// </summary>
    public partial class OutControl : UserControl
    {
        public OutControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes DataContext is already a ConfiguratorViewModel, and with an empty output list
        /// the selection stays null.
        /// </summary>
        public void InitControl()
        {
            var cvm = (ConfiguratorViewModel)DataContext;

            if (listBoxOut.SelectedItem == null && cvm.CurrentVirtualPart != null)
            {
                if (cvm.CurrentVirtualPart.VirtualOutCollection.Count > 0)
                    listBoxOut.SelectedItem = cvm.CurrentVirtualPart.VirtualOutCollection[0];
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var tc = sender as TabControl;
            if (tc == null) return;

            var cvm = (ConfiguratorViewModel)DataContext;
            if (cvm == null) return;

            // Without a selected output there is no state to toggle, so nothing is subscribed or
            // polled.
            if (cvm.SelectedOut == null) return;

            cvm.FuncOutEventSubscribe();

            if (tc.SelectedIndex == 1) // вкладка статус выхода
            {
                // A set Refresh flag means polling was already started, so reselecting the tab
                // does not start it again.
                if (cvm.SelectedOut.State.Refresh) return;
                cvm.SelectedOut.State.Refresh = true;
                if (cvm.OutStat.CanExecute)                
                    cvm.OutStat.DoExecute(false);                
            }
            else
            {
                 // Any other tab clears the flag and stops polling.
                 cvm.SelectedOut.State.Refresh = false;
                 cvm.PollingAbort();
            }           
        }

        private void ListBoxOut_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;

            if (e.AddedItems.Count > 0)
            {
                lb.ScrollIntoView(e.AddedItems[0]);
            }
        }
    }
}
