using System.Windows.Controls;
using Fiber.ViewModel;

namespace Fiber.View
{
    public partial class ByUsbControl : UserControl, ImproveView
    {
        public ByUsbControl()
        {
            InitializeComponent();
        }

        public void SetDefaultFocus()
        {
            // Focus() does nothing and returns false until the PasswordBox is visible and enabled.
            UsbPassword.Focus();
        }
    }
}
