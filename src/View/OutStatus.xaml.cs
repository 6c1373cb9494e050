/*
 * Lists one grid row per output, numbered from 1 to CurrentDevice.MaxOutInPart, and marks a row
 * active when the matching bit of state.statuses is set. The rows are built when the window loads,
 * not in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Fiber.Model;
using Fiber.ModelRaw;

namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for OutStatus.xaml
    /// </summary>
    public partial class OutStatus : Window
    {
        ObservableCollection<OutStatusGridItem> gridItems;
        OutState state;

        public OutStatus(OutState state)
        {
            this.state = state;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            gridItems = new ObservableCollection<OutStatusGridItem>();
            GridStateCollection.ItemsSource = gridItems;
            LoadStatus();
        }

        private void LoadStatus()
        {
            // Bit i sets row i+1, so statuses 5 (binary 101) marks rows 1 and 3 active.
            for (int i = 0; i < CurrentDevice.MaxOutInPart; i++) {
                gridItems.Add(new OutStatusGridItem {
                    Title = (i + 1).ToString(),
                    InAct = Convert.ToBoolean((state.statuses >> i) & 1)
                });
            }
        }
    }
}
