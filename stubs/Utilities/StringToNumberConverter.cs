// Stand-in for the maker's utilities library, written from this project's calls.
using System.Globalization;

namespace torneTec.Common.Utilities
{
    /// <summary>
    /// Reads number text typed by the user: decimal in the current culture, or hexadecimal with a
    /// 0x prefix.
    /// </summary>
    public static class StringToNumberConverter
    {
        /// <summary>
        /// Returns the number as a boxed double, or null when the text is not a number.
        /// </summary>
        public static object Convert(string text)
        {
            if (text == null)
            {
                return null;
            }
            text = text.Trim();
            if (text.Length > 2 && text[0] == '0' && (text[1] == 'x' || text[1] == 'X'))
            {
                ulong hex;
                if (ulong.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex))
                {
                    return (double)hex;
                }
                return null;
            }
            double number;
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
            {
                return number;
            }
            return null;
        }
    }
}
