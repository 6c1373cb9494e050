/*
 * Confirmation dialog that reports only whether OK was pressed: OK sets DialogResult to true, and
 * Cancel closes without setting it. Nothing in this code writes Number, and RetrNumber always
 * returns 0. The Wrls constructor stores WrlsVM and binds the window to itself. The other
 * constructor sets the title and the button captions according to the requested MessageBoxButton
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for DialogDisconnectRetr.xaml
    /// </summary>
    public partial class DialogDisconnectRetr : Window
    {
        public Model.Wrls WrlsVM;
        private int _number;
        public int Number
        {
            get => _number;
            set => _number = value;
        }

        public int RetrNumber
        {
            get
            {
                return 0;
            }
        }
        public bool IsTxtBox
        {
            get { return isTxtBox; }
            set { isTxtBox = value; }
        }
        private bool isTxtBox = false;

        public DialogDisconnectRetr(Model.Wrls wrlsVM, bool ShowRecNum, bool SelectReceiver = true)
        {
            InitializeComponent();
            WrlsVM = wrlsVM;
            btnDialogEsc.Visibility = Visibility.Visible;
            this.DataContext = this;
        }

        public DialogDisconnectRetr(string title, string field, MessageBoxButton btn)
        {
            InitializeComponent();
            Title = title;
            // Values not listed, such as YesNoCancel, leave the buttons' visibility and captions
            // untouched.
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
                default:
                    break;
            }
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true. No input is read.
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
