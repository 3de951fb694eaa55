using System;
using System.Data;
using System.Globalization;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A constant value. Each factory converts its argument to the type it names (enums and
    /// booleans become numbers); a null argument is the SQL NULL.
    /// </summary>
    public class DBConst : DBClause
    {
        object Value { get; set; }

        DbType Type { get; set; }

        /// <summary>
        /// Set for the date parts (Day, Month) that DateDiff and DateAdd take.
        /// </summary>
        internal string DatePart { get; private set; }

        static DBConst New(object value, DbType type, Func<object, object> convert)
        {
            return new DBConst { Value = value == null ? null : convert(value), Type = type };
        }

        public static DBConst Int32(object value)
        {
            return New(value, DbType.Int32, v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        }

        public static DBConst Double(object value)
        {
            return New(value, DbType.Double, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        }

        public static DBConst Decimal(object value)
        {
            return New(value, DbType.Decimal, v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
        }

        public static DBConst String(object value)
        {
            return New(value, DbType.String, v => Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        public static DBConst Boolean(object value)
        {
            return New(value, DbType.Boolean, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The date alone; any time of day is dropped.
        /// </summary>
        public static DBConst Date(object value)
        {
            return New(value, DbType.Date, v => Convert.ToDateTime(v, CultureInfo.InvariantCulture).Date);
        }

        public static DBConst DateTime(object value)
        {
            return New(value, DbType.DateTime, v => Convert.ToDateTime(v, CultureInfo.InvariantCulture));
        }

        public static DBConst Null()
        {
            return new DBConst { Type = DbType.Object };
        }

        /// <summary>
        /// A constant typed from its value: enums and numbers, booleans, dates and text.
        /// </summary>
        public static DBConst Const(object value)
        {
            if (value is System.Enum)
            {
                return Int32(value);
            }
            if (value is bool)
            {
                return Boolean(value);
            }
            if (value is System.DateTime)
            {
                return DateTime(value);
            }
            if (value is string)
            {
                return String(value);
            }
            return value == null ? Null() : Decimal(value);
        }

        public static DBConst Day()
        {
            return new DBConst { DatePart = "day" };
        }

        public static DBConst Month()
        {
            return new DBConst { DatePart = "month" };
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            if (DatePart != null)
            {
                builder.Append(DatePart);
                return;
            }
            builder.AppendValue(Value, Type);
        }
    }
}
