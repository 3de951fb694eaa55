/*
 * Button for form layouts, given a blank label and separator so it lines up with labelled fields.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PFormButton runat=\"server\" />")]
    public class PFormButton : PButton
    {
        public PFormButton()
        {
            this.StyleSpec = "margin-left: 0px;";
            this.FieldLabel = " ";
            this.LabelSeparator = " ";
        }
    }
}
