/*
 * Base of the criteria expression tree. Each node carries the entity property it tests, the value
 * to compare and alias data, and renders itself as SQL through ToSqlString, which ToString also
 * returns. Column references are the quoted property name prefixed by Alias, which yields
 * TypeAlias by default and TableName once SetPrintTableName has switched PrintTableNameAsAlias on.
 * Quoting and the alias separator come from ConfigurationEnvironment.UniversalDialect rather than
 * from the entity manager. The manager reference is not serialized, so a deserialized expression
 * holds none until SetEntityManager or a constructor assigns one.
 */
using System;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Base;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    public abstract class AbstractExpression
    {
        /// <summary>
        /// Quando serializa apenas deve manter o valor nulo.
        /// Isso é feito para que a serialização do objeto "Expression" não seja 
        /// um objeto gigante que traz consigo todo o EntityManager.
        /// Visão futura do ILazyLoader.
        /// </summary>
        [NonSerialized]
        public IEntityManager EntityManager;

        #region Abstract

        public abstract string ToSqlString();

        #endregion Abstract

        #region Properties

        /// <summary>
        /// Nome da Propriedade da Entidade.
        /// </summary>
        public virtual string PropertyName { get; set; }

        /// <summary>
        /// Valor da Propriedade que deve ser comparado.
        /// </summary>
        public virtual object Value { get; set; }

        public string op { get; set; }

        /// <summary>
        /// When true, Alias returns TableName instead of TypeAlias; SetPrintTableName turns it on.
        /// </summary>
        public virtual bool PrintTableNameAsAlias { get; set; }

        public bool IsCompareDateTime { get; set; }

        /// <summary>
        /// Alias da Entidade que representa o objeto.
        /// </summary>
        public virtual string TypeAlias { get; set; }

        public virtual string AccessPath { get; set; }

        public virtual string TableName { get; set; }

        /// <summary>
        /// The getter depends on the flag and the setter does not: with TypeAlias "c" and TableName
        /// "TbCliente", reading gives "c" until PrintTableNameAsAlias is true, then "TbCliente";
        /// assigning "x" writes TypeAlias, so with the flag on, reading still returns "TbCliente".
        /// </summary>
        public virtual string Alias
        {
            get
            {
                if (PrintTableNameAsAlias)
                {
                    return TableName;
                }

                return TypeAlias;
            }
            set
            {
                TypeAlias = value;
            }
        }

        #endregion Properties

        protected AbstractExpression()
        {
        }

        protected AbstractExpression(IEntityManager entityManager)
        {
            EntityManager = entityManager;
        }

        public abstract void ResolveCriteriaAliases(FromDictionary fromDictionary);
        public abstract void ResolveCriteriaAliases(string tableName);

        public override string ToString()
        {
            return ToSqlString();
        }

        public virtual string ToPropertyString()
        {
            var sb = new StringBuilder();

            // A null or empty Alias drops the prefix, leaving only the quoted column name.
            if (!string.IsNullOrEmpty(Alias)) sb.Append(Alias + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator);
            sb.Append(ConfigurationEnvironment.UniversalDialect.GetColumnQuoted(PropertyName));

            return sb.ToString();
        }

        public virtual string ToValueString()
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Alias)) sb.Append(Alias + ConfigurationEnvironment.UniversalDialect.TableAliasSeparator);
            sb.Append(ConfigurationEnvironment.UniversalDialect.GetColumnQuoted(PropertyName));

            return sb.ToString();
        }

        /// <summary>
        /// Obtém as tabelas.
        /// </summary>
        public virtual void GetTableNames(System.Collections.Generic.HashSet<string> tableHash)
        {
            // A missing TableName is resolved from TypeAlias through its table attribute and
            // stored on the expression, so later Alias and GetTableNames calls reuse it; with
            // neither set, nothing is added. The HashSet keeps one entry per table however many
            // expressions name it.
            if (TableName == null)
            {
                if (TypeAlias == null)
                {
                    return;
                }

                TableName = ManagedEntityUtils.GetTableAttribute(TypeAlias).Name;
            }

            tableHash.Add(TableName ?? TypeAlias);
        }

        public abstract void GetAccessPathAliases(System.Collections.Generic.HashSet<string> hashSet);

        public virtual void SetEntityManager(IEntityManager em)
        {
            EntityManager = em;
        }
        /// <summary>
        /// Afterwards Alias renders as tableName; PrintTableNameAsAlias ends up true on every call.
        /// </summary>
        public virtual void SetPrintTableName(bool value, string tableName)
        {
            TableName = tableName;
            PrintTableNameAsAlias = true;
        }
    }
}
