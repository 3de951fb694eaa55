/*
 * Container laid out horizontally, giving each child a default five-pixel right margin through the
 * HBox layout config.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PHBox runat=\"server\" />")]
    public class PHbox : Ext.Net.Container
    {
        public PHbox()
        {
            this.Layout = "HBoxLayout";
            this.LayoutConfig.Add(new Ext.Net.HBoxLayoutConfig
            {
                DefaultMargins = "0 5 0 0",
            });
        }
    }
}
