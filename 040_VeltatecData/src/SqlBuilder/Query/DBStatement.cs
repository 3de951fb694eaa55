using System.Collections.Generic;
using System.Data.Common;

namespace Veltatec.Data.SqlBuilder.Query
{
    public abstract class DBStatement : DBClause
    {
        /// <summary>
        /// The parameters of the last text written with useParameters set, in marker order.
        /// </summary>
        public IList<DbParameter> Parameters { get; private set; }

        /// <summary>
        /// The SQL text of the statement for the database. Constant values are written as literals,
        /// or as parameter markers whose values are left in <see cref="Parameters"/> when
        /// useParameters is set.
        /// </summary>
        public string ToSQLString(DBDatabase database, bool useParameters = false)
        {
            var builder = new DBStatementBuilder(database, useParameters);
            BuildStatement(builder);
            Parameters = builder.Parameters;
            return builder.ToString();
        }
    }
}
