/*
 * Renders one SQL condition that compares a column with a value using an operator string.
 * ToSqlString quotes the column through the configured dialect and qualifies it with Alias when
 * one is set. It then appends the operator and the value formatted by DbTypeUtils. The
 * ResolveCriteriaAliases overloads rewrite Alias into a real table alias or table name. Alias is
 * emitted verbatim, so it must be resolved before rendering. GetAccessPathAliases gathers the
 * aliases that need such resolving.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    public class SimpleExpression : AbstractExpression
    {
        #region Constructors

        public SimpleExpression() { }

        /// <summary>
        /// Alias is left unassigned here, so the column renders unqualified when Alias is empty.
        /// </summary>
        public SimpleExpression(string propertyName, object value, string op)
        {
            PropertyName = propertyName;
            Value = value;
            this.op = op;
        }

        public SimpleExpression(string alias, string propertyName, object value, string op)
        {
            Alias = alias;
            PropertyName = propertyName;
            Value = value;
            this.op = op;
        }

        #endregion Constructors

        #region Methods

        public override string ToSqlString()
        {
            StringBuilder sb = new StringBuilder();

            // For equality against a DateTime, the qualified column is wrapped in the Universal
            // dialect's date-cast function.
            if (Value is DateTime && op == CriteriaOperation.EQUAL.Description())
            {
                String field = null;
                if (string.IsNullOrEmpty(Alias))
                    field = EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName);
                else
                    field = Alias + EntityManager.Configuration.Dialect.TableAliasSeparator + EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName);

                sb.Append(Dialect.Dialect.Universal.CastFieldDateFunction(field));
            }
            else
            {
                if (!string.IsNullOrEmpty(Alias))
                    sb.Append(Alias + EntityManager.Configuration.Dialect.TableAliasSeparator);
                
                sb.Append(EntityManager.Configuration.Dialect.GetColumnQuoted(PropertyName));
            }

            // A null Value replaces whatever op was given with the IS_NULL text, so Gt(alias,
            // prop, null) also renders as a null test.
            if (Value == null)
                sb.Append(CriteriaOperation.IS_NULL.Description());
            else
            {
                sb.Append(op);
                sb.Append(DbTypeUtils.GetFormattedValue(Value, op, IsCompareDateTime));
            }

            return sb.ToString();
        }

        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            if (!string.IsNullOrEmpty(Alias))
            {
                try
                {
                    // The access-path key map is tried first, and any exception falls back to the
                    // table-name map. If both miss, the second lookup's exception propagates.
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
            if (!string.IsNullOrEmpty(Alias))
            {
                // Only a non-empty alias is replaced, so an unqualified column stays unqualified.
                Alias = tableName;
            }
        }

        public override void GetAccessPathAliases(HashSet<string> hashSet)
        {
            if (!String.IsNullOrEmpty(Alias))
            {
                // Empty aliases are skipped, and the set collapses duplicates.
                hashSet.Add(Alias);
            }
        }

        #endregion Methods
    }
}
