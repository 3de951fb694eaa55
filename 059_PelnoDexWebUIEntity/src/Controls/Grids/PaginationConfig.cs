/*
 * Carries paging and sorting values for a UcGridPanel, with constructors that fill in defaults
 * before any caller sets them.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public class PaginationConfig
    {
        public UcGridPanel GridPanel { get; set; }
        public int Start { get; set; }
        public int Limit { get; set; }
        public string Sort { get; set; }
        public SortDirection Dir { get; set; }

        public PaginationConfig()
        {
            // Start and Limit begin at -1, outside any valid offset or count.
            Start = -1;
            Limit = -1;
            Sort = "";
            Dir = SortDirection.Default;
        }

        /// <summary>
        /// Chains to this() so the defaults apply before the grid is attached.
        /// </summary>
        public PaginationConfig(UcGridPanel gridPanel) : this()
        {
            GridPanel = gridPanel;
        }
    }
}
