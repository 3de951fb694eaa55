/*
 * Extension methods that render numbers, currency, documents, phones, dates and times as display
 * strings. Most numeric helpers convert the boxed value to decimal, build a .NET custom format
 * string at run time, and format with the given culture or, when it is null, the current culture.
 * Document and phone helpers go through Int64 so that zero-padded custom patterns restore leading
 * zeros. Date and time helpers share default patterns and return null for null nullable inputs.
 * FormatObject dispatches on the runtime type code to the matching formatter.
 */
using System;
using System.Globalization;
using System.Linq;

using System.Text.RegularExpressions;

namespace Veltatec.Base.Utils
{
    public static class FormaterUtils
    {
        /// <summary>
        /// Builds the pattern from its parts: with the defaults (2, 0, true) the format is
        /// {0:#,#0.00}, so 1234.5 renders as 1,234.50 in en-US. optionalDecimals adds # places that
        /// show only when non-zero. The comma switches on grouping and is left out when
        /// thousandSeparator is false. Convert.ToDecimal turns null into 0 and parses strings with
        /// the current culture.
        /// </summary>
        private static string Number(Object value, CultureInfo culture, int decimals = 2, int optionalDecimals = 0, bool thousandSeparator = true)
        {
            value = Convert.ToDecimal(value);
            string format = string.Format("{{0:#{2}#0.{0}{1}}}", StringUtils.Replicate("0", decimals), StringUtils.Replicate("#", optionalDecimals), thousandSeparator ? "," : "");
            return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
        }
        public static string FormatNumberCustom(this object value, string format = "{0}")
        {
            // The format must hold a {0} placeholder; a string value ignores any numeric format
            // specifier and is inserted as is.
            return string.Format(format, value);
        }
        public static string FormatNumber(this object value, int decimals = 2, int optionalDecimals = 0, bool thousandSeparator = true)
        {
            return Number(value, null, decimals, optionalDecimals, thousandSeparator);
        }
        public static string FormatNumber(this object value, CultureInfo culture, int decimals = 2, int optionalDecimals = 0, bool thousandSeparator = true)
        {
            return Number(value, culture, decimals, optionalDecimals, thousandSeparator);
        }
        public static string FormatDecimal(this object value)
        {
            return FormatDecimal(value, null, 2);
        }

