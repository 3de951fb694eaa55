/*
 * Turns values into SQL literal text: quoted strings, culture-fixed numbers, formatted dates and
 * times, and 1/0 booleans, plus a null test that covers DBNull and SQL types. String values take
 * one of two paths, doubling single quotes or filtering to an allowed character set, and the
 * overload decides which.
 */
using System;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;

namespace Veltatec.Data.Framework.Util
{
    public static class SqlUtils
    {
        /// <summary>
        /// Single punctuation characters that OnlyValidChars accepts; the single quote is not among
        /// them.
        /// </summary>
        public const string VALID_CHARS = @"^[\/\-""()%$*&!?;~^{}=|@:.,+<>#]+$";
        public const string SQL_DATE_FORMAT = "yyyy-MM-dd";
        public const string SQL_HOUR_FORMAT = "HH:mm:ss";
        public const string SQL_DATE_TIME_FORMAT = SQL_DATE_FORMAT + " " + SQL_HOUR_FORMAT;

        static string QuotedStr(string value)
        {
            return "'" + value + "'";
        }

        /// <summary>
        /// Tests each character on its own and keeps it only if it is an ASCII letter, digit,
        /// whitespace or underscore, listed punctuation, or one of the listed accented letters.
        /// Everything else, including single quotes, is dropped, so O'Neil becomes ONeil.
        /// </summary>
        public static string OnlyValidChars(this string value)
        {
            string newValue = "";

            for (int i = 0; i < value.Length; i++)
            {
                string currentChar = Convert.ToString(value[i]);

                if (Regex.IsMatch(Convert.ToString(currentChar), "^[A-Za-z0-9\\s_]+$") ||
                    Regex.IsMatch(currentChar, VALID_CHARS) ||
                    Regex.IsMatch(currentChar, "^[áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ]+$"))
                {
                    newValue += Convert.ToString(currentChar);
                }
            }

            return newValue;
        }

        /// <summary>
        /// Chosen when the argument's static type is string: quotes are doubled rather than
        /// removed, so O'Neil becomes 'O''Neil'. A null value yields two quote marks with nothing
        /// between them.
        /// </summary>
        public static string SqlString(string valueString)
        {
            //To avoid conflict with OnlyValidChars...
            return QuotedStr(valueString == null ? valueString : DoubleQuoteValue(valueString));
        }

        public static string DoubleQuoteValue(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Chosen for arguments typed as object, even when they hold a string; the text is
        /// filtered, not escaped.
        /// </summary>
        public static string SqlString(object valueString)
        {
            return QuotedStr(Convert.ToString(valueString).OnlyValidChars());
        }

        public static string SqlStringUnquoted(object valueString)
        {
            return Convert.ToString(valueString).OnlyValidChars();
        }

        public static string SqlNumber(object valueString)
        {
            // Enums are written as their integer value, not their name.
            if (valueString is System.Enum)
            {
                return Convert.ToString((int)valueString, CultureUtils.EN_US);
            }
            return Convert.ToString(valueString, CultureUtils.EN_US);
        }

        public static string SqlDateTime(object value, string format = null)
        {
            // Convert.ToDateTime maps null to DateTime.MinValue, which, like an explicit MinValue,
            // is raised to the smallest value SqlDateTime accepts.
            DateTime date = Convert.ToDateTime(value);
            if (date == DateTime.MinValue)
            {
                date = (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue;
            }
            return QuotedStr(date.ToString(format ?? SQL_DATE_FORMAT));
        }
        public static string SqlDateTimeFull(object value, string format = null)
        {
            DateTime date = Convert.ToDateTime(value);
            if (date == DateTime.MinValue)
            {
                date = (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue;
            }
            return QuotedStr(date.ToString(format ?? SQL_DATE_TIME_FORMAT));
        }

        public static string SqlDateTimeMinHour(object value, string format = null)
        {
            DateTime date = Convert.ToDateTime(value);
            if (date == DateTime.MinValue)
            {
                date = (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue;
            }

            // Keeps only the date part so the literal marks the start of that day;
            // SqlDateTimeMaxHour uses 23:59:59 for its end.
            date = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            return QuotedStr(date.ToString(format ?? SQL_DATE_TIME_FORMAT));
        }

        public static string SqlDateTimeMaxHour(object value, string format = null)
        {
            DateTime date = Convert.ToDateTime(value);
            if (date == DateTime.MinValue)
            {
                date = (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue;
            }

            date = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
            return QuotedStr(date.ToString(format ?? SQL_DATE_TIME_FORMAT));
        }

        public static string SqlTime(object value, string format = null)
        {
            // The colons are escaped so the custom format treats them as literals.
            return QuotedStr(DoubleQuoteValue(string.Format("{0:hh\\:mm\\:ss}", value)));
        }

        public static string SqlBoolean(object value)
        {
            return Convert.ToBoolean(value) ? "1" : "0";
        }

        public static bool IsNull(object value)
        {
            if (value == null || DBNull.Value == value)
            {
                return true;
            }

            // Covers System.Data.SqlTypes values such as SqlInt32.Null, which are not null
            // references.
            var retorno = value as INullable;
            if (retorno != null)
            {
                return retorno.IsNull;
            }
            return false;
        }
    }
}
