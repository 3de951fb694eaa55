/*
 * Cleans input text and can convert it to a numeric type. Format passes the text through the
 * StringUtils helpers to remove special characters, then invalid characters, then new lines, and
 * turns an empty result into null. Format<T> reuses it, keeps only numeric characters, and
 * converts the result to short, int, long, decimal or double.
 */
using Veltatec.Base.Utils;
using System;

namespace Veltatec.NFe.Business.Extensions
{
    internal static class StringExtension
    {
        public static string Format(this string value)
        {
            if (StringUtils.IsEmpty(value))
                return null;

            var val = StringUtils.RemoveNewLines(
                StringUtils.RemoveInvalidChars(
                    StringUtils.RemoveSpecials(value)
                    )
                );

            return StringUtils.IsEmpty(val) ? null : val;
        }

        public static T Format<T>(this string value)
        {
            value = Format(value);

            // Empty input returns default(T) before the type is examined, so even an unsupported T
            // yields default instead of throwing.
            if (StringUtils.IsEmpty(value))
                return default(T);

            var type = typeof(T);
            if (type == typeof(string))
                return (T) (object) value;

            // The plain and nullable forms share one branch: the converted value is boxed and then
            // unboxed to T, which works for both.
            if (type == typeof(short) || type == typeof(short?))
            {
                var val = StringUtils.OnlyNumericChars(value);
                if (StringUtils.IsEmpty(val))
                    return default(T);

                // Convert.ToInt16 throws OverflowException when the digits exceed the short range,
                // for example 40000.
                var r = Convert.ToInt16(val);
                return (T) (object) r;
            }

            if (type == typeof(int) || type == typeof(int?))
            {
                var val = StringUtils.OnlyNumericChars(value);
                if (StringUtils.IsEmpty(val))
                    return default(T);

                var r = Convert.ToInt32(val);
                return (T) (object) r;
            }

            if (type == typeof(long) || type == typeof(long?))
            {
                var val = StringUtils.OnlyNumericChars(value);
                if (StringUtils.IsEmpty(val))
                    return default(T);

                var r = Convert.ToInt64(val);
                return (T) (object) r;
            }

            if (type == typeof(decimal) || type == typeof(decimal?))
            {
                var val = StringUtils.OnlyNumericChars(value);
                if (StringUtils.IsEmpty(val))
                    return default(T);

                // Decimal and double parsing go to ConvertibleUtils after the same numeric-only
                // filter, so the result depends on what that filter keeps of any separator.
                var r = ConvertibleUtils.ToDecimal(val);
                return (T) (object) r;
            }

            if (type == typeof(double) || type == typeof(double?))
            {
                var val = StringUtils.OnlyNumericChars(value);
                if (StringUtils.IsEmpty(val))
                    return default(T);

                var r = ConvertibleUtils.ToDouble(val);
                return (T)(object)r;
            }

            // Any other T, such as bool or DateTime, ends here with InvalidCastException.
            throw new InvalidCastException("Invalid type " + type.FullName);
        }
    }
}
