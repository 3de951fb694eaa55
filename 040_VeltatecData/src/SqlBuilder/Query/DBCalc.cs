/*
 * Builds binary arithmetic clauses through the static factories and writes each one as left,
 * operator, right inside parentheses.
 */
namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// Arithmetic between two clauses, written in parentheses so that calculations nest as built.
    /// </summary>
    public class DBCalc : DBClause
    {
        DBClause left;
        string op;
        DBClause right;

        static DBCalc New(DBClause left, string op, DBClause right)
        {
            return new DBCalc { left = left, op = op, right = right };
        }

        public static DBCalc Plus(DBClause left, DBClause right)
        {
            return New(left, "+", right);
        }

        public static DBCalc Minus(DBClause left, DBClause right)
        {
            return New(left, "-", right);
        }

        public static DBCalc Times(DBClause left, DBClause right)
        {
            return New(left, "*", right);
        }

        public static DBCalc Divide(DBClause left, DBClause right)
        {
            return New(left, "/", right);
        }

        /// <summary>
        /// Chains a multiplication onto this calculation. Example: Plus(a, b).Times(c) writes ((a +
        /// b) * c), keeping the order in which it was built.
        /// </summary>
        public DBCalc Times(DBClause right)
        {
            return Times(this, right);
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            builder.Append("(");
            left.BuildStatement(builder);
            builder.Append(" " + op + " ");
            right.BuildStatement(builder);
            builder.Append(")");
        }
    }
}
