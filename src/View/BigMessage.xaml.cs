/*
 * Window that lists a set of strings, each shown as a bold paragraph in the Exchange rich text box
 * once the window loads. The three-argument constructor sets the captions of the OK and Cancel
 * buttons and collapses any button whose caption is empty. The one-argument constructor leaves
 * them as the XAML declares them. Every way of closing goes through CloseWin, which reports a
 * result only when the OK button is visible.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for BigMessage.xaml
    /// </summary>
    public partial class BigMessage : Window
    {
        private readonly List<string> messages;

        public BigMessage(List<string> messages, string ButOk, string ButCancel)
        {
            InitializeComponent();
            this.messages = messages;
            // Only an exact empty string hides the button; a null caption is not equal to "" and
            // takes the visible branch.
            if (ButOk != "")
            {
                OkButton.Content = ButOk;
                OkButton.Visibility = Visibility.Visible;
            }
            else
            {
                OkButton.Visibility = Visibility.Collapsed;
            }

            if (ButCancel != "")
            {
                CancelButton.Content = ButCancel;
                CancelButton.Visibility = Visibility.Visible;
            }
            else
            {
                CancelButton.Visibility = Visibility.Collapsed;
            }
        }

        public BigMessage(List<string> messages)
        {
            InitializeComponent();
            this.messages = messages;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first ensures the box holds only the passed messages, one paragraph per
            // string.
            Exchange.Document.Blocks.Clear();

            foreach (var param in messages) AddStrRicthTextBox(param);
        }

        private void AddStrRicthTextBox(string str)
        {
            var para = new Paragraph();
            para.Inlines.Add(new Bold(new Run(str)));
            Exchange.Document.Blocks.Add(para);
            // Scrolling after each paragraph leaves the last message in view.
            Exchange.ScrollToEnd();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter and Escape both close with a false result.
                case Key.Return:
                    CloseWin(false);
                    break;
                case Key.Escape:
                    CloseWin(false);
                    break;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // This handler is the only path that reports true.
            CloseWin(true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CloseWin(false);
        }

        private void CloseWin(bool Mode)
        {
            // Setting DialogResult closes a window opened with ShowDialog and becomes its return
            // value. When OK is hidden, the window is simply closed with no result set.
            if (OkButton.Visibility == Visibility.Visible) DialogResult = Mode;
            else Close();
        }
    }
}
