/*
 * Collects the parts of a SELECT in separate lists as the fluent methods are called, then
 * BuildQuery writes them out in SQL order into a DBStatementBuilder. Fields and sources share the
 * Part shape, and the last added Part is remembered so that As, On and And can change it
 * afterwards. A grouping flag sends later Field calls, including those made by Count, Sum and Avg,
 * to the GROUP BY list. Whether the row limit is written as TOP or LIMIT is decided only at build
 * time, from the builder's database.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A SELECT built step by step. Each step changes this query and returns it. The parts are
    /// written in SQL order whatever the order of the steps: fields, FROM and joins, WHERE, GROUP
    /// BY, ORDER BY, and the row limit (TOP on SQL Server, LIMIT on MySQL).
    /// </summary>
    public class DBSelectQuery : DBQuery
    {
        /// <summary>
        /// A field, source or join; As names the last one added.
        /// </summary>
        class Part
        {
            /// <summary>
            /// The keyword written before a source, such as FROM, INNER JOIN or LEFT JOIN; it is
            /// left null for select-list fields, where it is never read.
            /// </summary>
            public string Kind;
            public DBClause Clause;
            public string Alias;
            /// <summary>
            /// Join condition; when it is null the source is written with no ON.
            /// </summary>
            public DBComparison On;
        }

        readonly List<Part> fields = new List<Part>();
        readonly List<Part> sources = new List<Part>();
        readonly DBWhere where = new DBWhere();
        readonly List<DBClause> groupBy = new List<DBClause>();
        readonly List<KeyValuePair<DBClause, Order>> orderBy = new List<KeyValuePair<DBClause, Order>>();
        /// <summary>
        /// The Part most recently added to fields or sources; it is null until the first one, so
        /// As, On or And called before any Field, From or join throws NullReferenceException.
        /// GroupBy never changes it.
        /// </summary>
        Part last;
        /// <summary>
        /// Row limit set by TopN; null means no limit is written.
        /// </summary>
        int? top;
        /// <summary>
        /// Set by the first GroupBy and never cleared, so every later Field goes to GROUP BY.
        /// Example: Select().Field(a).GroupBy(b).Field(c) writes SELECT a ... GROUP BY b, c.
        /// </summary>
        bool grouping;

        internal bool Distinct { get; set; }

        /// <summary>
        /// Yields the names of table sources in call order, joins included; sources that are not a
        /// DBTable, such as a query written inside this one, are skipped.
        /// </summary>
        internal IEnumerable<string> SourceNames
        {
            get
            {
                foreach (Part source in sources)
                {
                    if (source.Clause is DBTable table)
                    {
                        yield return table.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Records the part as last so that a following As, On or And applies to it.
        /// </summary>
        DBSelectQuery Add(List<Part> list, Part part)
        {
            list.Add(part);
            last = part;
            return this;
        }

        /// <summary>
        /// A field of the select list, or, once GroupBy has begun the GROUP BY list, of that list.
        /// </summary>
        public DBSelectQuery Field(DBClause field)
        {
            return grouping ? GroupBy(field) : Add(fields, new Part { Clause = field });
        }

        public DBSelectQuery Field(Expression<Func<object>> field, string table = null)
        {
            return Field(DBField.Field(field, table));
        }

        /// <summary>
        /// Count, Sum and Avg all go through Field, so after GroupBy they land in the GROUP BY list
        /// rather than in the select list.
        /// </summary>
        public DBSelectQuery Count()
        {
            return Field(DBAggregate.Count());
        }

        public DBSelectQuery Sum(DBClause argument)
        {
            return Field(DBAggregate.Sum(argument));
        }

        public DBSelectQuery Sum(Expression<Func<object>> field)
        {
            return Sum(DBField.Field(field));
        }

        public DBSelectQuery Avg(DBClause argument)
        {
            return Field(DBAggregate.Aggregate(AggregateFunction.Avg, argument));
        }

        /// <summary>
        /// Names the last field or source. After GroupBy(x), As still names whichever Field, From
        /// or join came before it, because the GROUP BY list keeps no aliases.
        /// </summary>
        public DBSelectQuery As(string alias)
        {
            last.Alias = alias;
            return this;
        }

        /// <summary>
        /// Where the limit lands depends on the database: TopN(10) writes SELECT TOP 10 on SQL
        /// Server and a trailing LIMIT 10 on MySQL.
        /// </summary>
        public DBSelectQuery TopN(int count)
        {
            top = count;
            return this;
        }

        public DBSelectQuery From(IManagedEntity entity)
        {
            return From(DBTable.Table(entity.TableAttribute.Name));
        }

        /// <summary>
        /// Sources are written in the order they are added, so From must come before the joins that
        /// follow it.
        /// </summary>
        public DBSelectQuery From(DBClause source)
        {
            return Add(sources, new Part { Kind = "FROM", Clause = source });
        }

        DBSelectQuery Join(string kind, DBClause table, DBComparison on)
        {
            return Add(sources, new Part { Kind = kind, Clause = table, On = on });
        }

        /// <summary>
        /// Adds a join with no condition; a following On supplies one.
        /// </summary>
        public DBSelectQuery InnerJoin(string table)
        {
            return Join("INNER JOIN", DBTable.Table(table), null);
        }

        public DBSelectQuery InnerJoin(IManagedEntity entity)
        {
            return InnerJoin(entity.TableAttribute.Name);
        }

        public DBSelectQuery InnerJoin(DBTable table, DBComparison on)
        {
            return Join("INNER JOIN", table, on);
        }

        public DBSelectQuery InnerJoin(string table, DBClause left, Compare op, DBClause right)
        {
            return Join("INNER JOIN", DBTable.Table(table), DBComparison.Compare(left, op, right));
        }

        public DBSelectQuery LeftJoin(string table)
        {
            return Join("LEFT JOIN", DBTable.Table(table), null);
        }

        public DBSelectQuery LeftJoin(string table, DBClause left, Compare op, DBClause right)
        {
            return Join("LEFT JOIN", DBTable.Table(table), DBComparison.Compare(left, op, right));
        }

        /// <summary>
        /// The condition of the last join.
        /// </summary>
        public DBSelectQuery On(DBClause left, Compare op, DBClause right)
        {
            return On(DBComparison.Compare(left, op, right));
        }

        /// <summary>
        /// Replaces any condition the last part already had.
        /// </summary>
        public DBSelectQuery On(DBComparison on)
        {
            last.On = on;
            return this;
        }

        /// <summary>
        /// One more condition on the last join.
        /// </summary>
        public DBSelectQuery And(DBClause left, Compare op, DBClause right)
        {
            // Joins the new comparison to the existing one through DBComparison.All. It acts on
            // last, so it must directly follow the join or its On.
            last.On = DBComparison.All(last.On, DBComparison.Compare(left, op, right));
            return this;
        }

        /// <summary>
        /// All Where and WhereField overloads add to the same condition list joined by AND, so
        /// calling Where twice keeps both conditions.
        /// </summary>
        public DBSelectQuery Where(DBClause left, Compare op, DBClause right)
        {
            return AndWhere(left, op, right);
        }

        public DBSelectQuery Where(DBClause condition)
        {
            return AndWhere(condition);
        }

        /// <summary>
        /// Compares two columns, each given by table and field name.
        /// </summary>
        public DBSelectQuery Where(string leftTable, string leftField, Compare op, string rightTable, string rightField)
        {
            return AndWhere(DBField.Column(leftTable, leftField), op, DBField.Column(rightTable, rightField));
        }

        public DBSelectQuery WhereField(string table, Expression<Func<object>> field, Compare op, DBClause value)
        {
            return AndWhere(table, field, op, value);
        }

        public DBSelectQuery WhereField(Expression<Func<object>> field, Compare op, DBClause value)
        {
            return AndWhere(field, op, value);
        }

        public DBSelectQuery WhereField(Expression<Func<object>> field, IManagedEntity entity, Compare op, DBClause value)
        {
            return AndWhere(DBField.Field(field, entity), op, value);
        }

        public DBSelectQuery WhereField(DBClause field, Compare op, DBClause value)
        {
            return AndWhere(field, op, value);
        }

        public DBSelectQuery AndWhere(DBClause condition)
        {
            where.Add("AND", condition);
            return this;
        }

        public DBSelectQuery AndWhere(DBClause left, Compare op, DBClause right)
        {
            return AndWhere(DBComparison.Compare(left, op, right));
        }

        public DBSelectQuery AndWhere(string table, Expression<Func<object>> field, Compare op, DBClause value)
        {
            return AndWhere(DBField.Field(field, table), op, value);
        }

        public DBSelectQuery AndWhere(Expression<Func<object>> field, Compare op, DBClause value)
        {
            return AndWhere(DBField.Field(field), op, value);
        }

        public DBSelectQuery AndWhere(string table, string field, Compare op, DBClause value)
        {
            return AndWhere(DBField.Column(table, field), op, value);
        }

        /// <summary>
        /// The given conditions are combined with DBComparison.Any into one condition, which is
        /// then ANDed with the rest.
        /// </summary>
        public DBSelectQuery AndWhereAny(params DBClause[] conditions)
        {
            return AndWhere(DBComparison.Any(conditions));
        }

        /// <summary>
        /// Adds its comparison with OR instead of AND; how it groups with earlier conditions is
        /// decided by DBWhere.
        /// </summary>
        public DBSelectQuery OrWhere(string table, Expression<Func<object>> field, Compare op, DBClause value)
        {
            where.Add("OR", DBComparison.Compare(DBField.Field(field, table), op, value));
            return this;
        }

        public DBSelectQuery GroupBy(DBClause field)
        {
            groupBy.Add(field);
            grouping = true;
            return this;
        }

        public DBSelectQuery GroupBy(Expression<Func<object>> field)
        {
            return GroupBy(DBField.Field(field));
        }

        /// <summary>
        /// Each call adds one sort key, and keys are written in call order, so the first call sorts
        /// first.
        /// </summary>
        public DBSelectQuery OrderBy(DBClause field, Order order = Order.Ascending)
        {
            orderBy.Add(new KeyValuePair<DBClause, Order>(field, order));
            return this;
        }

        public DBSelectQuery OrderBy(Expression<Func<object>> field)
        {
            return OrderBy(DBField.Field(field));
        }

        /// <summary>
        /// Hands this query to DBInnerJoinResolver and continues from the query it returns.
        /// </summary>
        public DBSelectQuery ResolveInnerJoin(Configuration configuration, DetachedCriteria criteria, IManagedEntity entity)
        {
            return DBInnerJoinResolver.Resolve(this, configuration, criteria, entity);
        }

        static void AppendAlias(DBStatementBuilder builder, Part part)
        {
            if (part.Alias != null)
            {
                builder.Append(" AS ").AppendIdentifier(part.Alias);
            }
        }

        internal override void BuildQuery(DBStatementBuilder builder)
        {
            builder.Append("SELECT ");
            if (Distinct)
            {
                builder.Append("DISTINCT ");
            }
            // DISTINCT is written before TOP, so Distinct together with TopN(5) gives SELECT
            // DISTINCT TOP 5 on SQL Server; on MySQL this step is skipped and LIMIT is written at
            // the end.
            if (top != null && !builder.IsMySql)
            {
                builder.Append("TOP " + top + " ");
            }

            // The separator is empty before the first field and a comma after it, so no leading or
            // trailing comma is written.
            string separator = "";
            foreach (Part field in fields)
            {
                builder.Append(separator);
                field.Clause.BuildStatement(builder);
                AppendAlias(builder, field);
                separator = ", ";
            }
            // With no fields added, the query selects every column.
            if (fields.Count == 0)
            {
                builder.Append("*");
            }

            foreach (Part source in sources)
            {
                // Each source is written as its keyword, the clause, an optional alias, and then
                // ON when it has a condition.
                builder.Append(" " + source.Kind + " ");
                source.Clause.BuildStatement(builder);
                AppendAlias(builder, source);
                if (source.On != null)
                {
                    builder.Append(" ON ");
                    source.On.BuildStatement(builder);
                }
            }

            where.BuildStatement(builder);

            // GROUP BY is left out entirely when no group field was added.
            if (groupBy.Count > 0)
            {
                builder.Append(" GROUP BY ").AppendList(groupBy, ", ");
            }

            // Starting the separator as the keyword writes ORDER BY once before the first key and
            // nothing at all when the list is empty. Example: OrderBy(a).OrderBy(b,
            // Order.Descending) gives ORDER BY a ASC, b DESC.
            separator = " ORDER BY ";
            foreach (KeyValuePair<DBClause, Order> order in orderBy)
            {
                builder.Append(separator);
                order.Key.BuildStatement(builder);
                // Any value other than Descending writes ASC.
                builder.Append(order.Value == Order.Descending ? " DESC" : " ASC");
                separator = ", ";
            }

            // On MySQL the limit goes last, after ORDER BY; the TOP step above skipped MySQL for
            // this reason.
            if (top != null && builder.IsMySql)
            {
                builder.Append(" LIMIT " + top);
            }
        }
    }
}
