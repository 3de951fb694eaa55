/*
 * Renders an IS NULL test on one column, prefixed with the table alias and separator when an alias
 * is set. The single-argument constructor leaves Alias null, so the column is rendered without a
 * prefix. Before rendering, the alias can be rewritten from the FROM dictionary, where access-path
 * keys are tried before table names, or replaced by a given table name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
    public class NullExpression : AbstractExpression
    {
        public NullExpression(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// Chains to the property-only constructor, then adds the alias.
        /// </summary>
        public NullExpression(string alias, string propertyName)
            : this(propertyName)
        {
            Alias = alias;
        }

        public override string ToSqlString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Alias))
            {
                sb.Append(Alias + EntityManager.Configuration.Dialect.TableAliasSeparator);
            }
            sb.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName));
            sb.Append(CriteriaOperation.IS_NULL.Description());
            return sb.ToString();
        }

        /// <summary>
        /// A key found in neither dictionary raises the exception from the second lookup.
        /// </summary>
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

        /// <summary>
        /// An empty alias is left empty, so a column without a prefix keeps no prefix.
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
