/*
 * Code-behind for a WPF user control that adds no logic of its own beyond loading its XAML content
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Service;
using Fiber.ViewModel;
using Fiber.ModelRaw;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для MSStateControl.xaml
    /// </summary>
    public partial class MSStateControl : UserControl
    {
        public MSStateControl()
        {
            InitializeComponent();
        }

    }
}
