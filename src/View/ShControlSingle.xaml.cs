/*
 * Only loads the markup through InitializeComponent; the control's content and bindings are
 * defined entirely in its XAML.
 */
using Fiber.Service;
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ShControlSingle.xaml
    /// </summary>
    public partial class ShControlSingle : UserControl
    {
        #region constructor

        public ShControlSingle()
        {
            InitializeComponent();

        }

        #endregion
    }
}
