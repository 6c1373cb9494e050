using System;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>
    /// Looks up which user already holds a touch-memory key or password.
    /// </summary>
    public class KeyFind
    {
        /// <summary>
        /// Returns the TitleInd of the first active user whose Key equals the given bytes, or ""
        /// when none does. The key is compared in the form the users keep it: the bytes reversed
        /// and written as hex, e.g. 01 02 0A gives "0A0201".
        /// </summary>
        public string Overlap(byte[] key, ItemObservableCollection<UserItem> users)
        {
            byte[] rev = (byte[])key.Clone();
            Array.Reverse(rev, 0, rev.Length);
            string hex = BitConverter.ToString(rev).Replace("-", "");

            foreach (UserItem user in users)
            {
                // Inactive users are not written to the panel, so they hold no key.
                if (!user.Active) continue;
                // A key typed by hand may use lower-case hex digits.
                if (string.Equals(user.Key, hex, StringComparison.OrdinalIgnoreCase)) return user.TitleInd;
            }
            return "";
        }
    }
}
