/*
 * Loads the view's markup and, when asked, puts keyboard focus on its serial number field.
 */
using System.Windows.Controls;
using Fiber.ViewModel;

namespace Fiber.View
{
    public partial class ByWebControl : UserControl, ImproveView
    {
        public ByWebControl()
        {
            InitializeComponent();
        }

        public void SetDefaultFocus()
        {
            SerialNumber.Focus();
        }
    }
}
