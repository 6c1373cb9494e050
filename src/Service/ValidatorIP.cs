/*
 * WPF validation rule that accepts only text with exactly three dots that IPAddress.TryParse can
 * read, so dotted four-part IPv4 addresses pass.
 */
using System;
using System.Windows.Controls;
using System.Net;
using System.Linq;
using System.Globalization;

namespace Fiber.Service
{
    public class ValidatorIP : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return !ValidateIPv4((dynamic)value) ? new ValidationResult(false, "Пожалуйста, проверьте правильность ввода IP адреса!") : new ValidationResult(true, null);
        }

        private bool ValidateIPv4(string ipString)
        {
            if (ipString.Count(c => c == '.') != 3)
            {
                return false;
            }
            IPAddress address;
            return IPAddress.TryParse(ipString.Trim(), out address);
        }
    }
}
