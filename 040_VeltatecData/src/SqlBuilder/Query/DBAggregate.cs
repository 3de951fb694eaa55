/*
 * Builds an aggregate call from a function and one argument. When the argument is null, the call
 * is written as COUNT(*) style.
 */
using System;
using System.Linq.Expressions;

namespace Veltatec.Data.SqlBuilder.Query
{
    public class DBAggregate : DBClause
    {
        AggregateFunction function;
        DBClause argument;

        public static DBAggregate Aggregate(AggregateFunction function, DBClause argument)
        {
            return new DBAggregate { function = function, argument = argument };
        }

        public static DBAggregate Sum(DBClause argument)
        {
            return Aggregate(AggregateFunction.Sum, argument);
        }

        public static DBAggregate Sum(Expression<Func<object>> field)
        {
            return Sum(DBField.Field(field));
        }

        public static DBAggregate SUM(DBClause argument)
        {
            return Sum(argument);
        }

        /// <summary>
        /// COUNT of the argument, or COUNT(*) without one.
        /// </summary>
        public static DBAggregate Count(DBClause argument = null)
        {
            return Aggregate(AggregateFunction.Count, argument);
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            // The SQL name comes from the enum name in upper case, so Sum and its alias SUM both
            // write SUM(. CountDistinct is the one exception and writes COUNT(DISTINCT before its
            // argument. Example: Count() gives COUNT(*).
            builder.Append(function == AggregateFunction.CountDistinct ? "COUNT(DISTINCT " : function.ToString().ToUpperInvariant() + "(");
            if (argument is null)
            {
                builder.Append("*");
            }
            else
            {
                argument.BuildStatement(builder);
            }
            builder.Append(")");
        }
    }
}
