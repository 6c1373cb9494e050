/*
 * Loads its markup through InitializeComponent, with no code-behind logic, so everything it shows
 * comes from XAML bindings.
 */
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ShControlTech.xaml
    /// </summary>
    public partial class ShControlTech : UserControl
    {
        #region constructor

        public ShControlTech()
        {
            InitializeComponent();
        }

        #endregion
    }
}
