/*
 * WPF validation rules for text input. Two of them parse the value as a number and accept it only
 * within an inclusive Min–Max range. The second also lets through certain text markers without a
 * range check. The third checks a phone number format. Any parse or cast failure inside a try
 * becomes a failed result with a prompt instead of an exception.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Fiber.Service
{
    public class ValidatorMinMaxStr : ValidationRule
    {
        /// <summary>
        /// Both bounds default to 0, so unless Min and Max are set, only a value of 0 passes.
        /// </summary>
        private double _max;
        private double _min;


        public ValidatorMinMaxStr()
        {
        }

        public double Min
        {
            get => _min;
            set => _min = value;
        }

        public double Max
        {
            get => _max;
            set => _max = value;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // The dynamic cast makes double.Parse bind at runtime: a string is parsed with the
                // current thread culture, not the cultureInfo argument. Example: Min=1, Max=10,
                // "12" fails with "… 1 - 10"; "10" passes because the bounds are inclusive.
                double d = double.Parse((dynamic)value);
                if (d < Min || d > Max)
                    return new ValidationResult(false, "Значение должно быть в диапазоне: " + Min + " - " + Max);

                return new ValidationResult(true, null);
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Введите корректное значение");
            }
        }
    }

    public class ValidatorRohm : ValidationRule
    {
        private double _max;
        private double _min;


        public ValidatorRohm()
        {
        }

        public double Min
        {
            get => _min;
            set => _min = value;
        }

        public double Max
        {
            get => _max;
            set => _max = value;
        }


        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Text containing "кОм" after its first character, for example "5 кОм", is accepted,
            // as is text starting with "Нет". These checks run before the try, so a null or
            // non-string value throws here instead of returning a result.
            if (((dynamic)value).IndexOf("кОм") > 0) return new ValidationResult(true, null);
            if (((dynamic)value).IndexOf("Нет") == 0) return new ValidationResult(true, null);
            try
            {
                double d = double.Parse((dynamic)value);
                if (d < Min || d > Max)
                    return new ValidationResult(false, "Значение должно быть в диапазоне: " + Min + " - " + Max);

                return new ValidationResult(true, null);
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Введите корректное значение");
            }
        }
    }

    public class ValidatorPhone : ValidationRule
    {
        /// <summary>
        ///     Validates if the given value is a valid phone number
        /// </summary>
        /// <param name="value">The value to validate</param>
        /// <returns>Returns if phone number is valid</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value fails the cast, and a null reaches Regex.IsMatch, which throws
            // ArgumentNullException.
            if (!IsValidPhone((string)value))
            {
                return new ValidationResult(false, "Введите номер в виде: +71234567890");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }

        private bool IsValidPhone(string name)
        {
            // Anchored only at the start: '+', a non-zero digit, then ten more digits.
            // "+71234567890" matches, and any characters after those twelve are still accepted.
            Regex r = new Regex("^(\\+[1-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9][0-9])");
            return r.IsMatch(name);
        }
    }
}
