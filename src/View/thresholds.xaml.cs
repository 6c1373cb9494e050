/*
 * Shows either five threshold values with their labels or, when given two, an editable low and
 * high threshold pair. The size of t picks the mode, and Init fills and hides controls to match.
 * OK parses both bounds, checks them against the limits in T1 and T5, and only then copies them
 * into ThrL and ThrH and sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для thresholds.xaml
    /// </summary>
    public partial class Thresholds : Window
    {
        /// <summary>
        /// True when t holds exactly two values, which makes Init choose the editable layout.
        /// </summary>
        private bool edit = false;
        private readonly List<string> s, t;
        /// <summary>
        /// These stay empty until OK passes every check, and then hold the entered text exactly as
        /// typed.
        /// </summary>
        public string ThrL = "", ThrH = "";

        public Thresholds(List<string> s, List<string> t)
        {
            InitializeComponent();
            this.s = s;
            this.t = t;
            if (t.Count == 2) edit = true;
            else edit = false;
            Init();
        }

        private void Init()
        {
            // Any other count leaves every control as it is declared in the XAML.
            if (t.Count != 5 && t.Count != 2) return;
            if (edit)
            {
                EditButtons.Visibility = Visibility.Visible;
                TL.Visibility = TH.Visibility = Visibility.Visible;
                TL.Text = t.ElementAtOrDefault(0);
                TH.Text = t.ElementAtOrDefault(1);
                T2.Visibility = T3.Visibility = Visibility.Collapsed;
                Box3.Visibility = Visibility.Collapsed;
                S1.Text = s.ElementAtOrDefault(0);
                S2.Text = s.ElementAtOrDefault(1);
                S4.Text = s.ElementAtOrDefault(2);
                // A label of "-" hides Box1, which also turns off the lower-limit check in
                // BtnDialogOk_Click.
                Box1.Visibility = S1.Text == "-" ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                EditButtons.Visibility = Visibility.Collapsed;
                TL.Visibility = TH.Visibility = Visibility.Collapsed;
                T1.Text = t.ElementAtOrDefault(0);
                T2.Text = t.ElementAtOrDefault(1);
                T3.Text = t.ElementAtOrDefault(2);
                T4.Text = t.ElementAtOrDefault(3);
                T5.Text = t.ElementAtOrDefault(4);
                T2.Visibility = T3.Visibility = Visibility.Visible;
                Box3.Visibility = Visibility.Visible;
                S1.Text = s.ElementAtOrDefault(0);
                S2.Text = s.ElementAtOrDefault(1);
                S3.Text = s.ElementAtOrDefault(2);
                S4.Text = s.ElementAtOrDefault(3);
            }
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Int16.TryParse fails on empty text and on values outside -32768..32767, so each
            // bound must fit in a short.
            if (!Int16.TryParse(TL.Text, out short valL))
            {
                new DialogMessage("Ошибочное значение нижнего порога").ShowDialog();
                return;
            }
            if (!Int16.TryParse(TH.Text, out short valH))
            {
                new DialogMessage("Ошибочное значение верхнего порога").ShowDialog();
                return;
            }
            if (!Int16.TryParse(T5.Text, out short valT5))
            {
                new DialogMessage("Ошибочное значение").ShowDialog();
                return;
            }
            if (!Int16.TryParse(T1.Text, out short valT1))
            {
                new DialogMessage("Ошибочное значение").ShowDialog();
                return;
            }
            // Example: with T1 at 10 and T5 at 100, TL 20 and TH 80 pass, TH 120 stops here, and
            // TL 5 stops at the next check if Box1 is shown.
            if (valH > valT5)
            {
                new DialogMessage($"Верхнее значение должно быть не больше {T5.Text}").ShowDialog();
                return;
            }
            if (Box1.Visibility == Visibility.Visible && (valL < valT1))
            {
                new DialogMessage($"Нижнее значение должно быть не меньше {T1.Text}").ShowDialog();
                return;
            }
            // Equal bounds are accepted, and only a low bound above the high one is refused.
            if (valL > valH)
            {
                new DialogMessage($"Верхнее значение должно быть больше нижнего").ShowDialog();
                return;
            }
            ThrL = TL.Text;
            ThrH = TH.Text;
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void BtnDialogEsc_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult leaves ThrL and ThrH empty.
            Close();
        }
    }
}
