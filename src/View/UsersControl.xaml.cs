/*
 * Code-behind for the users control that only loads its XAML layout. Its mouse-button and
 * selection-change handlers have empty bodies, so events routed to them change no state here.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.ViewModel;
using System.Windows.Input;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для UsersControl.xaml
    /// </summary>
    public partial class UsersControl : UserControl
    {
        public UsersControl()
        {
            InitializeComponent();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void LevelKB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
