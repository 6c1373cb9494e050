/*
 * WPF validation rule that accepts any host name Uri.CheckHostName recognises. DNS names must also
 * be well-formed URI strings.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Fiber.Service
{
    public class ValidatorDomain : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The dynamic cast binds the value at run time to the string parameter of
            // IsValidDomainName.
            return !IsValidDomainName((dynamic)value) ? new ValidationResult(false, "Адрес введен неправильно") : new ValidationResult(true, null);
        }
        bool IsValidDomainName(string name)
        {
            switch (Uri.CheckHostName(name))
            {
                case UriHostNameType.Unknown:
                    return false;

                // Example: "example.com" is classed as Dns and is a well-formed relative URI, so
                // it passes. IPv4 and IPv6 addresses skip this check and pass.
                case UriHostNameType.Dns:
                    if (!Uri.IsWellFormedUriString(name, UriKind.RelativeOrAbsolute))
                        return false;
                    break;
            }

            return true;
        }
    }
}
