/*
 * Converts strings and objects to numbers, dates, times, booleans, enums, hex and Base64, mostly
 * as extension methods. Empty strings usually map to 0, null or the default instead of throwing,
 * based on IsEmpty. Culture varies by overload: the string-only number overloads use the current
 * culture, the object and TryParse overloads use invariant culture, and the PTBR variants use
 * CultureUtils.PT_BR. Date parsing always uses the current thread's culture.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using Veltatec.Base.Validators;

namespace Veltatec.Base.Utils {
    public static class ConvertibleUtils {
        public static double ToDouble(this string value)
        {
            if (value.IsEmpty())
                return 0;

            return Convert.ToDouble(value);
        }

        public static double ToDouble(this object value, CultureInfo culture)
        {
            return Convert.ToDouble(value, culture);
        }

        public static double ToDouble(this object value)
        {
            if (value is string str && (str.IsEmpty()))
                return 0;

            // Invariant culture treats ',' as a group separator, so "1,5" becomes 15 and "1.5"
            // becomes 1.5.
            return value.ToDouble(CultureInfo.InvariantCulture);
        }

        public static double ToDoublePTBR(this object value)
        {
            // With pt-BR, "1.234,5" parses as 1234.5.
            return value.ToDouble(CultureUtils.PT_BR);
        }

        public static decimal ToDecimal(this object value, CultureInfo culture) {
            if (value == null)
                return decimal.Zero;

            if (value is string str && (str.IsEmpty()))
                return decimal.Zero;

            return Convert.ToDecimal(value, culture);
        }


        public static decimal ToDecimal(this object value)
        {
            return value.ToDecimal(CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this string value)
        {
            if (value.IsEmpty())
                return decimal.Zero;

            return value.ToDecimal(CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this string value, int decimals)
        {            
            // The separator goes `decimals` characters from the end: "12345" with 2 becomes
            // "123.45". A decimals value larger than the length throws
            // ArgumentOutOfRangeException.
            value = value.Insert(value.Length - decimals, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
            return value.ToDecimal(CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this string value, string numberDecimalSeparator)
        {            
            // The invariant group separator (",") is replaced with the given separator, which
            // defaults to "."; with null, "1,5" becomes "1.5" and then 1.5.
            var fromNumberDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator;
            numberDecimalSeparator ??= CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            value = value.Replace(fromNumberDecimalSeparator, numberDecimalSeparator);

            return value.ToDecimal(CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimalPTBR(this string value)
        {
            if (value.IsEmpty())
                return decimal.Zero;

            return value.ToDecimal(CultureUtils.PT_BR);
        }

        public static decimal ToValidDecimalPTBR(this string value) {
            if (value.IsEmpty()) {
                return decimal.Zero;
            }

            // A lone character that HasOnlyNumericChars rejects, such as "-" typed alone, yields
            // zero instead of a parse error.
            if (value.Length == 1 && !value.HasOnlyNumericChars()) {
                return decimal.Zero;
            }

            // Values are parsed as pt-BR and then passed to Round with 2.
            return value.ToDecimalPTBR().Round(2);

        }

        public static double ToTryDouble(this object value)
        {
            return value.ToTryDouble(CultureInfo.InvariantCulture);
        }

        public static double ToTryDouble(this object value, CultureInfo culture)
        {
            // The check and the conversion both use the given culture; on failure the out value is 0.
            if (double.TryParse(Convert.ToString(value, culture), NumberStyles.Float | NumberStyles.AllowThousands, culture, out var escala))
            {
                // The original value is converted rather than the parsed text, and only after the
                // text parsed, so a failing value never reaches Convert.
                return Convert.ToDouble(value, culture);
            }

            return escala;
        }

        public static long ToLong(this object value)
        {
            if (value == null)
                return 0;

            if (value is string str && str.IsEmpty())
                return 0;

            // Strings are parsed with the current culture; non-numeric text throws
            // FormatException.
            return Convert.ToInt64(value);
        }

        public static long ToLong(this string value)
        {
            if (value.IsEmpty())
                return 0;

            return Convert.ToInt64(value);
        }

        public static int ToInteger(this string value)
        {
            if (value.IsEmpty())
                return 0;

            return Convert.ToInt32(value);
        }

        public static int ToInteger(this object value)
        {
            if (value == null)
                return 0;

            if (value is string str && (str.IsEmpty()))
                return 0;

            return Convert.ToInt32(value);
        }

        public static int ToInteger(this char value) {
            // '7' gives 7; a non-digit character throws FormatException.
            return Convert.ToInt32(new string(value, 1));
        }

        public static int ToTryInteger(this object value)
        {
            // ToString is called on the value, so a null value throws NullReferenceException; text
            // that does not parse gives 0.
            if (int.TryParse(value.ToString(), out var escala))
                return escala;

            return 0;
        }

        public static DateTime? ToTryDateTime(this string value, string format)
        {
            // Returns null when the text does not match the format exactly.
            if (DateTime.TryParseExact(value, format, Thread.CurrentThread.CurrentCulture, DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }

            return default(DateTime?);
        }

        public static DateTime? ToDateTimeNull(this string value, string format)
        {
           if(value.IsEmpty())
                return default(DateTime?);

           // Non-empty text that does not match the format throws FormatException.
           return value.ToDateTime(format);
        }

        public static DateTime ToDateTime(this string value, string format)
        {
            return DateTime.ParseExact(value, format, Thread.CurrentThread.CurrentCulture);
        }

        public static DateTime ToDateTime(this object value)
        {
            return value.ToDateTime(Thread.CurrentThread.CurrentCulture);
        }

        public static DateTime ToDateTime(this object value, CultureInfo culture)
        {
            return Convert.ToDateTime(value, culture);
        }

        public static TimeSpan ToTime(this string value, string format = "HH:mm")
        {
            // Only the time part is kept: "14:30" gives a TimeSpan of 14:30:00.
            return DateTime.ParseExact(value, format, Thread.CurrentThread.CurrentCulture).TimeOfDay;
        }

        public static TimeSpan ToTime(this TimeSpan? value)
        {
            if (!value.HasValue)
                return TimeSpan.Zero;

            return value.Value;
        }

        public static string ToHexadecimal(this byte[] value, bool upperCase = false)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in value)
            {
                // Each byte becomes two lowercase hex digits: {10, 255} gives "0aff".
                sb.AppendFormat("{0:x2}", b);
            }
            var result = sb.ToString();

            if (upperCase)
                result = result.ToUpper();

            return result;
        }

        public static string ToHexadecimal(this object value, bool upperCase = false)
        {
            StringBuilder sb = new StringBuilder();
            var stringChars = value.ToString().ToCharArray();

            foreach (var t in stringChars)
            {
                // Each character's UTF-16 code is written in hex, at least two digits: "A" gives
                // "41", but '€' (8364) gives "20ac", so the output width per character varies.
                var data = Convert.ToInt32(t);
                var hexCode = $"{data:x2}";
                sb.Append(hexCode);
            }

            var result = sb.ToString();

            if (upperCase)
                result = result.ToUpper();

            return result;
        }

        public static bool ToBoolean(this object value)
        {
            // Strings must be "True" or "False" (any case); numbers are true when non-zero.
            return Convert.ToBoolean(value);
        }

        public static T ToEnum<T>(this int value) {
            return (T)value.GetEnumByValue(typeof(T));
        }

        public static T ToEnum<T>(this string value)
        {
            if (value.IsEmpty())
                return default(T);

            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
            return (T)Enum.Parse(typeof(T), value);
        }

        public static bool TryParse(this object value, out int result, CultureInfo culture)
        {
            // NumberStyles.Integer rejects group separators, so "1,000" fails.
            return int.TryParse(value.ToString(), NumberStyles.Integer, culture, out result);
        }

        public static bool TryParse(this object value, out int result) {
            return value.TryParse(out result, CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this object value, out decimal result, CultureInfo culture)
        {
            // NumberStyles.Number allows group separators and a decimal point, so "1,000.5" parses
            // under invariant culture.
            return decimal.TryParse(value.ToString(), NumberStyles.Number, culture, out result);
        }

        public static bool TryParse(this object value, out decimal result) {
            return value.TryParse(out result, CultureInfo.InvariantCulture);
        }

        public static bool TryParse(this object value, out double result, CultureInfo culture)
        {
            return double.TryParse(value.ToString(), NumberStyles.Number, culture, out result);
        }

        public static bool TryParse(this object value, out double result) {
            return value.TryParse(out result, CultureInfo.InvariantCulture);
        }

        public static decimal StringIntegerToDecimal(this string value, int decimals = 2)
        {
            // "1999" with the default 2 becomes "19.99" and is parsed with invariant culture as
            // 19.99.
            return value.Insert(value.Length - decimals, ".").ToDecimal();
        }

        public static string EncodeToBase64(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // UTF-8 encoding keeps non-ASCII characters, so the round trip preserves them.
            var bytes = System.Text.Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }

        public static string DecodeFrom64(this string value)
        {
            if (string.IsNullOrEmpty(value)) {
                return string.Empty;
            }

            var valueBytes = Convert.FromBase64String(value);
            // Invalid Base64 throws FormatException.
            return System.Text.Encoding.UTF8.GetString(valueBytes);
        }

        public static byte[] HexStringToByteArray(this string inputHex)
        {
            // Dashes are removed so that "0A-FF" is accepted; the result is {0x0A, 0xFF}.
            inputHex = inputHex.Replace("-", string.Empty);
            // An odd-length input drops its last character, since the length is halved with
            // integer division.
            var resultantArray = new byte[inputHex.Length / 2];
            for (var i = 0; i < resultantArray.Length; i++)
            {
                resultantArray[i] = Convert.ToByte(inputHex.Substring(i * 2, 2), 16);
            }

            return resultantArray;
        }
    }
}
