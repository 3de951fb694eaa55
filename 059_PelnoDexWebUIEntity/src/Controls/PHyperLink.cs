/*
 * Web Forms hyperlink subclass with no behaviour beyond its toolbox tag.
 */
namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PHyperLink runat=\"server\" />")]
    public class PHyperLink : System.Web.UI.WebControls.HyperLink
    {
        public PHyperLink()
        {
        }
    }
}
