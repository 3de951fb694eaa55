/*
 * Base for comparisons between a left aliased property and either a second aliased property or a
 * literal Value; subclasses supply only the operator text. Setting LeftType or RightType also
 * caches the table name read from that type's table attribute. ToSqlString has two modes: when
 * PrintTableNameAsAlias is set it prefixes with those cached table names, and otherwise with the
 * aliases. The default alias resolution works on the inherited Alias, not on lhsAlias or rhsAlias,
 * which the Ge and Gt variants resolve themselves.
 */
using System;
using System.Text;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using System.Collections.Generic;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.Framework.Criteria
{
    public abstract class PropertyExpression : AbstractExpression
    {
        /// <summary>
        /// Property names are fixed at construction; the aliases stay writable so that subclasses
        /// can replace them during resolution.
        /// </summary>
        protected readonly string _lhsPropertyName;
        protected readonly string _rhsPropertyName;
        protected string lhsAlias;
        protected string rhsAlias;
        protected string leftTableName;
        protected string rightTableName;
        protected Type leftType;
        protected Type rightType;

        protected abstract string Op { get; }

        public Type LeftType
        {
            get
            {
                return leftType;
            }
            set
            {
                leftType = value;
                // The cached name is refreshed only through this setter; assigning leftType
                // directly leaves leftTableName unchanged.
                leftTableName = leftType.GetTableAttribute().Name;
            }
        }

        public Type RightType
        {
            get
            {
                return rightType;
            }
            set
            {
                rightType = value;
                rightTableName = rightType.GetTableAttribute().Name;
            }
        }

        /// <summary>
        /// Two-property form: Value stays null, so ToSqlString renders the right property instead
        /// of a literal.
        /// </summary>
        public PropertyExpression(string lhsAlias, string lhsPropertyName, string rhsAlias, string rhsPropertyName)
        {
            this.lhsAlias = lhsAlias;
            this._lhsPropertyName = lhsPropertyName;
            this.rhsAlias = rhsAlias;
            this._rhsPropertyName = rhsPropertyName;
        }

        /// <summary>
        /// Literal form: rhsAlias and _rhsPropertyName stay null and the right side comes from
        /// Value.
        /// </summary>
        public PropertyExpression(string lhsAlias, string lhsPropertyName, object value)
        {
            this.lhsAlias = lhsAlias;
            this._lhsPropertyName = lhsPropertyName;
            this.Value = value;
        }

        public override string ToSqlString()
        {
            var sb = new StringBuilder();
            if (PrintTableNameAsAlias)
            {
                // The left side uses the cached table name only when leftType is set, and falls
                // back to lhsAlias otherwise.
                sb.Append((leftType != null ? leftTableName : lhsAlias) + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator + _lhsPropertyName);
                sb.Append(Op);
                if (Value == null)
                {
                    // No alias fallback on this side: rightTableName comes only from the RightType
                    // setter.
                    sb.Append(rightTableName + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator + _rhsPropertyName);
                }
                else
                {
                    // The literal is formatted by DbTypeUtils, with IsCompareDateTime telling it
                    // whether to format for a date comparison.
                    sb.Append(DbTypeUtils.GetFormattedValue(Value, op, IsCompareDateTime));
                }
            }
            else
            {
                // The separator comes from the universal dialect in both modes;
                // GePropertyExpression and GtPropertyExpression replace this method and use the
                // configured dialect.
                sb.Append(lhsAlias + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator + _lhsPropertyName);
                sb.Append(Op);
                if (Value == null)
                {
                    sb.Append(rhsAlias + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator + _rhsPropertyName);
                }
                else
                {
                    sb.Append(DbTypeUtils.GetFormattedValue(Value, op, IsCompareDateTime));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the types afresh instead of the cached names; a shared table is stored once,
        /// because tableHash is a set.
        /// </summary>
        public override void GetTableNames(HashSet<string> tableHash)
        {
            if (LeftType != null)
            {
                tableHash.Add(LeftType.GetTableAttribute().Name);
            }
            if (RightType != null)
            {
                tableHash.Add(RightType.GetTableAttribute().Name);
            }
        }

        /// <summary>
        /// Neither constructor sets Alias, so for subclasses that keep this method lhsAlias and
        /// rhsAlias are passed through to the SQL unchanged.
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

        public override void ResolveCriteriaAliases(string tableName)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                Alias = tableName;
            }
        }

        /// <summary>
        /// Adds only the inherited Alias; lhsAlias and rhsAlias are not collected.
        /// </summary>
        public override void GetAccessPathAliases(HashSet<string> hashSet)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                hashSet.Add(Alias);
            }
        }
    }
}
