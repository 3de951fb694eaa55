/*
 * Ext.Net button based on PButton that always carries the small form-button CSS class.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PSmallFormButton runat=\"server\" />")]
    public class PSmallFormButton : PButton
    {
        public PSmallFormButton() : base()
        {
            base.Cls = "css-class-small-form-button";
        }
        public override string Cls
        {
            get
            {
                return base.Cls;
            }
            set
            {
                // Appends rather than replaces, so setting "x" gives "css-class-small-form-button
                // x", and each later set adds one more class.
                base.Cls = base.Cls + " " + value;
            }
        }

    }
}
