/*
 * Converts between decimal values and digit strings whose decimal point is implied by a fixed
 * count of decimals.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain;
using System.Globalization;

namespace Veltatec.Bombas.Monitor.Utils
{
    public static class FormaterUtils
    {
        /// <summary>
        /// Puts a point that many characters from the end. For example, "12345" with 2 gives
        /// "123.45". A null or empty string gives "0".
        /// </summary>
        public static string ToDecimalString(this string value, int decimals)
        {
            if (string.IsNullOrEmpty(value))
                return "0";
            return value.Insert(value.Length - decimals, ".");
        }

        /// <summary>
        /// Formats the value with the given decimals in the invariant culture, then keeps only
        /// numeric characters so that the separator is dropped.
        /// </summary>
        public static string ToStringDecimal(this decimal value, int decimals)
        {
            var retorno = Veltatec.Base.Utils.FormaterUtils.FormatNumber(value, CultureInfo.InvariantCulture, decimals, 0, false);
            return StringUtils.OnlyNumericChars(retorno);
        }
    }
}