        public static string FormatDecimal(this object value, CultureInfo culture, int decimals = 2, bool thousandSeparator = true)
        {
            return FormatNumber(value, culture, decimals, 0, thousandSeparator);
        }
        public static string FormatDecimal(this object value, int decimals)
        {
            return FormatNumber(value, null, decimals);
        }
        public static string FormatDecimalPTBR(this object value, int decimals = 2, bool thousandSeparator = true)
        {
            return FormatNumber(value, CultureUtils.PT_BR, decimals, 0, thousandSeparator);
        }
        public static string FormatDecimalENUS(this object value, int decimals = 2, bool thousandSeparator = true)
        {
            return FormatNumber(value, CultureUtils.EN_US, decimals, 0, thousandSeparator);
        }
        public static string FormatDecimalFlex(this object value, CultureInfo culture = null, bool thousandSeparator = true)
        {
            value = Convert.ToDecimal(value);
            // Always shows at least two decimals and at most ten: 1234.5 gives 1,234.50 and
            // 1.123456 gives 1.123456 in en-US.
            string format = string.Format("{{0:#{0}#0.00########}}", thousandSeparator ? "," : "");
            return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
        }
        public static string FormatDecimalOrInteger(this object value, CultureInfo culture = null, bool thousandSeparator = true)
        {
            value = Convert.ToDecimal(value);
            // Every decimal place is optional, so whole numbers lose the point entirely: 5 gives 5
            // and 2.5 gives 2.5, with at most ten places kept.
            string format = string.Format("{{0:#{0}#0.##########}}", thousandSeparator ? "," : "");
            return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
        }
        public static string FormatDoubleOrLong(this object value, int maxDecimals = -1)
        {
            return FormatDoubleOrLong(value, null, maxDecimals);
        }
        public static string FormatDoubleOrLong(this object value, CultureInfo culture, int maxDecimals = -1)
        {
            // With a positive limit, a value whose text parses as a whole number is printed with
            // F0 and anything else with F{maxDecimals}. With maxDecimals 2, 3.0 gives 3 and 3.456
            // gives 3.46.
            if (maxDecimals > 0)
            {
                var valueString = culture != null ? Convert.ToString(value, culture) : Convert.ToString(value);
                var format = string.Format("{{0:F{0}}}", maxDecimals);
                long longValue;
                // AllowDecimalPoint accepts a point only when every following digit is zero, and
                // no sign is allowed, so negative values always take the F{maxDecimals} path. A
                // null culture makes the parse use the current culture.
                if (long.TryParse(valueString, NumberStyles.AllowDecimalPoint, culture,
                out longValue))
                {
                    format = string.Format("{{0:F{0}}}", 0);
                }
                return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
            }
            else
            {
                // Zero or a negative maxDecimals means no limit, and the value is shown with the
                // default double-to-string conversion.
                return culture != null ?
                        Convert.ToString(Convert.ToDouble(value, culture), culture) :
                        Convert.ToString(Convert.ToDouble(value));
            }
            
        }
        public static string FormatCurrency(this object value, CultureInfo culture, int decimals = 2)
        {
            // Standard C format, so the symbol, grouping and decimal separator all come from the
            // culture.
            string format = string.Format("{{0:C{0}}}", decimals);
            return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
        }
        public static string FormatCurrency(this object value, int decimals = 2)
        {
            return FormatCurrency(value, null, decimals);
        }
        public static string FormatCurrencyNoSimbol(this object value, CultureInfo culture, int decimals = 2)
        {
            // The repeated commas only switch grouping on. The value is not converted first, so a
            // string argument is returned unformatted.
            string format = string.Format("{{0:###,###,###,###,###,###,#0.{0}}}", StringUtils.Replicate("0", decimals));
            return culture != null ? string.Format(culture, format, value) : string.Format(format, value);
        }
        public static string FormatCurrencyNoSimbol(this object value, int decimals = 2)
        {
            return FormatCurrencyNoSimbol(value, null, decimals);
        }
        public static string FormatInteger(this object value)
        {
            return Number(value, null, 0, 0, false);
        }
        public static string FormatString(this object value)
        {
            // Convert.ToString turns null into an empty string, so this never returns null.
            return Convert.ToString(value).Trim();
        }
        public static string FormatString(this string value, params object[] args)
        {
            // With no arguments the string is only trimmed; with arguments it is used as a
            // composite format and left untrimmed.
            return args.Length > 0 ? string.Format(value, args) : FormatString((object)value);
        }
        public static string FormatCep(this object value)
        {
            if(value == null) {
                return string.Empty;
            }
            // Strings are reduced to their digits first; any other value goes straight to
            // Convert.ToInt64.
            var cepString = value as string;
            if(cepString != null) {
                cepString = StringUtils.OnlyNumericChars(cepString);
                if(string.IsNullOrEmpty(cepString)) {
                    return string.Empty;
                }
                value = cepString;
            }
            // The zero placeholders restore leading zeros: 1310100 gives 01310-100.
            return string.Format(@"{0:00000\-000}", Convert.ToInt64(value));
        }

