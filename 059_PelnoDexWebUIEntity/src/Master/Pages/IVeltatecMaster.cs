/*
 * Contract for a master page that exposes a preference button.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Master.Pages
{
    public interface IVeltatecMaster
    {
        Button ButtonPreference { get; set; }
    }
}
