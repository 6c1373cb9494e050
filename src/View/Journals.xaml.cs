/*
 * Code-behind for the journals window that loads its XAML and then hands all data and behaviour to
 * a new JournalsViewModel set as DataContext.
 */
using System.Windows;
using Fiber.Model;
using System.Windows.Controls;
using Fiber.ViewModel;
namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для Journals.xaml
    /// </summary>
    public partial class Journals : Window
    {
        public Journals()
        {
            InitializeComponent();
            DataContext = new JournalsViewModel();
        }
    }
}
