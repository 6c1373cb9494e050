/*
 * Copies an operator's access point, user name and password from a fixed table into one SIM's
 * fields of a GsmItem. The two setters share the table and differ only in which numbered fields
 * they write.
 */
using System.Collections.Generic;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>
    /// Access point settings of the mobile operators offered in the GSM panel's menu, put into the
    /// fields of SIM card 1 or 2.
    /// </summary>
    public static class SimTemplates
    {
        /// <summary>
        /// Lookup is exact and case-sensitive. Tele2 sets an empty user and password.
        /// </summary>
        private static readonly Dictionary<string, (string apn, string user, string password)> operators =
            new Dictionary<string, (string, string, string)>
            {
                { "МТС", ("internet.mts.ru", "mts", "mts") },
                { "Билайн", ("internet.beeline.ru", "beeline", "beeline") },
                { "МегаФон", ("internet", "gdata", "gdata") },
                { "Tele2", ("internet.tele2.ru", "", "") }
            };

        public static void SetSim1(GsmItem gsm, string name)
        {
            // A null item or an unknown name writes nothing, so earlier values stay.
            if (gsm == null || !operators.TryGetValue(name, out var t)) return;
            gsm.APN1 = t.apn;
            gsm.UserAPN1 = t.user;
            gsm.PasAPN1 = t.password;
        }

        public static void SetSim2(GsmItem gsm, string name)
        {
            if (gsm == null || !operators.TryGetValue(name, out var t)) return;
            gsm.APN2 = t.apn;
            gsm.UserAPN2 = t.user;
            gsm.PasAPN2 = t.password;
        }
    }
}
