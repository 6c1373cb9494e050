using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for FromServerControl.xaml
    /// </summary>
    public partial class FromServerControl : UserControl
    {
        public FromServerControl()
        {
            // Builds the XAML-defined layout; named child elements are null until this call runs.
            InitializeComponent();
        }
    }
}
