using System.Security.Cryptography;
using System.Text;

namespace Encore.BL.Security
{
    /// <summary>
    /// Password helpers for user management.
    /// </summary>
    public class UserManagement
    {
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Lower = "abcdefghijkmnopqrstuvwxyz";
        private const string Digits = "23456789";
        private const string Symbols = "!@#$%*?";
        private const int PasswordLength = 10;

        /// <summary>
        /// A random password of 10 characters from a cryptographic random source, holding at least
        /// one upper-case letter, one lower-case letter, one digit and one symbol.
        /// </summary>
        public static string CreateEnhancedRandomPassword()
        {
            string[] classes = { Upper, Lower, Digits, Symbols };
            string all = Upper + Lower + Digits + Symbols;
            char[] password = new char[PasswordLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < PasswordLength; i++)
                {
                    string pool = i < classes.Length ? classes[i] : all;
                    password[i] = pool[Next(rng, pool.Length)];
                }
                // Shuffle so the guaranteed classes are not always in the first positions.
                for (int i = PasswordLength - 1; i > 0; i--)
                {
                    int j = Next(rng, i + 1);
                    char c = password[i];
                    password[i] = password[j];
                    password[j] = c;
                }
            }
            return new StringBuilder().Append(password).ToString();
        }

        private static int Next(RandomNumberGenerator rng, int max)
        {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            return (int)(System.BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }
    }
}
