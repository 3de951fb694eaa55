/*
 * A tree panel that differs from the Ext.Net TreePanel only in starting without a border.
 */
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PTreePanel runat=\"server\" />")]
    public class PTreePanel : TreePanel
    {
        public PTreePanel() : base()
        {
            // Set in the constructor, so markup or later code can still turn the border back on.
            this.Border = false;
        }

    }
}
