/*
 * Code-behind for a control that copies the serial number text box to the clipboard on left mouse
 * button up and confirms the copy with a modal message.
 */
using System.Windows;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ObjControl.xaml
    /// </summary>
    public partial class ObjControl : System.Windows.Controls.UserControl
    {
        public ObjControl()
        {
            InitializeComponent();
        }

        private void TextBox_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(SerNumTxtBox.Text);
            DialogMessage msg = new DialogMessage("Серийный номер скопирован!");
            msg.ShowDialog();
        }
    }
}
