/*
 * Keeps InnerJoin's tables and condition and changes only the rendered keyword to LEFT JOIN.
 */
using System.Linq.Expressions;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.Framework.SqlCommand {
    public class LeftJoin : InnerJoin {

        public override string ToString() {
            return "LEFT JOIN " + RightTable + " ON " + OnClause;
        }
    }
}
