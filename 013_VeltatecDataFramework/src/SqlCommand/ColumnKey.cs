/*
 * Node of the attribute tree: a column, its alias and query arguments, and an optional subtree for
 * the columns reached through it.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class ColumnKey
	{
        public string FullColumnAlias { get; set; }
    
        /// <summary>
        /// Recomputed on each read from the query arguments' path, the universal dialect separator
        /// and the column's property name, so QueryCommandArgs must be set.
        /// </summary>
        public string AccessPath
        {
            get
            {
                return QueryCommandArgs.AccessPath + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + Column.Property.Name;
            }
        }

        public ColumnAttribute Column { get; set; }

        public AttributesTreeDictionary AttributesTree { get; set; }

        public QueryCommandArgs QueryCommandArgs { get; set; }


        public override string ToString()
        {
            return Column.Name + ", " + Column.Table.Name;
        }
    } /* End Class */
}
