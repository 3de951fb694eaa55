/*
 * Ext.Net status bar subclass that only calls the base constructor and adds no settings or
 * members.
 */
using Ext.Net;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PStatusBar runat=\"server\" />")]
    public class PStatusBar : StatusBar
    {
        public PStatusBar() : base()
        {
            
        }



    }
}
