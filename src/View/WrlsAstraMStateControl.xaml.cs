/*
 * Only loads its XAML-defined content; the class adds no logic of its own.
 */
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    ///     Логика взаимодействия для WrlsAstraMStateControl.xaml
    /// </summary>
    public partial class WrlsAstraMStateControl : UserControl
    {
        #region constructors

        public WrlsAstraMStateControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
