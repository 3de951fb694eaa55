/*
 * Builds a SQL LIKE condition for one column. The constructors only store the value, the match
 * mode and the escape character. All the work is done in ToSqlString, which quotes the column
 * through the configured dialect, shapes the pattern and appends the escape clause. EntityManager
 * must be set before rendering, because the dialect is read from its configuration.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// "column LIKE 'pattern'" where the pattern is the value shaped by the match mode; an escape
    /// character, when given, is written as an ESCAPE clause.
    /// </summary>
    [Serializable]
    public class LikeExpression : SimpleExpression
    {
        public MatchMode MatchMode { get; set; }

        public char? EscapeChar { get; set; }

        /// <summary>
        /// The shorter constructors default to MatchMode.Exact and to no escape character.
        /// </summary>
        public LikeExpression(string alias, string propertyName, string value)
            : this(alias, propertyName, value, MatchMode.Exact, null)
        {
        }

        public LikeExpression(string alias, string propertyName, string value, MatchMode matchMode)
            : this(alias, propertyName, value, matchMode, null)
        {
        }

        public LikeExpression(string alias, string propertyName, string value, char? escapeChar)
            : this(alias, propertyName, value, MatchMode.Exact, escapeChar)
        {
        }

        public LikeExpression(string alias, string propertyName, string value, MatchMode matchMode, char? escapeChar)
            : base(alias, propertyName, value, CriteriaOperation.LIKE.Description())
        {
            MatchMode = matchMode;
            EscapeChar = escapeChar;
        }

        public override string ToSqlString()
        {
            var column = EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName);
            if (!string.IsNullOrEmpty(Alias))
            {
                // With alias "t", the column becomes "t", then the dialect's separator, then the
                // quoted name.
                column = Alias + EntityManager.Configuration.Dialect.TableAliasSeparator + column;
            }

            // Percent signs are only added, never escaped, so any % or _ in the value still acts
            // as a wildcard unless the caller has already prefixed it with EscapeChar.
            var pattern = Convert.ToString(Value);
            // Exact, and any mode not listed here, leaves the pattern as given; for the value
            // "ab", Start gives "ab%", End gives "%ab" and Anywhere gives "%ab%".
            switch (MatchMode)
            {
                case MatchMode.Start:
                    pattern = pattern + "%";
                    break;
                case MatchMode.End:
                    pattern = "%" + pattern;
                    break;
                case MatchMode.Anywhere:
                    pattern = "%" + pattern + "%";
                    break;
            }

            var sql = column + op + DbTypeUtils.GetFormattedValue(pattern, op);
            if (EscapeChar.HasValue)
            {
                // The escape character is formatted by the same routine as the pattern.
                sql += " ESCAPE " + DbTypeUtils.GetFormattedValue(EscapeChar.Value.ToString(), op);
            }
            return sql;
        }
    }
}
