/*
 * A binary node that joins two sub-expressions with an operator supplied by a subclass. It renders
 * as "(left op right)", so nested nodes keep their grouping without relying on SQL precedence.
 * Every traversal, including alias resolution, table-name collection, setting the entity manager
 * and print settings, is forwarded to both children. Left and Right must be non-null for any
 * member to work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.Framework.Criteria
{
    [Serializable]
    [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
    public abstract class LogicalExpression : AbstractExpression
    {
        public AbstractExpression Left { get; set; }
        public AbstractExpression Right { get; set; }

        /// <summary>
        /// Reading uses only Left's table name, while writing pushes the value to both children.
        /// </summary>
        public override string TableName
        {
            get { return Left.TableName; }
            set
            {
                Left.TableName = value;
                Right.TableName = value;
            }
        }

        protected abstract string Op { get; }

        protected LogicalExpression(AbstractExpression left, AbstractExpression right)
        {
            Left = left;
            Right = right;
        }

        public override string ToSqlString()
        {
            var sb = new StringBuilder();
            // Both children are rendered before any text is appended; with an OR operator the
            // result is "(leftSql" + operator text + "rightSql)".
            var leftXml = Left.ToSqlString();
            var rightXml = Right.ToSqlString();
            sb.Append("(");
            sb.Append(leftXml);
            sb.Append(Op);
            sb.Append(rightXml);
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Each child receives this node's EntityManager before it resolves, because children
        /// render and resolve through their own EntityManager.
        /// </summary>
        public override void ResolveCriteriaAliases(FromDictionary fromDictionary)
        {
            Left.EntityManager = EntityManager;
            Left.ResolveCriteriaAliases(fromDictionary);
            Right.EntityManager = EntityManager;
            Right.ResolveCriteriaAliases(fromDictionary);
        }

        public override void ResolveCriteriaAliases(string tableName)
        {
            Left.EntityManager = EntityManager;
            Left.ResolveCriteriaAliases(tableName);
            Right.EntityManager = EntityManager;
            Right.ResolveCriteriaAliases(tableName);
        }

        public override void GetTableNames(HashSet<string> tableHash)
        {
            Left.GetTableNames(tableHash);
            Right.GetTableNames(tableHash);
        }

        /// <summary>
        /// Recurses, so a call on the root sets the manager on every node of the tree.
        /// </summary>
        public override void SetEntityManager(IEntityManager em)
        {
            EntityManager = em;
            Left.SetEntityManager(em);
            Right.SetEntityManager(em);
        }

        /// <summary>
        /// This node prints nothing of its own, so the setting only matters to the leaves.
        /// </summary>
        public override void SetPrintTableName(bool value, string tableName)
        {
            Left.SetPrintTableName(value, tableName);
            Right.SetPrintTableName(value, tableName);
        }

        /// <summary>
        /// This node's own alias and the aliases of both children are collected.
        /// </summary>
        public override void GetAccessPathAliases(HashSet<string> hashSet)
        {
            if (string.IsNullOrEmpty(Alias) == false)
            {
                hashSet.Add(Alias);
            }
            Left.GetAccessPathAliases(hashSet);
            Right.GetAccessPathAliases(hashSet);
        }
    }
}
