/*
 * Lets the user edit and save connection settings. On open, the stored settings are reloaded and
 * the remembered password is put into the password box. Save_Properties checks the address and
 * port, stores the password, moves the address to the front of a recent-server list of at most
 * five entries, and saves. OnLostFocus sends a combo box's text to the view model behind it.
 * Escape closes the window and F9 shows or hides the Hidden element.
 */
using System;
using System.Net;
using System.Windows;
using Fiber.Properties;
using Fiber.ViewModel;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    ///     Логика взаимодействия для AppProperties.xaml
    /// </summary>
    public partial class AppProperties : Window
    {
        /// <summary>
        /// This constructor runs only when an argument is passed, because new AppProperties() binds
        /// to the parameterless overload below. A non-null context goes to the password box and
        /// address combo, not to the window.
        /// </summary>
        public AppProperties(object DataContext = null)
        {
            InitializeComponent();
            // Reload replaces in-memory values with the stored ones, so edits left unsaved by an
            // earlier window are discarded.
            Settings.Default.Reload();
            RemPass.Password = Settings.Default.LastPass;
            if (DataContext != null)
            {
                RemPass.DataContext = DataContext;
                Adress.DataContext = DataContext;
            }
        }

        public AppProperties()
        {
            InitializeComponent();
            Settings.Default.Reload();
            RemPass.Password = Settings.Default.LastPass;
        }

        /// <summary>
        /// Keeps the list ordered with the most recent entry first. Example: [a,b,c,d,e] plus c
        /// gives [c,a,b,d,e]. Plus f gives six entries, so the trailing e is dropped.
        /// </summary>
        public void AddServerToSettings(string serverName)
        {
            if (Settings.Default.Servers == null) Settings.Default.Servers = new System.Collections.Specialized.StringCollection();
            var ind = Settings.Default.Servers.IndexOf(serverName);
            if (ind == -1)
                Settings.Default.Servers.Insert(0, serverName);
            else
            {
                Settings.Default.Servers.RemoveAt(ind);
                Settings.Default.Servers.Insert(0, serverName);
            }
            while (Settings.Default.Servers.Count > 5)
                Settings.Default.Servers.RemoveAt(Settings.Default.Servers.Count - 1);
        }

        private void Save_Properties(object sender, RoutedEventArgs e)
        {
            if (!(IsValidDomainName(Adress.Text)))
            {
                DialogMessage d = new DialogMessage("Некорректно введен адрес сервера конфигурирования");
                d.ShowDialog();
                return;
            }
            if (String.IsNullOrEmpty(Port.Text))
            {
                DialogMessage d = new DialogMessage("Не указан порт сервера конфигурирования");
                d.ShowDialog();
                return;
            }
            // A PasswordBox cannot be bound, so its text is stored here.
            Settings.Default.LastPass = RemPass.Password;
            // Runs before Save so that the reordered server list is written together with the
            // password.
            AddServerToSettings(Adress.Text);
            Settings.Default.Save();
            Close();
        }

        void OnLostFocus(object sender, EventArgs e)
        {
            if (((ComboBox)sender).DataContext == null)
                return;
            // Matches the full runtime type name. Any context other than TieViewModel is cast to
            // ConfiguratorViewModel.
            if(((ComboBox)sender).DataContext.GetType().ToString() != "Fiber.ViewModel.TieViewModel")
            {
                var adress = (ConfiguratorViewModel)((ComboBox)sender).DataContext;
                if (adress != null)
                adress.AddServerToSettings(((ComboBox)sender).Text);
            }
            else
            {
                var adress = (TieViewModel)((ComboBox)sender).DataContext;
                if (adress != null)
                    adress.AddServerToSettings(((ComboBox)sender).Text);
            }
        }

        private void Close_Properties(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unknown from Uri.CheckHostName rejects the name. IPv4, IPv6 and basic host types pass
        /// unchanged, while a DNS name must also be a well-formed relative or absolute URI string.
        /// </summary>
        private bool IsValidDomainName(string name)
        {
            var hostNameType = Uri.CheckHostName(name);

            if (hostNameType == UriHostNameType.Unknown)
                return false;

            if (hostNameType == UriHostNameType.Dns)
            {
                if (!Uri.IsWellFormedUriString(name, UriKind.RelativeOrAbsolute))
                    return false;
            }

            return true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.F9:
                    Hidden.Visibility = Hidden.Visibility == Visibility.Collapsed
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    break;
            }
        }
    }
}
