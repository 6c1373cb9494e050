/*
 * Only loads its XAML-defined content; the class has no logic of its own.
 */
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ZoneStateControlFire.xaml
    /// </summary>
    public partial class ZoneStateControlFire : UserControl
    {
        #region constructors
        public ZoneStateControlFire()
        {
            InitializeComponent();
        }

        #endregion
    }
}
