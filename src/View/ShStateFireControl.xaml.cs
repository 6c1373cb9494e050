using System.Windows.Controls;

namespace Fiber.View
{
    public partial class ShStateFireControl : UserControl
    {
        public ShStateFireControl()
        {
            // Loads the markup, which declares only an empty Grid, so this view shows nothing.
            InitializeComponent();
        }
    }
}
