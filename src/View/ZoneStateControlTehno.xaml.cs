/*
 * Code-behind whose constructor only loads the XAML layout; the control adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ZoneStateControlTehno.xaml
    /// </summary>
    public partial class ZoneStateControlTehno : UserControl
    {
        public ZoneStateControlTehno()
        {
            InitializeComponent();
        }
    }
}
