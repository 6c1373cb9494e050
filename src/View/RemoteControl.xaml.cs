/*
 * Passes the text typed in a ComboBox to the view model's AddServerToSettings when that box loses
 * focus, provided DataContext holds a ConfiguratorViewModel.
 */
using Fiber.Properties;
using Fiber.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for RemoteControl.xaml
    /// </summary>
    public partial class RemoteControl : UserControl
    {
        #region constructor

        public RemoteControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Event stuff 

        private void OnLostFocus(object sender, EventArgs e)
        {
            ConfiguratorViewModel vm = (ConfiguratorViewModel)DataContext;
            if (vm != null)
            {
                // Text holds whatever was typed, not only a chosen item; the cast requires this
                // handler to be attached to a ComboBox.
                vm.AddServerToSettings(((ComboBox)sender).Text);
            }
        }

        #endregion
    }
}
