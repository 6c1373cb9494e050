/*
 * Modal message box with one text line and up to two buttons, whose captions and visibility depend
 * on the constructor used. The OK button sets DialogResult to true, which closes the window and
 * makes ShowDialog return true; the other button only closes it, so ShowDialog returns false.
 */
using System.Windows;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для DialogMessage.xaml
    /// </summary>
    public partial class DialogMessage
    {
        /// <summary>
        /// Message only: the title is blank and the second button is hidden, while the first button
        /// stays as the XAML defines it.
        /// </summary>
        public DialogMessage(string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
            Title = "";
            btnDialogEsc.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Title and message: the second button is shown next to the first, with both captions left
        /// as the XAML sets them.
        /// </summary>
        public DialogMessage(string title, string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
            Title = title;
            btnDialogEsc.Visibility = Visibility.Visible;
        }
        public DialogMessage(string title, string message, MessageBoxButton btn)
        {
            InitializeComponent();
            lblMessage.Text = message;
            Title = title;
            // OK, OKCancel and YesNo set captions and visibility; any other value, such as
            // YesNoCancel, leaves both buttons as the XAML defines them.
            switch (btn)
            {
                case MessageBoxButton.OK:
                    btnDialogOk.Visibility = Visibility.Visible;
                    btnDialogOk.Content = "OK";
                    btnDialogEsc.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    btnDialogOk.Visibility = Visibility.Visible;
                    btnDialogOk.Content = "OK";
                    btnDialogEsc.Visibility = Visibility.Visible;
                    btnDialogEsc.Content = "Отмена";
                    break;
                case MessageBoxButton.YesNo:
                    btnDialogOk.Visibility = Visibility.Visible;
                    btnDialogOk.Content = "Да";
                    btnDialogEsc.Visibility = Visibility.Visible;
                    btnDialogEsc.Content = "Нет";
                    break;
            }
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
