/*
 * Builds an UPDATE for a single table. Set adds column assignments to an inner DBAssignSet clause,
 * and Where adds ANDed conditions to a DBWhere. BuildQuery then writes UPDATE, the quoted table,
 * SET, the assignments and the WHERE part, in that order.
 */
using System.Collections.Generic;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// An UPDATE of one table built step by step; each step changes this query and returns it.
    /// </summary>
    public class DBUpdateQuery : DBQuery
    {
        readonly string table;
        readonly DBWhere where = new DBWhere();

        /// <summary>
        /// Internal, so callers create it through DBQuery.Update.
        /// </summary>
        internal DBUpdateQuery(string table)
        {
            this.table = table;
        }

        /// <summary>
        /// The SET list; null until a first Set.
        /// </summary>
        public DBClause AssignSet { get; private set; }

        /// <summary>
        /// The assignment list is created on the first Set and later calls append to it; setting
        /// the same field twice writes it twice.
        /// </summary>
        public DBUpdateQuery Set(DBField field, DBClause value)
        {
            if (AssignSet is null)
            {
                AssignSet = new DBAssignSet();
            }
            ((DBAssignSet)AssignSet).Assignments.Add(new KeyValuePair<DBField, DBClause>(field, value));
            return this;
        }

        public DBUpdateQuery AndSet(DBField field, DBClause value)
        {
            return Set(field, value);
        }

        /// <summary>
        /// Every condition is joined by AND, whichever of Where, AndWhere or WhereAll adds it.
        /// </summary>
        public DBUpdateQuery Where(DBClause condition)
        {
            where.Add("AND", condition);
            return this;
        }

        public DBUpdateQuery Where(DBClause left, Compare op, DBClause right)
        {
            return Where(DBComparison.Compare(left, op, right));
        }

        public DBUpdateQuery AndWhere(DBClause left, Compare op, DBClause right)
        {
            return Where(left, op, right);
        }

        public DBUpdateQuery WhereAll(params DBClause[] conditions)
        {
            return Where(DBComparison.All(conditions));
        }

        /// <summary>
        /// At least one Set must come first; while AssignSet is still null this call throws
        /// NullReferenceException.
        /// </summary>
        internal override void BuildQuery(DBStatementBuilder builder)
        {
            builder.Append("UPDATE ").AppendIdentifier(table).Append(" SET ");
            AssignSet.BuildStatement(builder);
            where.BuildStatement(builder);
        }

        class DBAssignSet : DBClause
        {
            public readonly List<KeyValuePair<DBField, DBClause>> Assignments = new List<KeyValuePair<DBField, DBClause>>();

            internal override void BuildStatement(DBStatementBuilder builder)
            {
                string separator = "";
                foreach (KeyValuePair<DBField, DBClause> assignment in Assignments)
                {
                    // Only the field's Name is written, without a table prefix. Set(a, x).Set(b,
                    // y) gives a = x, b = y.
                    builder.Append(separator).AppendIdentifier(assignment.Key.Name).Append(" = ");
                    assignment.Value.BuildStatement(builder);
                    separator = ", ";
                }
            }
        }
    }
}
