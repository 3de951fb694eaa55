/*
 * Builds function calls either from the Function enum or from a raw name. BuildStatement picks the
 * spelling at build time, using the builder's database flag. Most calls are written as
 * name(arguments), but on MySQL the date-difference and date-addition forms reorder their
 * arguments into that database's syntax. A name with no special handling is written as given, on
 * every database.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A function call. The builder's functions are written in the form of the database (ISNULL
    /// on SQL Server is IFNULL on MySQL, GETDATE is NOW, day differences and month additions take
    /// each database's own syntax); a function given by name is written as named.
    /// </summary>
    public class DBFunction : DBClause
    {
        string name;
        SqlBuilder.Function? function;
        DBClause[] arguments;

        public static DBFunction Function(SqlBuilder.Function function, params DBClause[] arguments)
        {
            return new DBFunction { function = function, arguments = arguments };
        }

        public static DBFunction Function(string name, params DBClause[] arguments)
        {
            return new DBFunction { name = name, arguments = arguments };
        }

        public static DBFunction Coalesce(params DBClause[] arguments)
        {
            return Function(SqlBuilder.Function.Coalesce, arguments);
        }

        public static DBFunction COALESCE(params DBClause[] arguments)
        {
            return Coalesce(arguments);
        }

        /// <summary>
        /// Writes the same COALESCE call as Coalesce.
        /// </summary>
        public static DBFunction Coalease(params DBClause[] arguments)
        {
            return Coalesce(arguments);
        }

        public static DBFunction IsNull(Expression<Func<object>> field, DBClause replacement)
        {
            return Function(SqlBuilder.Function.IsNull, DBField.Field(field), replacement);
        }

        public static DBFunction GetDate()
        {
            return Function("GETDATE");
        }

        public static DBFunction Year(DBClause date)
        {
            return Function("YEAR", date);
        }

        public static DBFunction Month(DBClause date)
        {
            return Function("MONTH", date);
        }

        /// <summary>
        /// The number of date parts (a DBConst.Day(), say) from start to end.
        /// </summary>
        public static DBFunction DateDiff(DBConst part, DBClause start, DBClause end)
        {
            return Function("DATEDIFF", part, start, end);
        }

        public static DBFunction DateAdd(DBConst part, DBClause number, DBClause date)
        {
            return Function("DATEADD", part, number, date);
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            // The local copies let Floor narrow its arguments and the enum cases rename the call
            // without changing the stored fields.
            DBClause[] args = arguments;
            string sqlName = name;

            if (function == SqlBuilder.Function.IsNull)
            {
                sqlName = builder.IsMySql ? "IFNULL" : "ISNULL";
            }
            else if (function == SqlBuilder.Function.Coalesce)
            {
                sqlName = "COALESCE";
            }
            else if (function == SqlBuilder.Function.Round)
            {
                sqlName = "ROUND";
            }
            else if (function == SqlBuilder.Function.Floor)
            {
                sqlName = "FLOOR";
                // Only the first argument is written. Example: Floor given (x, 2) writes FLOOR(x).
                args = args.Take(1).ToArray();
            }
            else if (builder.IsMySql && name == "GETDATE")
            {
                sqlName = "NOW";
            }
            else if (builder.IsMySql && name == "DATEDIFF")
            {
                // MySQL counts days only, from its second argument to its first.
                builder.Append("DATEDIFF(");
                // The date part is dropped and the two dates are swapped. Example: DateDiff(part,
                // a, b) writes DATEDIFF(b, a).
                args[2].BuildStatement(builder);
                builder.Append(", ");
                args[1].BuildStatement(builder);
                builder.Append(")");
                return;
            }
            else if (builder.IsMySql && name == "DATEADD")
            {
                builder.Append("DATE_ADD(");
                args[2].BuildStatement(builder);
                builder.Append(", INTERVAL ");
                args[1].BuildStatement(builder);
                // The first argument is always a DBConst, because DateAdd only accepts one.
                // Example: DateAdd(part, 3, d) writes DATE_ADD(d, INTERVAL 3 followed by the
                // part's DatePart in upper case.
                builder.Append(" " + ((DBConst)args[0]).DatePart.ToUpperInvariant() + ")");
                return;
            }

            // All remaining cases, including GETDATE and DATEDIFF outside MySQL, write the name
            // and a comma-separated argument list.
            builder.Append(sqlName + "(").AppendList(args, ", ").Append(")");
        }
    }
}
