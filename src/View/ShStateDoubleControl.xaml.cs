using System.Windows;
using System.Windows.Controls;
using Fiber.Service;
using Fiber.ModelRaw;
using Fiber.ViewModel;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для ShStateDoubleControl.xaml
    /// </summary>
    public partial class ShStateDoubleControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; this control has no other code-behind logic.
        /// </summary>
        public ShStateDoubleControl()
        {
            InitializeComponent();
        }       
    }
}
