/*
 * Login window that checks the typed login and password with Authorization.Verify and, on success,
 * stores the login in Const.CurrentUserAccount. It then hides itself, shows the Tie window modally
 * if this is the first start, and closes. When the Auth setting is off, the constructor skips the
 * prompt and runs the same ending at once.
 */
using System.Windows;
using System.Windows.Input;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for Authentication.xaml
    /// </summary>
    public partial class Authentication : Window
    {
        private readonly Authorization Auth = new Authorization();
        /// <summary>
        /// Decides whether WindowEnding opens the Tie window before closing.
        /// </summary>
        private bool isFirst;

        public Authentication()
        {
            InitializeComponent();
            isFirst = true;
            // With the Auth setting false, no credentials are asked for and the window ends during
            // construction.
            if (!Properties.Settings.Default.Auth) WindowEnding();
        }

        /// <summary>
        /// `new Authentication()` binds to the parameterless constructor, so the default false
        /// applies only when false is passed explicitly.
        /// </summary>
        public Authentication(bool isFirstStart = false)
        {
            InitializeComponent();
            isFirst = isFirstStart;
            if (!Properties.Settings.Default.Auth) WindowEnding();
        }

        private void SignIn()
        {
            if (Auth.Verify(UiLogin.Text, UiPassword.Password))
            {
                Const.CurrentUserAccount = UiLogin.Text;
            }
            else
            {
                new DialogMessage("Логин или пароль не верен.").ShowDialog();
                // Returning here leaves the window open so the user can try again.
                return;
            }
            WindowEnding();
        }

        private void WindowEnding()
        {
            // Hiding first keeps the login window out of sight behind the modal Tie dialog; Close
            // runs only after that dialog returns.
            Hide();
            if (isFirst) new OpenWindow<Tie>().ShowDialog();
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    SignIn();
                    break;
                case Key.Escape:
                    Close();
                    break;
            }
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            SignIn();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UiLogin.Focus();
        }
    }
}
