/*
 * Code-behind for a user control whose two menu handlers close their matching popups, OpSelect1
 * and OpSelect2, while the SIM1 test button handler does nothing.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using Fiber.Model;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for GsmControl.xaml
    /// </summary>
    public partial class GsmControl : System.Windows.Controls.UserControl
    {
        public GsmControl()
        {
            InitializeComponent();
        }

        private void OnMenu1Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed as soon as an item in it is clicked.
            OpSelect1.IsOpen = false;
        }

        private void OnMenu2Click(object sender, RoutedEventArgs e)
        {
            OpSelect2.IsOpen = false;
        }

        private void SIM1TestButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
