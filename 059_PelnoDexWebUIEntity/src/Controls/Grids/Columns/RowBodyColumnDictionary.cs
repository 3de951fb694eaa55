/*
 * Dictionary of row-body column metadata keyed by string, with no members of its own.
 */
using System.Collections.Generic;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Columns
{
    public class RowBodyColumnDictionary : Dictionary<string, RowBodyColumnMetaData>
    {
    }
}
