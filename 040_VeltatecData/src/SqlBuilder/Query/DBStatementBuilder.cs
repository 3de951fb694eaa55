/*
 * Accumulates SQL text in one StringBuilder while query and clause objects call back into it, and
 * picks identifier quoting and literal formats from the database's IsMySql flag. In parameter mode
 * each non-null value becomes a numbered DbParameter, created by the database's provider factory
 * and collected in Parameters in the order the values were written. Depth is a counter that
 * DBQuery raises and lowers around each query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// Writes the SQL text of one statement for a database. Constant values go in as parameters
    /// when asked for, otherwise as literals in the form that database reads.
    /// </summary>
    internal class DBStatementBuilder
    {
        readonly StringBuilder sql = new StringBuilder();

        public DBStatementBuilder(DBDatabase database, bool useParameters)
        {
            Database = database;
            UseParameters = useParameters;
            Parameters = new List<DbParameter>();
        }

        public DBDatabase Database { get; private set; }

        public bool UseParameters { get; private set; }

        public List<DbParameter> Parameters { get; private set; }

        public bool IsMySql { get { return Database.IsMySql; } }

        /// <summary>
        /// How many queries enclose the clause being written.
        /// </summary>
        public int Depth { get; set; }

        public DBStatementBuilder Append(string text)
        {
            sql.Append(text);
            return this;
        }

        /// <summary>
        /// Quotes with backticks on MySQL and square brackets elsewhere, doubling the closing quote
        /// character inside the name: a]b becomes [a]]b].
        /// </summary>
        public DBStatementBuilder AppendIdentifier(string name)
        {
            return IsMySql ? Append("`" + name.Replace("`", "``") + "`") : Append("[" + name.Replace("]", "]]") + "]");
        }

        /// <summary>
        /// Writes the separator between clauses but never before the first; an empty sequence
        /// writes nothing.
        /// </summary>
        public DBStatementBuilder AppendList(IEnumerable<DBClause> clauses, string separator)
        {
            string current = "";
            foreach (DBClause clause in clauses)
            {
                Append(current);
                clause.BuildStatement(this);
                current = separator;
            }
            return this;
        }

        /// <summary>
        /// Always adds parentheses, whatever Depth is.
        /// </summary>
        public DBStatementBuilder AppendSubStatement(DBClause clause)
        {
            Append("(");
            clause.BuildStatement(this);
            return Append(")");
        }

        public void AppendValue(object value, DbType type)
        {
            // Null is written as the NULL keyword and never becomes a parameter, so it uses no
            // parameter number.
            if (value == null)
            {
                Append("NULL");
            }
            else if (UseParameters)
            {
                DbParameter parameter = Database.Factory.CreateParameter();
                // Names come from the current count, giving @p0, @p1 and so on in write order,
                // unique within one builder.
                parameter.ParameterName = "@p" + Parameters.Count;
                parameter.DbType = type;
                parameter.Value = value;
                Parameters.Add(parameter);
                Append(parameter.ParameterName);
            }
            else
            {
                Append(ToLiteral(value, type));
            }
        }

        string ToLiteral(object value, DbType type)
        {
            // The casts assume the value's runtime type matches type; a mismatch throws
            // InvalidCastException.
            switch (type)
            {
                case DbType.Boolean:
                    return (bool)value ? "1" : "0";
                case DbType.Date:
                    // MySQL gets dashed dates and other databases the undashed eight-digit form;
                    // InvariantCulture keeps the digits and separators independent of the current
                    // culture.
                    return "'" + ((DateTime)value).ToString(IsMySql ? "yyyy-MM-dd" : "yyyyMMdd", CultureInfo.InvariantCulture) + "'";
                case DbType.DateTime:
                    return "'" + ((DateTime)value).ToString(IsMySql ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
                case DbType.String:
                    string text = (string)value;
                    if (IsMySql)
                    {
                        // On MySQL backslashes are doubled as well; single quotes are doubled on
                        // every database, so it's becomes 'it''s'.
                        text = text.Replace("\\", "\\\\");
                    }
                    return "'" + text.Replace("'", "''") + "'";
                default:
                    // Other types use invariant formatting, so a decimal is written with a dot as
                    // its decimal point.
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns the SQL written so far; Parameters holds the matching values.
        /// </summary>
        public override string ToString()
        {
            return sql.ToString();
        }
    }
}
