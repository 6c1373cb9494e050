/*
 * Code-behind for a Wi-Fi panel whose DataContext is a ConfiguratorViewModel. It swaps a masked
 * password box and a plain text box to show or hide the password, and copies the typed password
 * into the view model's WiFi item. Double-clicks and polling requests are passed on to the view
 * model's connect, state and abort operations.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fiber.ViewModel;

namespace Fiber.View
{
    /// <summary>
    ///     Логика взаимодействия для WifiControl.xaml
    /// </summary>
    public partial class WifiControl : UserControl
    {
        #region constructors

        public WifiControl()
        {
            InitializeComponent();
        }

        #endregion

        #region public methods

        // Показываем Пароль
        public void ShowPass(object sender, RoutedEventArgs e)
        {
            // The two password controls take turns being shown. Hidden keeps each control's layout
            // space, so the swap does not move the rest of the panel.
            PassCode.Visibility = Visibility.Hidden;
            TPassCode.Visibility = Visibility.Visible;
            TPassCode.Focus();
        }

        // Прячем Пароль
        public void HidePass(object sender, RoutedEventArgs e)
        {
            PassCode.Visibility = Visibility.Visible;
            TPassCode.Visibility = Visibility.Hidden;
            PassCode.Focus();
        }

        #endregion

        #region eventhandlers

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            var vm = (ConfiguratorViewModel) DataContext;
            // Any change of selection hides the connect indicator.
            vm.ShowWifiConnectInd = Visibility.Hidden;
        }

        #endregion
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }


        private void ButAnime_Click(object sender, RoutedEventArgs e)
        {
        }

        private void PassCode_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox cannot be bound, so its text is handed to the Wi-Fi item here.
            if (DataContext is ConfiguratorViewModel vm) vm.WiFi.Password = PassCode.Password;
        }

        // Обработка выбора соединения
        private void WifiNetCollection_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = (ConfiguratorViewModel) DataContext;
            vm.StartWiFiConnect.DoExecute(false);
        }

        public void StartStatePolling()
        {
            var vm = (ConfiguratorViewModel) DataContext;
            // Returns without polling when there is no context or no selected module.
            if (vm == null || vm.SelectedMod == null)
                return;

            vm.StateWiFiConnect.DoExecute(false);
        }

        public void CancelStatePolling()
        {
            var vm = (ConfiguratorViewModel) DataContext;
            if (vm == null || vm.SelectedMod == null)
                return;
            vm.PollingAbort();
        }
    }
}