        public static string FormatPhoneCelInternational(this object value)
        {
            if (value == null) {
                return string.Empty;
            }
            var valueString = Convert.ToString(value);
            // Numbers without a plus sign get the +55 prefix, so FormatPhone takes its
            // international branch.
            var internacional = valueString.Contains('+');
            if (internacional) {
                return FormatPhone(valueString);
            } else {
                return FormatPhone("+55" + valueString);
            }
        }
        public static string FormatPhone(this object value)
        {
            if(value == null) {
                return string.Empty;
            }
            var valueString = Convert.ToString(value);
            // The plus sign is checked before the regex removes every non-digit, because after
            // that it is gone.
            var internacional = valueString.Contains('+');
            var removeNaoNumericos = new Regex("(?:[^0-9])|(?<=['\"])s");
            valueString = removeNaoNumericos.Replace(valueString, string.Empty);
            if (string.IsNullOrEmpty(valueString)) {
                return string.Empty;
            }

            if(internacional)
            {
                // Only 12 and 13 digits get the spaced layout: 551112345678 gives +55 11 1234-5678
                // and 5511912345678 gives +55 11 91234-5678. Other lengths come back as bare
                // digits without the plus.
                switch(valueString.Length)
                {
                    case 12: return string.Format(@"+{0:00 00 0000\-0000}", Convert.ToInt64(valueString));
                    case 13: return string.Format(@"+{0:00 00 00000\-0000}", Convert.ToInt64(valueString));
                    default: 
                        return valueString;
                }
            }

            // Domestic lengths: 8 gives 1234-5678, 9 gives 91234-5678 and 11 gives (11)91234-5678.
            // A length of 10, or any other length, uses the (00)0000-0000 pattern and zero-pads
            // shorter input. Digit strings beyond the Int64 range make Convert.ToInt64 throw
            // OverflowException.
            switch(valueString.Length)
            {
                case 0:
                    return string.Empty;
                case 8:
                    return string.Format(@"{0:0000\-0000}", Convert.ToInt64(valueString));
                case 9:
                    return string.Format(@"{0:00000\-0000}", Convert.ToInt64(valueString));
                case 11:
                    return string.Format(@"{0:(00)00000\-0000}", Convert.ToInt64(valueString));
                case 10:
                default:
                    return string.Format(@"{0:(00)0000\-0000}", Convert.ToInt64(valueString));
            }
        }
        public static string FormatCpf(this object value)
        {
            // The value must convert to Int64, so punctuated strings throw FormatException.
            // Leading zeros come back through the pattern: 1234567890 gives 012.345.678-90.
            return string.Format(@"{0:000\.000\.000\-00}", Convert.ToInt64(value));
        }
        public static string FormatCnpj(this object value)
        {
            // 12345678000199 gives 12.345.678/0001-99; shorter numbers are zero-padded on the
            // left.
            return string.Format(@"{0:00\.000\.000\/0000\-00}", Convert.ToInt64(value));
        }
        public static string FormatCpfCnpj(this object value)
        {
            var valueString = Convert.ToString(value);
            if(string.IsNullOrEmpty(valueString)) {
                return string.Empty;
            }
            var valueLength = valueString.Length;
            // The choice rests on the length of the string form: exactly 11 characters picks CPF
            // and anything else CNPJ. Both branches then require pure digits.
            return (valueLength == 11) ? FormatCpf(valueString) : FormatCnpj(valueString);
        }
        public static string FormatIe(this object value)
        {
            // Eleven-digit layout: 12345678901 gives 123.456.789.01.
            return string.Format(@"{0:000\.000\.000\.00}", Convert.ToInt64(value));
        }
        public static string FormatDate(this DateTime value, string format)
        {
            // In a .NET date pattern, / stands for the culture's date separator, so the default
            // dd/MM/yyyy follows the current culture.
            return value.ToString(string.IsNullOrEmpty(format) ? "dd/MM/yyyy" : format);
        }
        public static string FormatDate(this DateTime value)
        {
            return FormatDate(value, "");
        }
        public static string FormatDate(this DateTime? value, string format)
        {
            return value.HasValue ? FormatDate(value.Value, format) : null;
        }
        public static string FormatDate(this DateTime? value)
        {
            return value.HasValue ? FormatDate(value.Value, "") : null;
        }
        public static string FormatTime(this TimeSpan value, string format)
        {
            // TimeSpan patterns need literal colons escaped, so a caller-supplied format must
            // escape them too or FormatException is thrown. hh is only the hours component, so a
            // span of 1 day 2 hours renders as 02:00:00.
            format = string.Format("{{0:{0}}}", string.IsNullOrEmpty(format) ? @"hh\:mm\:ss" : format);
            return string.Format(format, value);
        }
        public static string FormatTime(this TimeSpan value)
        {
            return FormatTime(value, "");
        }
        public static string FormatTime(this TimeSpan? value, string format)
        {
            return value.HasValue ? FormatTime(value.Value, format) : null;
        }
        public static string FormatTime(this TimeSpan? value)
        {
            return FormatTime(value, "");
        }
        public static string FormatTime(this DateTime value, string format)
        {
            // HH is the 24-hour clock, and the escaped colons print as-is rather than as the
            // culture's time separator.
            format = string.Format("{{0:{0}}}", string.IsNullOrEmpty(format) ? @"HH\:mm\:ss" : format);
            return string.Format(format, value);
        }
        public static string FormatTime(this DateTime value)
        {
            return FormatTime(value, "");
        }
        public static string FormatTime(this DateTime? value, string format)
        {
            return value.HasValue ? FormatTime(value.Value, format) : null;
        }
        public static string FormatTime(this DateTime? value)
        {
            return FormatTime(value, "");
        }
        public static string FormatDateTime(this DateTime? value)
        {
            return value.HasValue ? FormatDateTime(value.Value) : null;
        }
        public static string FormatDateTime(this DateTime value)
        {
            // Combines the two defaults, giving dd/MM/yyyy HH:mm:ss.
            return FormatDate(value) + " " + FormatTime(value);
        }
        public static string FormatDateTimeSimple(this DateTime? value)
        {
            return value.HasValue ? FormatDateTimeSimple(value.Value) : null;
        }
        public static string FormatDateTimeSimple(this DateTime value)
        {
            return FormatDate(value) + " " + FormatTime(value, @"HH\:mm");
        }
        public static string FormatDateTimeZone(this DateTime? dateTime)
        {
            // The unescaped colons take the culture's time separator, and zzz appends the offset
            // as +hh:mm.
            return dateTime.HasValue ? FormatDate(dateTime.Value, "yyyy-MM-ddTHH:mm:sszzz") : null;
        }
        public static string FormatTimeSpan(this TimeSpan? timeSpan)
        {
            if(!timeSpan.HasValue) {
                return null;
            } else {
                var value = timeSpan.Value;
                // Spans of an hour or more use hh:mm:ss, shorter spans show whole minutes, and
                // spans under a minute show whole seconds: 90 seconds gives 1 min and 45 seconds
                // gives 45 seg. Negative spans fall through to the seconds case.
                if ((int)value.TotalHours > 0)
                    return FormatTime(value) ?? "";
                else if ((int)value.TotalMinutes > 0)
                    return string.Format("{0} min", (int)value.TotalMinutes);
                else
                    return string.Format("{0} seg", (int)value.TotalSeconds);
            }
        }
        public static string FormatBoolean(this object value)
        {
            // Convert.ToString yields True or False, which is lowered here to true or false.
            return FormatString(value).ToLower();
        }
        public static string FormatBoolean(this bool value)
        {
            return FormatString(value).ToLower();
        }
        public static string Format(this string value, TypeCode typeCode)
        {
            return Format(value, typeCode, null, 2, true);
        }

