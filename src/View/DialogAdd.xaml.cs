/*
 * Dialog window with two modes, chosen by constructor. The Wrls constructor picks a receiver in
 * fieldBox, writes it to the Wrls object as a 1-based SelectedReceiver, and lists that receiver's
 * retranslators in RetrSelector, from which RetrNumber is read. The title/field/button constructor
 * leaves WrlsVM null, so the selection handler returns at once and the dialog only collects text.
 * In both modes OK parses fieldBox.Text into Number; Cancel or a failed parse closes without
 * setting DialogResult, so ShowDialog returns false.
 */
using Fiber.Model;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for DialogAdd.xaml
    /// </summary>
    public partial class DialogAdd : Window
    {
        public Model.Wrls WrlsVM;
        private int _number;

        public int Number
        {
            get => _number;
            set => _number = value;
        }

        /// <summary>
        /// Returns 0 when there is no usable choice, meaning nothing is selected or the item has ID
        /// -1; otherwise returns the item's ID. The selected item must be a WrlsSensItem, or the
        /// cast throws.
        /// </summary>
        public int RetrNumber
        {
            get
            {
                if (RetrSelector.SelectedItem == null) return 0;
                var x = (WrlsSensItem)RetrSelector.SelectedItem;
                if (x.ID == -1) return 0;
                return x.ID;
            }
        }
        public bool IsTxtBox
        {
            get { return isTxtBox; }
            set { isTxtBox = value; }
        }
        private bool isTxtBox = false;

        public DialogAdd(Model.Wrls wrlsVM, bool ShowRecNum, bool SelectReceiver = true)
        {
            InitializeComponent();
            WrlsVM = wrlsVM;

            // Получить порядковый номер выбранного приемника.
            var sel = WrlsVM.SelectedWrlsSens;
            // With no selected sensor the first receiver is chosen; otherwise the sensor's
            // RecNumber is used directly as the list index.
            if (sel == null)
            {
                fieldBox.SelectedIndex = 0;
            }
            else
            {
                fieldBox.SelectedIndex = WrlsVM.SelectedWrlsSens.RecNumber;
            }
            // Выбрать его в списке приемников. Переключение списка пультов/ретрансляторов сделает событие SelectionChanged.
            fieldBox.IsEnabled = SelectReceiver;
            btnDialogEsc.Visibility = Visibility.Visible;
            fieldBox.Focus();
            if (ShowRecNum)
                ReceiverStack.Visibility = Visibility.Visible;
            else
                ReceiverStack.Visibility = Visibility.Collapsed;
            DataContext = this;
            // Called directly once DataContext is set, so the retranslator list is filled even
            // when setting SelectedIndex raised no change event.
            RecSelectionChanged(null, null);
        }

        public DialogAdd(string title, string field, MessageBoxButton btn)
        {
            InitializeComponent();
            fieldText.Text = field;
            fieldBox.Text = "1";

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
            fieldBox.Focus();
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // On a failed parse TryParse sets Number to 0, and the window closes without
            // DialogResult.
            if (Int32.TryParse(fieldBox.Text, out _number))
                DialogResult = true;
            else
                Close();
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RecSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (WrlsVM == null) return;
            // List index 0 becomes receiver 1. The retranslator list is read only after this
            // assignment.
            WrlsVM.SelectedReceiver = fieldBox.SelectedIndex + 1;
            RetrSelector.ItemsSource = WrlsVM.RetranslatorsOfSelectedReceiver;
            // ItemsSource is a non-generic IEnumerable, so it is counted through OfType<object>().
            int count = RetrSelector.ItemsSource.OfType<object>().Count();
            // A single entry is selected automatically; when there are several, the user must
            // choose.
            if (count == 1)
            {
                RetrSelector.SelectedIndex = 0;
            }
        }
    }
}
