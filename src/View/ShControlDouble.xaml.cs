/*
 * Attaches range validation to three ComboBox Text bindings and keeps the R1 and R2 selections
 * aligned. The constructor runs InitializeComponent first, so the bindings declared in markup
 * exist, then replaces each binding's validation rules with a single ValidatorRohm. The ranges are
 * 7500–10000 for R0combo, 5600–12000 for R1 and 3600–7500 for R2. When R1 or R2 loses focus, its
 * SelectedIndex is copied to the other box.
 */
using Fiber.Service;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Fiber.View
{
    /// <summary>
    /// Interaction logic for ShControlDouble.xaml
    /// </summary>
    public partial class ShControlDouble : UserControl
    {
        #region constructor

        public ShControlDouble()
        {
            InitializeComponent();
            ValidatorRohm vlr = new ValidatorRohm()
            {
                Min = 7500,
                Max = 10000
            };
            Binding bindingVlr;
            // GetBinding returns null when Text has no Binding, so the markup must bind
            // R0combo.Text for the next line to work.
            bindingVlr = BindingOperations.GetBinding(R0combo, ComboBox.TextProperty);
            // Clearing first leaves the range check as the only rule, replacing any rules declared
            // in the markup.
            bindingVlr.ValidationRules.Clear();
            bindingVlr.ValidationRules.Add(vlr);

            ValidatorRohm vlr1 = new ValidatorRohm()
            {
                Min = 5600,
                Max = 12000
            };
            Binding bindingVlr1;
            bindingVlr1 = BindingOperations.GetBinding(R1, ComboBox.TextProperty);
            bindingVlr1.ValidationRules.Clear();
            bindingVlr1.ValidationRules.Add(vlr1);

            ValidatorRohm vlr2 = new ValidatorRohm()
            {
                Min = 3600,
                Max = 7500
            };
            Binding bindingVlr2;
            bindingVlr2 = BindingOperations.GetBinding(R2, ComboBox.TextProperty);
            bindingVlr2.ValidationRules.Clear();
            bindingVlr2.ValidationRules.Add(vlr2);
        }

        #endregion


        #region Event Handling stuff
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void R1SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void R2SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void R1cmblost(object sender, RoutedEventArgs e)
        {
            // The index, not the value, is copied, so R1 and R2 end up at the same position in
            // their lists; -1 (no selection) clears R2's selection too.
            R2.SelectedIndex = R1.SelectedIndex;
        }

        private void R2cmblost(object sender, RoutedEventArgs e)
        {
            // Mirrors R1cmblost in the opposite direction.
            R1.SelectedIndex = R2.SelectedIndex;
        }



        #endregion
    }
}
