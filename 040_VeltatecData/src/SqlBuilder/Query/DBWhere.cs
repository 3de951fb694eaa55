using System.Collections.Generic;

namespace Veltatec.Data.SqlBuilder.Query
{
    /// <summary>
    /// The WHERE conditions of a query, each joined to the ones before it by AND or OR.
    /// </summary>
    internal class DBWhere
    {
        readonly List<KeyValuePair<string, DBClause>> conditions = new List<KeyValuePair<string, DBClause>>();

        public void Add(string junction, DBClause condition)
        {
            conditions.Add(new KeyValuePair<string, DBClause>(junction, condition));
        }

        public void BuildStatement(DBStatementBuilder builder)
        {
            for (int i = 0; i < conditions.Count; i++)
            {
                builder.Append(i == 0 ? " WHERE " : " " + conditions[i].Key + " ");
                conditions[i].Value.BuildStatement(builder);
            }
        }
    }
}
