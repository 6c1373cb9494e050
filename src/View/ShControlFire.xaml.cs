/*
 * Loads the control's markup through InitializeComponent; all its behaviour comes from that markup
 * and its bindings.
 */
using Fiber.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ShControlFire.xaml
    /// </summary>
    public partial class ShControlFire : UserControl
    {
        #region constructor

        public ShControlFire()
        {
            InitializeComponent();
        }

        #endregion
    }
}
