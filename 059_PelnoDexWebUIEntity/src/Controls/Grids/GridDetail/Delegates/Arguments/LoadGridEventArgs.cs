/*
 * Event data carrying a SearchConfig, which the constructor creates so that Configure starts out
 * non-null.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments
{
    public class LoadGridEventArgs : System.EventArgs
    {
        public SearchConfig Configure { get; set; }

        public LoadGridEventArgs()
        {
            Configure = new SearchConfig();
        }
    }
}
