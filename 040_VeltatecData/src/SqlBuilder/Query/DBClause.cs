namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// A piece of a query: a field, a constant, a calculation, a comparison or a whole statement.
    /// </summary>
    public abstract class DBClause
    {
        internal abstract void BuildStatement(DBStatementBuilder builder);
    }
}
