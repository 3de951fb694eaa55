/*
 * Entry point for building statements: the static Select and Update methods create query objects.
 * BuildStatement puts parentheses around any query written inside another and then hands the text
 * to the subclass's BuildQuery, using the shared builder's Depth counter to track nesting.
 */
namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// Starts the queries. A query inside another one is written in parentheses.
    /// </summary>
    public abstract class DBQuery : DBStatement
    {
        public static DBSelectQuery Select()
        {
            return new DBSelectQuery();
        }

        public static DBSelectQuery Select(bool distinct)
        {
            return new DBSelectQuery { Distinct = distinct };
        }

        public static DBSelectQuery Select(params DBClause[] fields)
        {
            DBSelectQuery query = new DBSelectQuery();
            foreach (DBClause field in fields)
            {
                query.Field(field);
            }
            return query;
        }

        public static DBUpdateQuery Update(string table)
        {
            return new DBUpdateQuery(table);
        }

        internal override void BuildStatement(DBStatementBuilder builder)
        {
            if (builder.Depth > 0)
            {
                builder.Append("(");
            }
            // Depth is raised before BuildQuery so that a query written inside sees Depth above
            // zero and opens its own parenthesis. Lowering it afterwards makes the closing check
            // match the opening one, so the outermost query, at Depth 0, gets no parentheses.
            builder.Depth++;
            BuildQuery(builder);
            builder.Depth--;
            if (builder.Depth > 0)
            {
                builder.Append(")");
            }
        }

        internal abstract void BuildQuery(DBStatementBuilder builder);
    }
}
