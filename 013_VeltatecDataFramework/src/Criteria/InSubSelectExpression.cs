/*
 * Builds a SQL IN predicate whose list is a nested query, inlined in parentheses. The left side is
 * either an aliased column or a literal Value, chosen by whether Value is set. A null query
 * renders EmptyExpression instead. Table-name collection goes only to the subquery's criteria, and
 * SetEntityManager passes the manager down to the query and its criteria, so the nested SQL
 * renders with the same manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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
    public class InSubSelectExpression : AbstractExpression
    {
        private QueryCommand query;
        public QueryCommand Query
        {
            get { return query; }
            set { query = value; }
        }

        protected string EmptyExpression
        {
            get { return Alias + CriteriaOperation.NOT_IN.Description() + "(" + Alias + ")"; }
        }

        public InSubSelectExpression(string alias, string propertyName, QueryCommand query)
        {
            Alias = alias;
            PropertyName = propertyName;
            Query = query;
        }

        /// <summary>
        /// Literal form: Alias and PropertyName stay unset, and ToSqlString puts the formatted
        /// Value on the left of IN.
        /// </summary>
        public InSubSelectExpression(object value, QueryCommand query)
        {
            Value = value;
            this.query = query;
        }

        public override string ToSqlString()
        {
            if (query == null)
            {
                return EmptyExpression;
            }

            var sb = new StringBuilder();
            // A null Value selects the column form; any non-null Value, even when an alias is also
            // set, selects the literal form.
            if (Value == null)
            {
                if (!string.IsNullOrEmpty(Alias))
                {
                    sb.Append(Alias + EntityManager.Configuration.Dialect.TableAliasSeparator);
                }
                sb.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName));
            }
            else
            {
                // No operation text is passed to the formatter here, unlike InExpression, which
                // passes the IN text.
                sb.Append(DbTypeUtils.GetFormattedValue(Value, null, false));
            }
            sb.Append(CriteriaOperation.IN.Description());
            sb.Append("(");
            sb.Append(query.ToSqlString());
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Reads query without a null check, so query must be set before this is called.
        /// </summary>
        public override void GetTableNames(HashSet<string> tableHash)
        {
            query.Criteria.GetTableNames(tableHash);
        }

        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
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

        /// <summary>
        /// The base part is set first, then the query and its criteria, so every part of the nested
        /// query shares one manager.
        /// </summary>
        public override void SetEntityManager(IEntityManager em)
        {
            base.SetEntityManager(em);
            query.EntityManager = em;
            query.Criteria.SetEntityManager(em);
        }
    }
}
