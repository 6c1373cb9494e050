/*
 * Hosts the configurator window and binds it to a ConfiguratorViewModel that it creates itself.
 * When the tree selection changes, it stops state polling on the control shown for the previously
 * selected block. It then hands the newly selected block to the view model. Closing the window
 * runs the view model's closing command.
 */
using System.Windows.Controls;
using System.Windows;
using Fiber.Model;
using Fiber.ViewModel;

namespace Fiber.View
{
	public partial class Configurator : Window
	{
		public ConfiguratorViewModel configuratorVM;

		public Configurator() {
			InitializeComponent();
			configuratorVM = new ConfiguratorViewModel();
			DataContext = configuratorVM;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			configuratorVM.WindowClosing.DoExecute(null);
		}

		private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
			// The view model is read back from DataContext, not from the field, and the handler
			// returns if no context is set.
			ConfiguratorViewModel CfgVM = (ConfiguratorViewModel)DataContext;
			if (CfgVM == null) return;
			TreeViewItem item;
			BlockItem port;

			// проверим был ли до этого выделен другой элемент дерева
			item = (TreeViewItem)e.OldValue;
			if (item != null) {
				port = (BlockItem)item.Tag;
				if (port != null) {
					// Dispatch is by the control's Name, so a control whose Name matches none of
					// these cases gets no cancel call.
					switch (port.CurControl.Name) {
						case "ModulCtrl":
							((ModControl)port.CurControl).CancelStatePolling();
							break;
						case "MSCtrl":
							((MSControl)port.CurControl).CancelStatePolling();
							break;
						case "PartCtrl":
							((PartControl)port.CurControl).CancelStatePolling();
							break;
						case "ZoneCtrl":
							((ZoneControl)port.CurControl).CancelStatePolling();
							break;
						case "ShCtrl":
							((ShControl)port.CurControl).CancelStatePolling();
							break;
						case "WifiCtrl":
							((WifiControl)port.CurControl).CancelStatePolling();
							break;
					}
				}
			}
			// выводим информации на контроллер
			item = (TreeViewItem)e.NewValue;
			if (item == null) return;
			port = (BlockItem)item.Tag;
			CfgVM.SelectedBlock = port;
			// For the block titled "Пользователи", the user-selection correction command runs with
			// false, but only when its CanExecute is true.
			if (port != null && port.Title == "Пользователи") {
				if (CfgVM.СorrectUserSelection.CanExecute) CfgVM.СorrectUserSelection.DoExecute(false);
			}
		}
	}
}
