/*
 * Shows a module's technical state from a ModTechnoState: flag lines decoded from single bits of
 * modul_stat_byte, and a grid with one yes/no row per output. The grid collection is created and
 * bound in Loaded before LoadStatus fills it, and LoadStatus depends on it already existing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для ModStatus.xaml
    /// </summary>
    public partial class ModStatus
    {
        private ObservableCollection<ModStatusGridItem> gridItems;

        private readonly ModTechnoState modState;

        public ModStatus(ModTechnoState modState)
        {
            this.modState = modState;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            gridItems = new ObservableCollection<ModStatusGridItem>();
            GridStateCollection.ItemsSource = gridItems;
            LoadStatus();
        }

        private void LoadStatus()
        {
            // Each flag is one bit, shifted down and masked to 0 or 1: for a status byte of 0x05,
            // bits 0 and 2 give 1 and the rest give 0. Bits 0 to 5 and bit 7 are read.
            Flag1.Text = @"тампер в сработке - " + Aux.GetYesNo(modState.modul_stat_byte & 0x01);
            Flag2.Text = @"отсутствие 220 - " + Aux.GetYesNo((modState.modul_stat_byte >> 1) & 0x01);
            Flag3.Text = @"разряжен/отсутствует акб - " + Aux.GetYesNo((modState.modul_stat_byte >> 2) & 0x01);
            Flag4.Text = @"выключение - " + Aux.GetYesNo((modState.modul_stat_byte >> 3) & 0x01);
            Flag5.Text = @"аппаратная ошибка - " + Aux.GetYesNo((modState.modul_stat_byte >> 4) & 0x01);
            Flag6.Text = @"программаня ошибка - " + Aux.GetYesNo((modState.modul_stat_byte >> 5) & 0x01);
            Flag7.Text = @"Тест: ошибка акб - " + Aux.GetYesNo((modState.modul_stat_byte >> 7) & 0x01);
            for (int i = 0; i < Const.MaxOutInMod; i++)
            {
                // Row i+1 reports bit i of dev_out_error_stat, where a set bit converts to true: a
                // value of 4 marks row 3 only. Const.MaxOutInMod sets how many rows are added.
                gridItems.Add(new ModStatusGridItem { Title = (i + 1).ToString(), Val = Convert.ToBoolean((modState.dev_out_error_stat >> i) & 0x01) });
            }

        }
    }

}
