/*
 * WPF validation rule for a server address. IPv4 and IPv6 literals pass as they are. DNS names
 * must also be well-formed URI strings made only of ASCII letters, digits, dots and hyphens, and
 * must contain at least one dot.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace Fiber.Service
{
    public class ValidatorServerName : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return !IsValidDomainName((dynamic)value) ? new ValidationResult(false, "Введен неправильный aдрес") : new ValidationResult(true, null);
        }
        bool IsValidDomainName(string name)
        {
            switch (Uri.CheckHostName(name))
            {
                case UriHostNameType.Unknown:
                    return false;

                case UriHostNameType.Dns:
                    if (Uri.IsWellFormedUriString(name, UriKind.RelativeOrAbsolute))
                    {
                        int n = 0;
                        // Letters and digits pass, and a hyphen passes anywhere except the first
                        // position. Dots are counted, and any other character rejects the name at
                        // once.
                        for (int i = 0; i < name.Length; i++)
                        {
                            if ((name[i] >= 'a' && name[i] <= 'z') || (name[i] >= 'A' && name[i] <= 'Z') || (name[i] >= '0' && name[i] <= '9'))
                            {
                            }
                            else if (name[i] == '-' && i > 0)
                            {
                            }
                            else if (name[i] == '.')
                                n++;
                            else
                                return false;
                        }
                        // A name with no dot is rejected, so "server" fails while "my-host.local"
                        // passes. "-host.local" fails earlier because of its leading hyphen.
                        if (n == 0)
                            return false;
                    }
                    else
                        return false;
                    break;

                case UriHostNameType.IPv4:
                case UriHostNameType.IPv6:
                    break;
            }

            return true;
        }
    }
}
