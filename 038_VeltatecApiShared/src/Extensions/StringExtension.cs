/*
 * Extension methods that turn raw text into null or into typed values. The non-generic Format maps
 * empty text to null, and the generic Format<T> calls it first. Format<T> then picks a branch by
 * target type: the integer branches convert the output of OnlyNumericChars, while the decimal and
 * double branches use that output only as a guard and parse the full text.
 */
using Veltatec.Base.Utils;
using System;
using System.Globalization;

namespace Veltatec.Api.Shared.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Returns default, which is null for a string, when IsEmpty reports the text as empty;
        /// otherwise it returns the same instance unchanged.
        /// </summary>
        public static string Format(this string value) => value.IsEmpty() ? default : value;
        /// <summary>
        /// Parses text into string or a numeric type, keeping only numeric characters first (a decimal
        /// or double is read as written, with its sign and point); empty input or no digits gives
        /// default, which is null for nullable targets and zero otherwise.
        /// </summary>
        public static T Format<T>(this string value)
        {
            value = value.Format();

            if (value.IsEmpty())
                return default;

            // Each nullable and plain form shares a branch, because the boxed value unboxes to
            // either, so a T of int? receives an int. Any other T throws at the end, but only for
            // non-empty text, since empty text has already returned default.
            var castType = typeof(T);

            if (castType == typeof(string))
                return (T)(object)value;

            if (castType == typeof(short) || castType == typeof(short?))
            {
                var newStr1 = value.OnlyNumericChars();

                if (newStr1.IsEmpty())
                    return default;

                // Convert.ToInt16 throws OverflowException when the digits exceed the short range,
                // for example 40000; the int and long branches behave the same way at their own
                // limits.
                var short1 = Convert.ToInt16(newStr1);
                return (T)(object)short1;
            }

            if (castType == typeof(int) || castType == typeof(int?))
            {
                var newStr1 = value.OnlyNumericChars();

                if (newStr1.IsEmpty())
                    return default;

                var intValue = Convert.ToInt32(newStr1);
                return (T)(object)intValue;
            }

            if (castType == typeof(long) || castType == typeof(long?))
            {
                var newStr2 = value.OnlyNumericChars();

                if (newStr2.IsEmpty())
                    return default;

                var longValue = Convert.ToInt64(newStr2);
                return (T)(object)longValue;
            }

            if (castType == typeof(decimal) || castType == typeof(decimal?))
            {
                var newStr = value.OnlyNumericChars();

                if (newStr.IsEmpty())
                    return default;

                var decimalValue = value.ToDecimal();
                return (T)(object)decimalValue;
            }

            if (castType == typeof(double) || castType == typeof(double?))
            {
                var newStr = value.OnlyNumericChars();

                if (newStr.IsEmpty())
                    return default;

                var doubleValue = value.ToDouble(CultureInfo.InvariantCulture);
                return (T)(object)doubleValue;
            }

            throw new InvalidCastException($"Invalid type {castType.FullName}");
        }
    }
}
