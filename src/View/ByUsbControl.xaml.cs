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

        private void UsbPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // A PasswordBox cannot be bound, so its text is handed to the connection item here.
            if (DataContext is Fiber.Model.TieItem tie) tie.PassUsb = UsbPassword.Password;
        }
    }
}
