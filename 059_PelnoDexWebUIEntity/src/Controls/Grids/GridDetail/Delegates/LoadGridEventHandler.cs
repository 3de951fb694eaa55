/*
 * Handler signature for LoadGridEventArgs, which UcGridUnpersistentBaseControl subscribes LoadGrid
 * to during OnInit.
 */
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates
{
    public delegate void LoadGridEventHandler(LoadGridEventArgs args);
}
