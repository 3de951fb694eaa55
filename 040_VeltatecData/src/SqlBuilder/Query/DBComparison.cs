/*
 * Each factory captures its operands in a closure, and the closure writes the condition text only
 * when BuildStatement is called. Nested clauses are built recursively into the same builder.
 * Groups add parentheses, and the few database-specific spellings are chosen from the builder at
 * that moment.
 */
using System;
using System.Linq;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A condition: two clauses under an operator, or a group of conditions (All joins them with
    /// AND, Any with OR), a negation, a range, a list or an existence test.
    /// </summary>
    public class DBComparison : DBClause
    {
        /// <summary>
        /// The deferred writer runs every time the statement is built.
        /// </summary>
        Action<DBStatementBuilder> build;

        static DBComparison New(Action<DBStatementBuilder> build)
        {
            return new DBComparison { build = build };
        }

        public static DBComparison Compare(DBClause left, SqlBuilder.Compare op, DBClause right)
        {
            return New(builder =>
            {
                left.BuildStatement(builder);
                builder.Append(" " + Operator(op) + " ");
                right.BuildStatement(builder);
            });
        }

        public static DBComparison Equal(DBClause left, DBClause right)
        {
            return Compare(left, SqlBuilder.Compare.Equal, right);
        }

        public static DBComparison All(params DBClause[] conditions)
        {
            // The parentheses keep a group's AND or OR together when it is nested inside another
            // condition.
            return New(builder => builder.Append("(").AppendList(conditions, " AND ").Append(")"));
        }

        public static DBComparison Any(params DBClause[] conditions)
        {
            return New(builder => builder.Append("(").AppendList(conditions, " OR ").Append(")"));
        }

        public static DBComparison Not(DBClause condition)
        {
            return New(builder => builder.Append("NOT ").AppendSubStatement(condition));
        }

        /// <summary>
        /// Both bounds are inclusive, as BETWEEN is in SQL.
        /// </summary>
        public static DBComparison Between(DBClause value, DBClause lower, DBClause upper)
        {
            return New(builder =>
            {
                value.BuildStatement(builder);
                builder.Append(" BETWEEN ");
                lower.BuildStatement(builder);
                builder.Append(" AND ");
                upper.BuildStatement(builder);
            });
        }

        public static DBComparison Exists(DBClause query)
        {
            return New(builder =>
            {
                builder.Append("EXISTS ");
                query.BuildStatement(builder);
            });
        }

        /// <summary>
        /// The value is in the list; an empty list matches nothing.
        /// </summary>
        public static DBComparison In(DBClause value, params DBClause[] values)
        {
            return New(builder =>
            {
                // SQL does not accept an empty IN (), so an always-false test is written in its
                // place.
                if (values.Length == 0)
                {
                    builder.Append("1 = 0");
                    return;
                }
                value.BuildStatement(builder);
                builder.Append(" IN (").AppendList(values, ", ").Append(")");
            });
        }

        /// <summary>
        /// The logical negation of a flag column, for setting it to its opposite.
        /// </summary>
        public static DBComparison Negation(DBClause value)
        {
            return New(builder =>
            {
                // On MySQL the flag is negated with NOT. On other databases the bitwise ~ is used,
                // which turns a bit 1 into 0 and 0 into 1.
                builder.Append(builder.IsMySql ? "NOT " : "~");
                value.BuildStatement(builder);
            });
        }

        /// <summary>
        /// Compare.Equal, and any value not listed here, is written as =.
        /// </summary>
        internal static string Operator(SqlBuilder.Compare op)
        {
            switch (op)
            {
                case SqlBuilder.Compare.NotEqual: return "<>";
                case SqlBuilder.Compare.Greater: return ">";
                case SqlBuilder.Compare.GreaterEqual: return ">=";
                case SqlBuilder.Compare.Less: return "<";
                case SqlBuilder.Compare.LessEqual: return "<=";
                case SqlBuilder.Compare.Like: return "LIKE";
                case SqlBuilder.Compare.Is: return "IS";
                case SqlBuilder.Compare.IsNot: return "IS NOT";
                case SqlBuilder.Compare.In: return "IN";
                default: return "=";
            }
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            build(builder);
        }
    }
}
