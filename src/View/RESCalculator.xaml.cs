/*
 * Each change of the Rok text recomputes the allowed Rok range and the resulting Rдоб range for
 * one of two zone modes fixed at construction. The percent value becomes the fraction DAC, so 10
 * gives 0.1. Input that is not a number returns early and leaves the previous texts in place. An
 * out-of-range Rk writes a message to Result and skips the rest.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fiber.View
{
    /// <summary>
    /// Логика взаимодействия для RESCalculator.xaml
    /// </summary>
    public partial class ResCalculator : Window
    {
        private readonly int openclose;
        private readonly int percent;
        /// <summary>
        /// An openclose of 0 selects the open-zone formulas, and any other value selects the
        /// close-zone branch.
        /// </summary>
        public ResCalculator(int openclose, int percent)
        {
            InitializeComponent();
            this.openclose = openclose;
            this.percent = percent;
            Rok.Text = "2000";
            Rok.Focus();
        }

        private void Rok_TextChanged(object sender, TextChangedEventArgs e)
        {
            float DAC = (float)percent / 100;
            float Rk;
            if (!float.TryParse(Rok.Text, out Rk))
                return;
            if (openclose == 0)
            {
                // ZONEOPEN

                // 1
                float maxRok = 18000 * (1);
                // The limit is truncated to int before the comparison, so its fractional part is
                // ignored.
                if (Rk > (int)maxRok)
                {
                    Result.Text = String.Format("Слишком большое сопротивление Rок"); ;
                    return;
                }
                // 2
                float minRok = 200 / (1 - DAC);
                // With percent 10, minRok = 200 / 0.9 ≈ 222.2, and times 1.080 that is ≈ 240.
                minRok *= (float)1.080;
                if (Rk < (int)minRok)
                {
                    Result.Text = String.Format("Слишком маленькое сопротивление Rок"); ;
                    return;
                }
                RokSpan.Text = String.Format("от {0:0} до {1:0} Ом", minRok, maxRok);


                // 3
                float Rmin = 18000;
                float tmp1 = Rk * DAC;
                // With percent 10 and Rk 2000, tmp1 = 200 and tmp2 = 400000 / 1600 = 250. So
                // Rdobmin is 250, and Result shows a range from 250 to 18000.
                float tmp2 = 200 * Rk / (Rk - DAC * Rk - 200);
                float Rdobmin = Math.Max(tmp1, tmp2);

                
                Result.Text = String.Format("Rдоб от {0:0} до {1:0} Ом", Rdobmin, Rmin);
            }
            // Зона Close
            else
            {
                // 1
                float maxRok = 18000 / (1 + DAC);
                maxRok *= (float)0.920;
                if (Rk > (int)maxRok)
                {
                    Result.Text = String.Format("Слишком большое сопротивление Rок"); ;
                    return;
                }
                // 2
                float minRok = 200 * DAC / (1 - DAC);
                minRok *= (float)1.080;
                // With percent 10, 200 × 0.1 / 0.9 × 1.08 ≈ 24, so the floor of 200 applies.
                minRok = minRok < 200 ? 200 : minRok;
                if (Rk < (int)minRok)
                {
                    Result.Text = String.Format("Слишком маленькое сопротивление Rок"); ;
                    return;
                }
                RokSpan.Text = String.Format("от {0:0} до {1:0} Ом", minRok, maxRok);

                // 3
                float tmp1 = Rk * (1 / DAC - 1);
                float tmp2 = 18000 / (1 + DAC) - Rk;
                // With percent 10 and Rk 2000, tmp1 = 18000 and tmp2 ≈ 16363.6 − 2000 = 14363.6,
                // so the upper bound shows as 14364 because {0:0} rounds. With percent 0, 1 / DAC
                // is float infinity, so tmp2 is chosen.
                float Rdobmax = Math.Min(tmp1, tmp2);
                float Rdobmin = 200;
                Result.Text = String.Format("Rдоб от {0:0} до {1:0} Ом", Rdobmin, Rdobmax);
            }
        }
    }
}
