/*
 * Event data bundling a title, a UcGridPanel and page and menu ids, passed to a
 * ConsultaEventHandler.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments
{
    public class ConsultaEventArgs : System.EventArgs
    {
        public string Title { get; set; }
        public UcGridPanel GridPanel { get; set; }
        public int PageId { get; set; }
        public int MenuId { get; set; }
    }
}
