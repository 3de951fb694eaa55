/*
 * Converts loosely typed values, often text from filters or input, into a requested CLR type. The
 * single-value ConvertType and ConvertTypeFilter both check in the same order: null or empty
 * input, values already of the target type, Nullable unwrapping, enums, then primitives, DateTime
 * and decimal. Their params overloads overwrite each array element in place with its converted
 * result. CanConvertType runs the single-value conversion as a trial and reports only whether it
 * threw. DateTime and decimal text is parsed with pt-BR rules, while other primitives go through
 * Convert.ChangeType.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Cfg;
using System;
using System.Globalization;

namespace Veltatec.Data.Framework.Util
{
    /// <summary>
    /// Arquivo da classe ConvertUtils.
    /// </summary>
    public static class ConvertUtils
    {
        #region Convert methods
        private static bool IsNullableOfT(Type type)
        {
            // True only for a closed Nullable<T> such as int?; a plain int or a reference type
            // gives false.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static T Cast<T>(this object o)
        {
            // A plain unboxing or reference cast with no conversion, so a boxed int cast to long
            // throws InvalidCastException.
            return (T)o;
        }

        public static bool CanConvertType(Type type, params object[] values)
        {
            // Results are discarded and the array is left unchanged. Any exception from any
            // element, including a failed parse, becomes false. An empty array returns true.
            try
            {
                foreach (var value in values)
                {
                    // The argument order (object, Type) selects the single-value overload, not the
                    // params one.
                    ConvertType(value, type);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static object ConvertType(this object value, Type type)
        {
            // Check null values and handle nullable
            if ((value == null || value is string && ((string)value).Length == 0) && type.IsValueType)
            {
                // Null or an empty string aimed at a value type yields that type's default: "" to
                // int gives 0, and "" to int? gives null because a default Nullable boxes to null.
                return Activator.CreateInstance(type);
            }
            else if (value == null)
            {
                return null;
            }
            else if (type.IsInstanceOfType(value))
            {
                // A value that is already an instance, such as a string for string, is returned as
                // is without parsing.
                return value;
            }
            else
            {
                // Handle nullable
                if (IsNullableOfT(type))
                    type = Nullable.GetUnderlyingType(type);

                // Handle Enum
                if (type.IsEnum)
                {
                    try
                    {
                        // Numbers and numeric text map by value, so "2" gives the member with
                        // value 2 even if no member defines it. A name such as "Active" makes
                        // ToInt32 throw, and the catch then parses it by name.
                        return System.Enum.ToObject(type, Convert.ToInt32(value));
                    }
                    catch
                    {
                        return System.Enum.Parse(type, Convert.ToString(value));
                    }
                }

                // Tratar 0 ou 1 para Boolean
                if (type == typeof(Boolean) && value is string && (Convert.ToString(value) == "0" || Convert.ToString(value) == "1"))
                {
                    // This case is needed because Convert.ChangeType accepts only "True"/"False"
                    // text for Boolean, so "1" would otherwise throw.
                    string intValue = value as string;
                    if (intValue == "0")
                    {
                        return false;
                    }

                    if (intValue == "1")
                    {
                        return true;
                    }
                }

                // Handle Primitives
                if (type.IsPrimitive)
                {
                    // Covers int, double, bool and the other primitives, reading text with the
                    // current culture. Decimal is not primitive and is handled by its own branch
                    // below.
                    return Convert.ChangeType(value, type);
                }
                else if (type == typeof(DateTime))
                {
                    // Text is read in pt-BR day-first order whatever the machine culture is.
                    return DateTime.Parse(Convert.ToString(value), new CultureInfo("pt-BR"));
                }
                else if (type == typeof(decimal))
                {
                    // pt-BR uses a comma for decimals and a dot for thousands, so "1.234,56"
                    // parses to 1234.56.
                    return Decimal.Parse(Convert.ToString(value), new CultureInfo("pt-BR"));
                }
                else if (type == typeof(string))
                {
                    return Convert.ChangeType(value, type);
                }
                // Handle all else
                else
                {
                    // Reached for any other target, such as Guid or a class, when the value is not
                    // already an instance of it.
                    throw new Exception("Cannot convert '" + value?.ToString() + "' to " + type);
                }
            }
        }

        public static void ConvertType(Type type, params object[] values)
        {
            try
            {
                for (int i = 0; i < values.Length; i++)
                {
                    var value = values[i];
                    // Each element is overwritten, so callers read the converted values from the
                    // same array they passed.
                    values[i] = ConvertType(value, type);
                }
            }
            catch
            {
                // A failure in any element replaces the original exception with this one message
                // and keeps no inner exception.
                throw new Exception("Erro ao tratar conversão de filtro.");
            }
        }

        /// <summary>
        /// Follows the same chain as ConvertType with three differences: empty input for DateTime
        /// gives null instead of DateTime.MinValue, there is no "0"/"1" Boolean shortcut, and a
        /// string target with a non-string value throws.
        /// </summary>
        public static object ConvertTypeFilter(object value, Type type)
        {
            if ((value == null || (value.GetType() == typeof(string) && Convert.ToString(value) == string.Empty)) && type.IsValueType)
            {
                if (type == typeof(DateTime))
                {
                    return null;
                }
                else
                {
                    return Activator.CreateInstance(type);
                }
            }
            else if (value == null)
                return null;
            else if (type.IsInstanceOfType(value))
                return value;
            else
            {
                // Handle nullable
                if (IsNullableOfT(type))
                    type = Nullable.GetUnderlyingType(type);

                // Handle Enum
                if (type.IsEnum)
                {
                    try
                    {
                        return System.Enum.ToObject(type, Convert.ToInt32(value));
                    }
                    catch
                    {
                        return System.Enum.Parse(type, Convert.ToString(value));
                    }
                }

                // Handle Primitives
                if (type.IsPrimitive)
                {
                    return Convert.ChangeType(value, type);
                }
                else if (type == typeof(DateTime))
                {
                    return DateTime.Parse(Convert.ToString(value), new CultureInfo("pt-BR"));
                }
                else if (type == typeof(decimal))
                {
                    return Decimal.Parse(Convert.ToString(value), new CultureInfo("pt-BR"));
                }
                else
                    throw new Exception("Cannot convert '" + value.ToString() + "' to " + type.ToString());
            }
        }

        public static void ConvertTypeFilter(Type type, params object[] values)
        {
            try
            {
                for (int i = 0; i < values.Length; i++)
                {
                    var value = values[i];
                    // Converts in place like the ConvertType overload, but applies the filter
                    // rules.
                    values[i] = ConvertTypeFilter(value, type);
                }
            }
            catch
            {
                throw new Exception("Erro ao tratar conversão de filtro.");
            }
        }
        #endregion
    }
}
