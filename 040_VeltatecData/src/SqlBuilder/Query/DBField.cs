using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A column. From an expression such as () =&gt; item.Produto.Id the column is the mapped one of
    /// that path (here the item's foreign key to the product), and the table is the one named, or
    /// else the table of the entity the expression starts from.
    /// </summary>
    public class DBField : DBClause
    {
        internal string Table { get; private set; }

        internal string Name { get; private set; }

        internal bool Escape { get; private set; }

        public static DBField Field(Expression<Func<object>> expression, string table = null)
        {
            var path = new List<string>();
            Expression root = expression.GetMemberExpression();
            while (!(root is MemberExpression rootMember && rootMember.Member is FieldInfo))
            {
                var member = (MemberExpression)root;
                path.Insert(0, member.Member.Name);
                root = member.Expression;
            }
            var entity = (IManagedEntity)root.FindValue();

            return new DBField { Table = table ?? entity.TableAttribute.Name, Name = ColumnName(entity.GetType(), path), Escape = true };
        }

        /// <summary>
        /// The column of the path on the table of the type. Through an association the path names
        /// the association's own column when it ends at the key the association refers to
        /// (Produto.Id is the foreign key column); otherwise the column is looked up on the
        /// associated type, as with the other parts of a composite key or its columns.
        /// </summary>
        static string ColumnName(Type type, List<string> path)
        {
            ColumnAttribute column = ManagedEntityUtils.GetColumnAttributeByPropertyName(path[0], type);
            if (path.Count == 1)
            {
                return column.Name;
            }

            var association = (BelongsToAttribute)column;
            Type associated = association.Property.PropertyType;
            if (path.Count == 2 && ManagedEntityUtils.GetColumnAttributeByPropertyName(path[1], associated).Name == association.ForeignKey)
            {
                return association.Name;
            }
            return ColumnName(associated, path.GetRange(1, path.Count - 1));
        }

        public static DBField Field<T>(Expression<Func<object>> expression, string table = null)
        {
            return Field(expression, table);
        }

        public static DBField Field<TEntity>(Expression<Func<object>> expression, TEntity entity) where TEntity : IManagedEntity
        {
            return Field(expression, entity.TableAttribute.Name);
        }

        /// <summary>
        /// A field given as SQL text; with escape false the text is written as it stands.
        /// </summary>
        public static DBField Field(string name, bool escape)
        {
            return new DBField { Name = name, Escape = escape };
        }

        internal static DBField Column(string table, string name)
        {
            return new DBField { Table = table, Name = name, Escape = true };
        }

        public static DBComparison operator ==(DBField left, DBField right)
        {
            return DBComparison.Compare(left, SqlBuilder.Compare.Equal, right);
        }

        public static DBComparison operator !=(DBField left, DBField right)
        {
            return DBComparison.Compare(left, SqlBuilder.Compare.NotEqual, right);
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            if (!Escape)
            {
                builder.Append(Name);
                return;
            }
            if (Table != null)
            {
                builder.AppendIdentifier(Table).Append(".");
            }
            builder.AppendIdentifier(Name);
        }
    }
}
