/*
 * Shows three status flags of a control panel, decoded from the same ModTechnoState layout once
 * the window has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для PultStatus.xaml
    /// </summary>
    public partial class PultStatus
    {
        private readonly ModTechnoState pultState;

        public PultStatus(ModTechnoState pultState)
        {
            this.pultState = pultState;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadStatus();
        }

        private void LoadStatus()
        {
            // Only bits 0, 3 and 4 are read, so the hardware and software errors come from bits 3
            // and 4 here, while the module window takes them from bits 4 and 5.
            Flag1.Text = @"тампер в сработке - " + Aux.GetYesNo(pultState.modul_stat_byte & 0x01);
            Flag2.Text = @"аппаратная ошибка - " + Aux.GetYesNo((pultState.modul_stat_byte >> 3) & 0x01);
            Flag3.Text = @"программаня ошибка - " + Aux.GetYesNo((pultState.modul_stat_byte >> 4) & 0x01);
        }
    }

}
