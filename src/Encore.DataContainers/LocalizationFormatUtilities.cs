using System.Text;

namespace Encore.DataContainers
{
    /// <summary>
    /// Formatting of values whose written form depends on the country.
    /// </summary>
    public class LocalizationFormatUtilities
    {
        /// <summary>
        /// Writes a ten-digit NHS number in its 3-3-4 groups, e.g. "9434765919" as "943 476 5919"
        /// (or "943-476-5919" with useHyphens). Spaces and hyphens in the input are ignored; a
        /// value that is not ten digits is returned as it is.
        /// </summary>
        public static string FormatNHSNumber(string nhsNumber, bool useHyphens)
        {
            if (nhsNumber == null)
                return null;

            StringBuilder digits = new StringBuilder();
            foreach (char c in nhsNumber)
            {
                if (c == ' ' || c == '-')
                    continue;
                if (c < '0' || c > '9')
                    return nhsNumber;
                digits.Append(c);
            }

            if (digits.Length != 10)
                return nhsNumber;

            string separator = useHyphens ? "-" : " ";
            string d = digits.ToString();
            return d.Substring(0, 3) + separator + d.Substring(3, 3) + separator + d.Substring(6, 4);
        }
    }
}
