/*
 * Shows a modal prompt that asks for one value: an integer typed into fieldBox, or free text typed
 * into fieldBoxTxt. A constructor fills in the labels and picks either the input mode or the
 * button set. The OK handler then checks the input and either sets DialogResult to true or just
 * closes the window. After ShowDialog returns true, callers read Number, which TryParse fills
 * directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for DialogGet.xaml
    /// </summary>
    public partial class DialogGet : Window
    {
        /// <summary>
        /// BtnDialogOk_Click writes here through TryParse, so a failed parse resets it to 0.
        /// </summary>
        int _number = 0;
        public int Number {
            get => _number;
            set => _number = value;
        }

        private bool isTxtBox = false;
        public bool IsTxtBox {
            get => isTxtBox;
            set => isTxtBox = value;
        }

        /// <summary>
        /// box seeds the numeric field. Setting _IsTxtBox to true shows the text box instead of the
        /// numeric one, and the OK check becomes "text is not empty".
        /// </summary>
        public DialogGet(string title, string message, string field, string box="1", bool _IsTxtBox=false) {
            InitializeComponent();
            
            lblMessage.Text = message;
            fieldText.Text = field;
            fieldBox.Text = box;

            IsTxtBox = _IsTxtBox;

            if (IsTxtBox) {
                fieldBoxTxt.Visibility = Visibility.Visible;
                fieldBox.Visibility    = Visibility.Hidden;
            }
            else {
                fieldBox.Visibility    = Visibility.Visible;
                fieldBoxTxt.Visibility = Visibility.Hidden;
            }

            Title = title;
            btnDialogEsc.Visibility = Visibility.Visible;
            fieldBox.Focus();
        }

        /// <summary>
        /// The dialog always stays in numeric mode because IsTxtBox stays false. btn only relabels
        /// and shows or hides the buttons; any other value keeps the XAML layout.
        /// </summary>
        public DialogGet(string title, string message, string field, MessageBoxButton btn) {
            InitializeComponent();
            lblMessage.Text = message;
            fieldText.Text = field;
            fieldBox.Text = "1";

            Title = title;
            switch (btn)
            {
                case MessageBoxButton.OK:
                        this.btnDialogOk.Visibility = Visibility.Visible;
                        this.btnDialogOk.Content = "OK";
                        this.btnDialogEsc.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.OKCancel:
                        this.btnDialogOk.Visibility = Visibility.Visible;
                        this.btnDialogOk.Content = "OK";
                        this.btnDialogEsc.Visibility = Visibility.Visible;
                        this.btnDialogEsc.Content = "Отмена";
                    break;
                case MessageBoxButton.YesNo:
                    this.btnDialogOk.Visibility = Visibility.Visible;
                    this.btnDialogOk.Content = "Да";
                    this.btnDialogEsc.Visibility = Visibility.Visible;
                    this.btnDialogEsc.Content = "Нет";
                    break;
            }

            fieldBox.Focus();
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (IsTxtBox) {
                if (fieldBoxTxt.Text.Length > 0)
                    DialogResult = true;
                else  
                    Close();
            }
            else
            {
                // For "42", Number becomes 42 and setting DialogResult closes the window, so
                // ShowDialog returns true. For "abc", Number becomes 0 and Close makes ShowDialog
                // return false.
                if (int.TryParse(fieldBox.Text, out _number))
                    DialogResult = true;
                else
                    Close();
            }
            
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
