namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A list of values in parentheses, the right side of an IN comparison.
    /// </summary>
    public class DBValueGroup : DBClause
    {
        DBClause[] values;

        public static DBValueGroup All(params DBClause[] values)
        {
            return new DBValueGroup { values = values };
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            builder.Append("(").AppendList(values, ", ").Append(")");
        }
    }
}
