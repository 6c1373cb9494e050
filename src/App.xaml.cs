/*
 * Catches exceptions left unhandled on the UI thread. It logs each one, shows its message in a
 * dialog and marks it handled, so the application keeps running.
 */
using Fiber.Service;
using Fiber.View;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Fiber
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Err(e.Exception);
            new DialogMessage("Ошибка приложения!. " + e.Exception.Message).ShowDialog();
            e.Handled = true;
        }
    }
}
