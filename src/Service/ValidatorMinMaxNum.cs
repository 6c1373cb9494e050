/*
 * WPF validation rule that accepts a value inside the inclusive range from Min to Max. Both bounds
 * are set through properties and default to zero when not set.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Fiber.Service
{
    public class ValidatorMinMaxNum : ValidationRule
    {
        private decimal _min;
        private decimal _max;

        public ValidatorMinMaxNum()
        {
        }

        public decimal Min
        {
            get { return _min; }
            set { _min = value; }
        }
        public decimal Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // The comparison is resolved at run time. A value with no comparison operator
                // against decimal, such as a string or a double, throws and lands in the catch.
                // Example: with Min 1 and Max 10, the value 15 gives the message with "1 - 10",
                // while 1 and 10 pass.
                if ((dynamic)value < Min || (dynamic)value > Max)
                {
                    return new ValidationResult(false,
                      "Значение должно быть в диапазоне: " + Min + " - " + Max);
                }
                return new ValidationResult(true, null);
            }

            catch (Exception)
            {
                // Any exception from the comparison gives the generic "enter a valid value"
                // message.
                return new ValidationResult(false, "Введите корректное значение");
            }
        }
    }
}
