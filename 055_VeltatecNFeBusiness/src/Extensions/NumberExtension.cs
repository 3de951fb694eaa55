/*
 * Formats decimal values as text by passing them to FormaterUtils with the en-US culture and two
 * decimals by default; the nullable overload delegates to the non-nullable one.
 */
using System;
using System.Globalization;

using Veltatec.Base.Utils;



namespace Veltatec.NFe.Business.Extensions
{
    public static class NumberExtension
    {
        public static string Format(
            this Decimal value,
            Int32 decimals = 2)
        {
            // cultura antiga...
            CultureInfo culture = CultureUtils.EN_US;
            // formata...
            return FormaterUtils.FormatDecimal(value, culture, decimals, false);
        }

        public static string Format(
            this Decimal? value,
            Int32 decimals = 2)
        {
            // A null input returns null rather than formatted text.
            return (value == null) ? null : value.Value.Format(decimals);
        }
    }
}
