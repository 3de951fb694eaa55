/*
 * Display field whose inline height is fixed at 19 pixels, whether it is built from markup or from
 * a Config object.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PDisplayField runat=\"server\" />")]
    public class PDisplayField : DisplayField
    {
        public PDisplayField()
        {
            this.StyleSpec = "height: 19px;";
        }

        public PDisplayField(Config config) : base(config)
        {
            this.StyleSpec = "height: 19px;";
        }
    }
}
