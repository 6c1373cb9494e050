/*
 * Code-behind that hands the combo box text to the ConfiguratorViewModel's AddServerToSettings
 * when the control loses focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fiber.ViewModel;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для OtherControl.xaml
    /// </summary>
    public partial class OtherControl : UserControl
    {
        public OtherControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The sender cast assumes the handler is attached to a ComboBox, and a null DataContext
        /// skips the call.
        /// </summary>
        void OnLostFocus(object sender, EventArgs e)
        {
            var vm = (ConfiguratorViewModel)DataContext; ;
            if (vm != null)
            {
                vm.AddServerToSettings(((ComboBox)sender).Text);
            }
        }
    }
}
