/*
 * Creates and checks salted password hashes. GetHash builds the prefix, then the Base64 salt, a
 * '$', and the Base64 derived key, using PBKDF2 through Rfc2898DeriveBytes with a 16-byte random
 * salt, 10000 iterations and a 32-byte key. Verify parses this format back. Strings without the
 * prefix are compared against GetLegacyHash instead.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Fiber.Service {
    static class PasswordStorage
    {
        const string Prefix = "pbkdf2$";
        const int Iterations = 10000;

        public static string GetHash(string s)
        {
            var salt = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(salt);
            byte[] hash;
            using (var kdf = new Rfc2898DeriveBytes(s, salt, Iterations))
                hash = kdf.GetBytes(32);
            return Prefix + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(hash);
        }

        static string GetLegacyHash(string s)
        {
            var bytes2 = Encoding.BigEndianUnicode.GetBytes(s);
            // take the hash
            var sha2 = new MD5CryptoServiceProvider();
            var hash = sha2.ComputeHash(bytes2);
            // The 16 MD5 bytes are read back as big-endian UTF-16 text, giving an 8-character
            // string that is compared directly with the stored value.
            var result = Encoding.BigEndianUnicode.GetString(hash);
            return result;
        }

        public static bool Verify(string password, string goodHash)
        {
            if (goodHash == null || !goodHash.StartsWith(Prefix, StringComparison.Ordinal))
            {
                if (GetLegacyHash(password) == goodHash)
                    return true;
                return false;
            }

            // Base64 never contains '$', so a well-formed hash splits into exactly the salt and
            // the key.
            var parts = goodHash.Substring(Prefix.Length).Split('$');
            if (parts.Length != 2)
                return false;
            byte[] salt, expected;
            try
            {
                salt = Convert.FromBase64String(parts[0]);
                expected = Convert.FromBase64String(parts[1]);
            }
            catch (FormatException)
            {
                return false;
            }
            // Rfc2898DeriveBytes rejects salts shorter than 8 bytes, so such hashes are refused
            // here first.
            if (password == null || salt.Length < 8)
                return false;

            byte[] actual;
            using (var kdf = new Rfc2898DeriveBytes(password, salt, Iterations))
                actual = kdf.GetBytes(expected.Length);
            // Differences are ORed over every byte instead of returning at the first mismatch, so
            // the loop's time does not depend on where the bytes differ. A length difference also
            // sets diff.
            int diff = actual.Length ^ expected.Length;
            for (int i = 0; i < actual.Length && i < expected.Length; i++)
                diff |= actual[i] ^ expected[i];
            return diff == 0;
        }
    }
}