        public static string Format(this string value, TypeCode typeCode, CultureInfo culture)
        {
            return Format(value, typeCode, culture, 2, true);
        }

        public static string Format(this string value, TypeCode typeCode, CultureInfo culture, int decimals, bool thousandSeparator)
        {
            // Only floating-point and decimal type codes are reformatted. The string is parsed by
            // Convert.ToDecimal with the current culture and then printed with culture; every
            // other code returns the input unchanged.
            switch (typeCode)
            {
                case TypeCode.Decimal:
                case TypeCode.Single:
                case TypeCode.Double:
                    return FormatDecimal(value, culture, decimals, thousandSeparator);
            }
            return value;
        }
        public static string FormatObject(this object value)
        {
            // GetType requires a non-null value. Int16, Int32 and Int64 are formatted without
            // grouping, floating-point and decimal types with two places, and Boolean as lowercase
            // text. Every other type, including Byte and the unsigned integers, falls back to
            // trimmed ToString.
            var typeCode = Type.GetTypeCode(value.GetType());
            switch (typeCode)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return FormatInteger(value);
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return FormatDecimal(value);
                case TypeCode.Boolean:
                    return FormatBoolean(value);
            }
            return FormatString(value);
        }
        public static string Format(this object value, string format)
        {
            // format must contain {0}; a placeholder index above 0 throws FormatException.
            return string.Format(format, value);
        }


    }
}
