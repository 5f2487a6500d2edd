using System.Linq;
using System.Text;

namespace Encore.Validation
{
    /// <summary>
    /// Checks on single text values. A null value fails every check.
    /// </summary>
    public static class Validator
    {
        /// <summary>True when the value holds a character other than white space.</summary>
        public static bool ValidateRequired(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>True when the value's length lies within minLength and maxLength, both included.</summary>
        public static bool ValidateLength(string value, int minLength, int maxLength)
        {
            return value != null && value.Length >= minLength && value.Length <= maxLength;
        }

        /// <summary>True when the value holds decimal digits only.</summary>
        public static bool IsNumeric(string value)
        {
            return value != null && value.All(c => c >= '0' && c <= '9');
        }

        /// <summary>True when the value is well-formed Unicode text (no unpaired surrogate).</summary>
        public static bool IsUnicode(string value)
        {
            if (value == null)
            {
                return false;
            }

            try
            {
                new UTF8Encoding(false, true).GetBytes(value);
                return true;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
        }

        /// <summary>True when the value holds 7-bit ASCII characters only.</summary>
        public static bool IsAscii(string value)
        {
            return value != null && value.All(c => c < 128);
        }
    }
}
