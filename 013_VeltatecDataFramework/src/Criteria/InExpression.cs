/*
 * Builds a SQL IN predicate that tests one column against a fixed list of values, and rewrites its
 * table alias before the SQL is rendered. The constructor keeps its own copy of the values.
 * ToSqlString renders the column, which is wrapped in a date cast when the first value is a
 * DateTime, then the IN operator and the formatted values in parentheses. An empty list falls back
 * to EmptyExpression. Alias resolution tries the access-path key first and the table name second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
    public class InExpression : AbstractExpression
    {
        private readonly object[] values;

        /// <summary>
        /// Built from Alias alone; PropertyName and the values play no part in this text.
        /// </summary>
        protected string EmptyExpression
        {
            get { return Alias + CriteriaOperation.NOT_IN.Description() + "(" + Alias + ")"; }
        }

        public InExpression(string alias, string propertyName, object[] values)
        {
            Alias = alias;
            PropertyName = propertyName;
            // ToArray copies the caller's array, so later edits to that array do not change the
            // rendered list.
            this.values = values.ToArray();
        }

        public override string ToSqlString()
        {
            if (values.Length == 0)
            {
                return EmptyExpression;
            }

            var sb = new StringBuilder();
            // Only the first element decides whether the date cast is used; the other elements are
            // not checked.
            if (values[0] is DateTime)
            {
                // With an empty alias the cast gets just the quoted column; otherwise it gets
                // alias, separator and quoted column.
                var columnNameQuoted = string.IsNullOrEmpty(Alias) ? EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName) : Alias + EntityManager.Configuration.Dialect.TableAliasSeparator + EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName);
                sb.Append(Dialect.Dialect.Universal.CastFieldDateFunction(columnNameQuoted));
            }
            else
            {
                if (!string.IsNullOrEmpty(Alias))
                {
                    sb.Append(Alias + EntityManager.Configuration.Dialect.TableAliasSeparator);
                }
                sb.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName));
            }
            sb.Append(CriteriaOperation.IN.Description());
            sb.Append("(");
            // The first value has no leading separator, so the loop adds ", " before each later
            // value; three values render as "(v1, v2, v3)".
            sb.Append(DbTypeUtils.GetFormattedValue(values[0], CriteriaOperation.IN.Description(), false));
            for (var i = 1; i < values.Length; i++)
            {
                sb.Append(", ");
                sb.Append(DbTypeUtils.GetFormattedValue(values[i], CriteriaOperation.IN.Description(), false));
            }
            sb.Append(")");

            return sb.ToString();
        }

        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                // If the alias is not an access-path key, it is looked up as a table name; if that
                // lookup also fails, the exception propagates.
                try
                {
                    Alias = fromDictionary.AccessPathKeyToAlias[Alias];
                }
                catch
                {
                    Alias = fromDictionary.TableNameToAlias[Alias];
                }
            }
        }

        /// <summary>
        /// Only a non-empty alias is replaced; an unaliased column stays unaliased.
        /// </summary>
        public override void ResolveCriteriaAliases(string tableName)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                Alias = tableName;
            }
        }

        public override void GetAccessPathAliases(HashSet<string> hashSet)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                hashSet.Add(Alias);
            }
        }
    }
}
