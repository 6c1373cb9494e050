/*
 * Code-behind for a list view whose ConfiguratorViewModel comes from DataContext. InitControl sets
 * ModCollectionView's filter to PultFilter, makes sure listBoxPult has a selection, and then calls
 * RequestInfo. RequestInfo runs the PultInf command with a null parameter, but only when a view
 * model is present and the command reports CanExecute.
 */
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for PultControl.xaml
    /// </summary>
    public partial class PultControl : UserControl
    {
        #region constructor

        public PultControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods
        public void InitControl()
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            vm.ModCollectionView.Filter = vm.PultFilter;
            // An existing selection is kept; the first item is chosen only when nothing is
            // selected and the list has at least one item.
            if (listBoxPult.SelectedItem == null)
            {
                if (listBoxPult.Items.Count > 0)
                    listBoxPult.SelectedItem = listBoxPult.Items[0];
            }
            RequestInfo();
        }

        public void RequestInfo()
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm != null)
            {
                if (vm.PultInf.CanExecute)
                    vm.PultInf.DoExecute(null);
            }
        }
        #endregion


        #region Event Handler

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (!(sender is TabControl tabControl)) return;
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;

            if (vm == null)
            { }
        }

        #endregion
    }
}
