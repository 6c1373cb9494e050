/*
 * Code-behind for a WPF user control whose only work is loading the content declared in its XAML
 * from the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Service;
using Fiber.ViewModel;
using Fiber.ModelRaw;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для ModTechControl.xaml
    /// </summary>
    public partial class ModTechControl : UserControl
    {
        public ModTechControl()
        {
            InitializeComponent();
        }
    }
}
