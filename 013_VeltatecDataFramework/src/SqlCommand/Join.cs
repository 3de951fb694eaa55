/*
 * A join links two aliased tables with a criteria condition. InnerJoin renders "INNER JOIN <right
 * table> ON <condition>" from the ToString of RightTable and OnClause. LeftTable is not part of
 * the rendered text.
 */
using System.Linq.Expressions;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Veltatec.Data.Framework.SqlCommand {
    public abstract class Join {

        public TableAlias LeftTable {
            get;
            set;
        }

        public TableAlias RightTable {
            get;
            set;
        }

        public DetachedCriteria OnClause {
            get;
            set;
        }
    }

    public class InnerJoin : Join {

        public override string ToString() {
            return "INNER JOIN " + RightTable + " ON " + OnClause;
        }
    }

}
