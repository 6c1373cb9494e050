using System.Windows;
using System.Windows.Controls;
using Fiber.Service;
using Fiber.ModelRaw;
using Fiber.ViewModel;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для PartStateControl.xaml
    /// </summary>
    public partial class PartStateControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; this control has no other code-behind logic.
        /// </summary>
        public PartStateControl()
        {
            InitializeComponent();
        }
    }
}
