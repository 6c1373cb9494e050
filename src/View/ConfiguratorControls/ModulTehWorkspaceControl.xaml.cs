/*
 * Code-behind for a WPF user control whose layout is declared in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Fiber.View.ConfiguratorControls
{
    /// <summary>
    /// Логика взаимодействия для ModulTehControl.xaml
    /// </summary>
    public partial class ModulTehWorkspaceControl : UserControl
    {
        public ModulTehWorkspaceControl()
        {
            // Builds the control's elements from the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }

        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }
    }
}
