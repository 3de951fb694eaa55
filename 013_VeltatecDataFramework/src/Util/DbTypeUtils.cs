/*
 * Maps CLR types to ADO.NET DbType values and renders values as SQL text for the configured
 * universal dialect. ReturnDbType picks a parameter type. GetSqlStringValue and the key-default
 * helpers choose a SqlUtils formatter from the value's runtime TypeCode, while GetFormattedValue
 * chooses it from a declared type and the comparison operator. Each method treats null
 * differently: the dialect's null literal, an empty string, or a pass-through. IsEntityClass tests
 * for the IManagedEntity interface.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Veltatec.Data.Framework.Util
{
    /// <summary>
    /// Arquivo da classe DbTypeUtils.
    /// </summary>
    public static class DbTypeUtils
    {
        #region Return DbType
        /// <summary>
        /// Função para retorno do enum DbType a partir de um Type
        /// </summary>
        /// <param name="columnType">Tipo para retorno do DbType</param>
        /// <returns>Enum DbType</returns>
        public static DbType ReturnDbType(Type columnType)
        {
            if (columnType == null)
            {
                throw new ArgumentNullException("columnType");
            }

            // Unwraps Nullable, so int? maps the same as int.
            columnType = Nullable.GetUnderlyingType(columnType) ?? columnType;

            if (columnType == typeof(TimeSpan))
            {
                // TimeSpan reports TypeCode Object, so it is caught before the switch and sent as
                // text.
                return DbType.String;
            }

            // Byte arrays also report TypeCode Object and need this explicit check to map to
            // Binary.
            if (columnType == typeof(Byte[]))
            {
                return DbType.Binary;
            }

            // Enums report their underlying type's code, so an int-backed enum maps to Int32.
            switch (Type.GetTypeCode(columnType))
            {
                case TypeCode.Decimal:
                    return DbType.Decimal;
                case TypeCode.Single:
                    return DbType.Single;
                case TypeCode.Double:
                    // Double maps to DbType.Decimal, not DbType.Double.
                    return DbType.Decimal;
                case TypeCode.SByte:
                    return DbType.SByte;
                case TypeCode.Int16:
                    return DbType.Int16;
                case TypeCode.Int32:
                    return DbType.Int32;
                case TypeCode.Int64:
                    return DbType.Int64;
                case TypeCode.Byte:
                    return DbType.Byte;
                case TypeCode.UInt16:
                    return DbType.UInt16;
                case TypeCode.UInt32:
                    return DbType.UInt32;
                case TypeCode.UInt64:
                    return DbType.UInt64;
                case TypeCode.String:
                    return DbType.String;
                case TypeCode.Boolean:
                    return DbType.Boolean;
                case TypeCode.DateTime:
                    return DbType.DateTime;
                case TypeCode.DBNull:
                    return DbType.String; 
                default:
                    // Char, Guid and any type not listed above map to Object.
                    return DbType.Object;
            }
        }
        #endregion

        #region Return Type
        /// <summary>
        /// Função para retorno do TypeCode equivalente a partir de um TypeCode
        /// </summary>
        /// <param name="typeCode">TypeCode de origem</param>
        /// <returns>Enum TypeCode</returns>
        public static TypeCode ReturnType(TypeCode typeCode)
        {
            // Only Decimal changes, to Double; every other code is returned unchanged.
            return typeCode switch
            {
                TypeCode.Decimal => TypeCode.Double,
                _ => typeCode,
            };
        }
        #endregion

        #region GetSqlStringValue, GetStringValueDefaultValueForKey e um DoubleQuoteValue for string
        public static object GetSqlStringValue(object value, object defaultValue = null, DbType dbType = DbType.Object)
        {
            // The default applies only when value is null. DBNull is kept and is then rendered as
            // the null literal.
            value = value ?? defaultValue;
            object returnValue;
            if (value == null || value == DBNull.Value)
            {
                returnValue = ConfigurationEnvironment.UniversalDialect.GetNullValue;
            }
            else if (value is TimeSpan)
            {
                // Checked before the switch because TimeSpan reports TypeCode Object and would
                // otherwise be passed through unformatted.
                returnValue = SqlUtils.SqlTime(value, ConfigurationEnvironment.UniversalDialect.GetTimeFormat);
            }
            else
            {
                TypeCode typeCode = Type.GetTypeCode(value.GetType());

                switch (typeCode)
                {
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        returnValue = SqlUtils.SqlNumber(value);
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        returnValue = SqlUtils.SqlNumber(value);
                        break;
                    case TypeCode.String:
                        returnValue = SqlUtils.SqlString(value);
                        break;
                    case TypeCode.DateTime:
                        // Only an explicit DbType.DateTime uses the date-and-time format. The
                        // default DbType.Object, and every other value, uses the date-only format.
                        if (dbType.Equals(DbType.DateTime))
                            returnValue = SqlUtils.SqlDateTime(value, ConfigurationEnvironment.UniversalDialect.GetDateTimeFormat);
                        else
                            returnValue = SqlUtils.SqlDateTime(value, ConfigurationEnvironment.UniversalDialect.GetDateFormat);
                        break;
                    case TypeCode.Boolean:
                        returnValue = SqlUtils.SqlBoolean(value);
                        break;
                    case TypeCode.Object:
                        // Object-coded values such as Guid or byte[] are returned unformatted.
                        returnValue = value;
                        break;
                    default:
                        // SByte, Byte and Char reach this case because they are not listed.
                        throw ExceptionHelper.ThrowException("Type not supported.");
                }
            }
            return returnValue;
        }

        public static string GetSqlStringDefaultValueForKey(object value, bool isLiteral, object defaultValue = null, DbType dbType = DbType.Object)
        {
            var returnValue = FormatSqlStringDefaultValueForKey(value, isLiteral, defaultValue, dbType);
            // Non-literal keys have the formatted text wrapped by DoubleQuoteValue; literal keys
            // get it unchanged.
            if (!isLiteral)
            {
                return SqlUtils.DoubleQuoteValue(returnValue);
            }
            else
            {
                return returnValue;
            }
        }

        private static string FormatSqlStringDefaultValueForKey(object value, bool isLiteral, object defaultValue = null, DbType dbType = DbType.Object)
        {
            value = value ?? defaultValue;
            string returnValue;
            if (value == null || value == DBNull.Value)
            {
                // Unlike GetSqlStringValue, null or DBNull gives an empty string here, not the
                // dialect's null literal.
                returnValue = "";
            }
            else if (value is TimeSpan)
            {
                returnValue = SqlUtils.SqlTime(value, ConfigurationEnvironment.UniversalDialect.GetTimeFormat);
            }
            else
            {
                TypeCode typeCode = Type.GetTypeCode(value.GetType());

                switch (typeCode)
                {
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        returnValue = SqlUtils.SqlNumber(value);
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        returnValue = SqlUtils.SqlNumber(value);
                        break;
                    case TypeCode.String:
                        if (isLiteral)
                        {
                            // Literal keys take the string without SQL quoting.
                            returnValue = SqlUtils.SqlStringUnquoted(value);
                        }
                        else
                        {
                            returnValue = SqlUtils.SqlString(value);
                        }
                        break;
                    case TypeCode.DateTime:
                        if (dbType.Equals(DbType.DateTime))
                        {
                            returnValue = SqlUtils.SqlDateTime(value, ConfigurationEnvironment.UniversalDialect.GetDateTimeFormat);
                        }
                        else
                            returnValue = SqlUtils.SqlDateTime(value, ConfigurationEnvironment.UniversalDialect.GetDateFormat);
                        break;
                    case TypeCode.Boolean:
                        returnValue = SqlUtils.SqlBoolean(value);
                        break;
                    default:
                        // There is no Object case here, so Guid, byte[] and other Object-coded
                        // values throw, as do Byte, SByte and Char.
                        throw ExceptionHelper.ThrowException("Type not supported.");
                }
            }
            return returnValue;
        }
        #endregion

        #region GetStringValue
        public static string GetStringValue(object value, string format = null)
        {
            if (value == null)
                return "";

            if (value.GetType().IsEnum)
            {
                // Enums render as their numeric value, so a member with value 2 gives "2".
                return Convert.ToString(Convert.ToInt32(value));
            }

            TypeCode typeCode = Type.GetTypeCode(value.GetType());

            switch (typeCode)
            {
                case TypeCode.Single:
                case TypeCode.Double:
                    double number = Convert.ToDouble(value);
                    // Defaults to two decimals, so 3.14159 gives "3.14", using the current
                    // culture's decimal separator.
                    return number.ToString(format ?? "0.00");
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return Convert.ToString(value);
                case TypeCode.String:
                    return Convert.ToString(value);
                case TypeCode.DateTime:
                    DateTime date = (DateTime)value;
                    // Defaults to day/month/year, with '/' replaced by the current culture's date
                    // separator.
                    return date.ToString(format ?? "dd/MM/yyyy");
                case TypeCode.Boolean:
                    return Convert.ToString(value);
                default:
                    // Decimal, Char and other types fall back to Convert.ToString.
                    return Convert.ToString(value);
            }
        }
        #endregion        

        #region Conversões genéricas de apoio ao SQL
        /// <summary>
        /// The declared type, not the value's, chooses the formatting. Strings of the form "@name"
        /// (letters, digits or underscores) are treated as parameter names and passed through unquoted.
        /// </summary>
        public static object GetFormattedValue(Type type, object value, string op, bool isCompareDateTime = false)
        {
            object returnValue;
            // The parameter-name check runs before any type rule, so "@p1" stays unquoted even for
            // a string column.
            if (value == null)
                returnValue = ConfigurationEnvironment.UniversalDialect.GetNullValue;
            else if (value is string && IsParameterName((string)value))
            {
                returnValue = value;
            }
            else if (type.IsEnum)
            {
                // Enum types emit their integer value.
                returnValue = Convert.ToInt32(value);
            }
            else
            {
                // A Nullable declared type reports TypeCode Object and falls to the pass-through
                // case. Formatting therefore applies only when the underlying type is passed.
                TypeCode typeCode = Type.GetTypeCode(type);

                switch (typeCode)
                {
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        returnValue = SqlUtils.SqlNumber(value);
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        // Integers are returned as the value itself, not formatted through
                        // SqlNumber.
                        returnValue = value;
                        break;
                    case TypeCode.String:
                        returnValue = SqlUtils.SqlString(value);
                        break;
                    case TypeCode.DateTime:
                        if (isCompareDateTime)
                        {
                            // isCompareDateTime overrides the operator and always selects the full
                            // date-time form.
                            returnValue = SqlUtils.SqlDateTimeFull(value, null);
                        }
                        else
                        {
                            // The operator text is compared with the descriptions of
                            // CriteriaOperation members. GREATER_EQUAL picks the min-hour helper,
                            // LESS_EQUAL the max-hour helper, and any other operator the plain
                            // one.
                            if (op == EnumUtils.Description(Enum.CriteriaOperation.GREATER_EQUAL))
                            {
                                returnValue = SqlUtils.SqlDateTimeMinHour(value, null);
                            }
                            else if (op == EnumUtils.Description(Enum.CriteriaOperation.LESS_EQUAL))
                            {
                                returnValue = SqlUtils.SqlDateTimeMaxHour(value, null);
                            }
                            else
                            {
                                returnValue = SqlUtils.SqlDateTime(value, null);
                            }
                        }
                        break;
                    case TypeCode.Boolean:
                        returnValue = SqlUtils.SqlBoolean(value);
                        break;
                    case TypeCode.Object:
                        returnValue = value;
                        break;
                    default:
                        throw ExceptionHelper.ThrowException("Type not supported.");
                }
            }
            return returnValue;
        }

        private static bool IsParameterName(string text)
        {
            // True for "@id" or "@p_1"; false for "@" alone, "@a b" or "id".
            return text.Length > 1 && text[0] == '@' && text.Skip(1).All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        public static object GetFormattedValue(object value, string op, bool isCompareDateTime = false)
        {
            // value must be non-null, because GetType is called before the other overload's null
            // check, so null throws NullReferenceException. The type comes from the runtime value
            // via TypeUtils.GetPureType.
            return GetFormattedValue(TypeUtils.GetPureType(value.GetType()), value, op, isCompareDateTime);
        }
        #endregion

        public static bool IsEntityClass(this Type type)
        {
            // GetInterfaces includes interfaces inherited from base classes. The second test also
            // accepts the interface type itself.
            return type.GetInterfaces().Any(item => item == typeof(IManagedEntity)) || type == typeof(IManagedEntity);
        }

        public static bool IsEntityClass(PropertyInfo obj)
        {
            // Tests the property's declared type, not the value it holds.
            return IsEntityClass(obj.PropertyType);
        }
    }
}
