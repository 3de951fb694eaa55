/*
 * Ext.Net panel whose parameterless constructor applies an empty title, 5 padding, no border and
 * display hiding; the titled constructors keep the base defaults.
 */
using Ext.Net;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PPanel runat=\"server\" />")]
    public class PPanel:Panel
    {

        public PPanel():
        base()
        {
            this.Title = "";
            this.Padding = 5;
            this.Border = false;
            this.HideMode = HideMode.Display;
        }

        public PPanel(string title)
            : base(title)
        {

        }

        public PPanel(string title, Icon icon)
            : base(title, icon)
        {
        }
    }
}
