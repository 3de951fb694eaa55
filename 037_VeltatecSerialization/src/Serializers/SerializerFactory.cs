/*
 * Chooses a serializer by SerializationType; every value other than Xml and Json gives the
 * sequential text serializer. The file also offers extension helpers that write a value as a
 * single-quoted literal or map blank values to null.
 */
namespace Veltatec.Serialization.Serializers
{
    using System;
    using System.Globalization;
    using Veltatec.Serialization.Enums;

    public static class SerializerFactory
    {
        public static ISerializer CreateSerializer(SerializationType serializationType)
        {
            switch (serializationType)
            {
                case SerializationType.Xml:
                    return new XmlSerializer();

                case SerializationType.Json:
                    return new JsonSerializer();
                default:
                    return new SequentialSerializer();
            }
        }
        
        public static ISerializer<byte[]> CreateBinarySerializer()
        {
            return new BinarySerializer();
        }

        public static string ToJsonString(
            this object value,
            string format = null,
            IFormatProvider formatProvider = null)
        {
            // Null becomes an empty quoted literal.
            if (value == null)
                return "''";

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                    // Without a format, the pattern is built from the invariant currency pattern
                    // number and decimal separator, "0" "." "0" "0". That gives {0:0.00}, so 1.5
                    // becomes '1.50'.
                    format = string.Format("{{0:{0}}}",
                        format ?? CultureInfo.InvariantCulture.NumberFormat.CurrencyPositivePattern.ToString() +
                        CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator.ToString() + CultureInfo.InvariantCulture.NumberFormat.CurrencyPositivePattern.ToString() +
                        CultureInfo.InvariantCulture.NumberFormat.CurrencyPositivePattern.ToString());
                    return string.Format(
                        formatProvider ?? CultureInfo.InvariantCulture, "'" + format + "'", value);
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return "'" + System.Convert.ToString(value) + "'";
                case TypeCode.String:
                    // Backslashes are doubled before quotes are escaped, so the backslash added
                    // for a quote is not doubled again. For example, a'b\ becomes 'a\'b\\'.
                    return "'" + System.Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                case TypeCode.DateTime:
                    // Dates default to the invariant short date pattern, MM/dd/yyyy.
                    format = string.Format("{{0:{0}}}",
                        format ?? CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern);
                    return string.Format(
                        formatProvider ?? CultureInfo.InvariantCulture, "'" + format + "'", value);
                case TypeCode.Boolean:
                    // Booleans come out as 'true' or 'false'.
                    return "'" + System.Convert.ToString(value).ToLower() + "'";
                default:
                    return "'" + System.Convert.ToString(value) + "'";
            }
        }

        /// <summary>
        /// Null or whitespace-only values give null. Other values are returned untrimmed.
        /// </summary>
        public static string ToJsonEmptyString(this object value)
        {
            if (value == null || value.ToString().Trim() == "")
            {
                return null;
            }

            return value.ToString();
        }
    }
}
