using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для EthControl.xaml
    /// </summary>
    public partial class EthControl : UserControl
    {
        /// <summary>
        /// No DataContext is set here; bindings inherit it from the parent.
        /// </summary>
        public EthControl()
        {
            InitializeComponent();
        }
    }
}
