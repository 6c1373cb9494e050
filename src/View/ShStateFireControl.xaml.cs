using System.Windows.Controls;

namespace Fiber.View
{
    public partial class ShStateFireControl : UserControl
    {
        public ShStateFireControl()
        {
            // Loads the markup: the fire loop's state fields of the selected loop.
            InitializeComponent();
        }
    }
}
