/*
 * Extension helpers that move values between the autorizador's fixed-width digit strings and .NET
 * types, and turn the model classes into and out of XML text. Numbers travel as digits with an
 * implied two-decimal point, and nullable overloads return null instead of padded zeros.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Epharma.Utils
{
    static internal class ConverterUtils
    {
        public static decimal ToNumber(this string value)
        {
            // A null value is read as "0". Padding to three characters keeps the Insert index
            // below at least 1, so "5" becomes "005" and then "0.05", and "12345" becomes
            // "123.45".
            string val = (value ?? "0").PadLeftZero(3);
            val = val.Insert(val.Length - 2, ".");
            return val.ToDecimal();
        }

        public static int ToInteger(this string value)
        {
            // A null value becomes "0" before conversion, so null yields the conversion of "0".
            string val = (value ?? "0");
            return ConvertibleUtils.ToInteger(val);
        }

        public static DateTime? ToTryDateTime(this string value, string format)
        {
            return ConvertibleUtils.ToTryDateTime(value, format);
        }
    }

    static internal class FormaterUtils
    {
        public static string FormatNumber(this decimal value, int lenght = 1, int decimals = 2)
        {
            // Formats the value with the given decimal places, strips every non-digit so the
            // separator disappears, then pads to lenght; 12.5m with decimals 2 and lenght 6 gives
            // "001250", which ToNumber reads back as 12.50.
            return value.FormatNumber(decimals, 0, false).OnlyNumericChars().PadLeftZero(lenght);
        }

        public static string FormatNumber(this decimal? value, int lenght = 1, int decimals = 2)
        {
            // A null input gives null, not a zero-filled field.
            if (value == null) return null;
            return value.Value.FormatNumber(lenght, decimals);
        }

        public static string FormatInteger(this string value, int lenght)
        {
            return value.FormatInteger().PadLeftZero(lenght);
        }

        public static string FormatInteger(this int value, int lenght)
        {
            return value.FormatInteger().PadLeftZero(lenght);
        }

        public static string FormatInteger(this int? value, int lenght)
        {
            if (value == null) return null;
            return value.Value.FormatInteger(lenght);
        }

        public static string FormatDateTime(this DateTime? value, string format)
        {
            if (value == null) return null;
            return value.Value.FormatDate(format);
        }
    }

    static internal class SerializerUtils
    {
        public static string XmlSerialize<T>(T objeto)
        {
            try
            {
                // The object is serialized into a memory stream, the stream is rewound, and the
                // result is loaded as an XElement so it can be edited before it is turned into
                // text.
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));

                System.Xml.Linq.XElement xml;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (TextReader textReader = new StreamReader(memoryStream, Encoding.UTF8))
                    {
                        xs.Serialize(memoryStream, objeto);
                        memoryStream.Position = 0;
                        xml = System.Xml.Linq.XElement.Load(textReader);
                        // Removes the xsd and xsi namespace declarations from the root element
                        // only; attributes on nested elements are left untouched.
                        xml.Attributes().Where(x => x.Name.LocalName.Equals("xsd") ||
                                                    x.Name.LocalName.Equals("xsi")).Remove();
                    }
                }

                // The result is a single-line string with no formatting whitespace and no XML
                // declaration.
                return System.Xml.Linq.XElement.Parse(xml.ToString()).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
            }
            catch (Exception ex)
            {
                string msg = $"Falha ao serializar o XML referente a {typeof(T).Name}:{StringUtils.NewLine()}{ex.GetMessages()}";
                // Rethrows an exception of the same type with the added message, which only works
                // for exception types that have a constructor taking one string; for any other
                // type, Activator itself throws.
                throw (Exception)Activator.CreateInstance(ex.GetType(), new object[] { msg });
            }
        }

        public static T XmlDeserialize<T>(string data)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                using (var reader = new StringReader(data))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                string msg = $"Falha ao deserializar o XML referente a {typeof(T).Name}:{StringUtils.NewLine()}{ex.GetMessages()}";
                throw (Exception)Activator.CreateInstance(ex.GetType(), new object[] { msg });
            }
        }
    }
}
