/*
 * About window that shows the build date taken from the assembly's linker time and the ClickOnce
 * deployment version. The OK button, Enter or Escape closes it, and its links open through the
 * system.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Reflection;
using System.Deployment.Application;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            // Display the build date.
            DateTime bDate = BuildDate.GetLinkerTime(Assembly.GetExecutingAssembly());
            BuldDate.Content = " Дата сборки " + bDate.Date.ToString("dd.MM.yyyy");

            // CurrentDeployment throws when the application was not installed through ClickOnce,
            // so the version label is left blank then.
            try
            {
                Version.Content = "v." + ApplicationDeployment.CurrentDeployment.CurrentVersion;
            }
            catch (Exception)
            {
                Version.Content = "";
            }
            
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    Close();
                    break;
                case Key.Escape:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Opens the link's address with the default handler; a failure to start it is only logged,
        /// and the event is marked handled either way so WPF does not navigate on its own.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception excp)
            {
                Log.Err(excp);
            }
            finally
            {
                e.Handled = true;
            }
        }
    }
}
