/*
 * Holds the column definitions for a grid; the list starts empty rather than null.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Models
{
    public class ColumnData
    {
        public List<ColumnMetaData> Columns { get; set; } = new List<ColumnMetaData>();
    }
}
