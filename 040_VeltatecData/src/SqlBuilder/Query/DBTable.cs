/*
 * Names a table as a clause, written by AppendIdentifier as a quoted identifier for the target
 * database.
 */
namespace Veltatec.Data.SqlBuilder.Query
{
    public class DBTable : DBClause
    {
        internal string Name { get; private set; }

        public static DBTable Table(string name)
        {
            return new DBTable { Name = name };
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            builder.AppendIdentifier(Name);
        }
    }
}
