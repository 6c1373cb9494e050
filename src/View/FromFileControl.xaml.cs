using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for FromFileControl.xaml
    /// </summary>
    public partial class FromFileControl : UserControl
    {
        public FromFileControl()
        {
            // Builds the XAML-defined layout; named child elements are null until this call runs.
            InitializeComponent();
        }
    }
}
