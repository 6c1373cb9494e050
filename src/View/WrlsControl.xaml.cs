/*
 * Code-behind for the wireless view that routes user actions to the ConfiguratorViewModel in
 * DataContext. Menu items create a wireless entry of the type named by their header. A button
 * turns on status refresh for the selected sensor and runs the status command. The list scrolls to
 * each newly selected item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using Fiber.ViewModel;
using Fiber.Service;
using Fiber.ModelRaw;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для WrlsControl.xaml
    /// </summary>
    public partial class WrlsControl : UserControl
    {
        public WrlsControl()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var mi = (MenuItem)sender;

            if (mi != null)
            {
                var vm = (ConfiguratorViewModel)DataContext; ;
                // The header text is looked up as a WirelessType description, and the resulting
                // integer is passed to the create command.
                int enumValue = EnumHelper.GetValueFromDescription<WirelessType>(mi.Header.ToString());
                if (vm.WrlsCreate.CanExecute)
                    vm.WrlsCreate.DoExecute(enumValue);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var vm = (ConfiguratorViewModel)DataContext;
            StateBt.Focus();
            vm.Wireless.SelectedWrlsSens.State.Refresh = true;
            if (vm.WrlsStat.CanExecute)
                vm.WrlsStat.DoExecute(false);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;

            if (e.AddedItems.Count > 0)
            {
                lb.ScrollIntoView(e.AddedItems[0]);
            }
        }
    }
}
