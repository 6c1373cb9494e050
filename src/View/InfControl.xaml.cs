using System.Windows;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for InfControl.xaml
    /// </summary>
    public partial class InfControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only loads the XAML. This panel adds no code-behind handlers.
        /// </summary>
        public InfControl()
        {
            InitializeComponent();
        }
    }
}
