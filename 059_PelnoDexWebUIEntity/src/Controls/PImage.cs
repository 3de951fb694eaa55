/*
 * Web Forms image subclass that only adds a toolbox tag.
 */
namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PImage runat=\"server\" />")]
    public class PImage : System.Web.UI.WebControls.Image
    {
        public PImage()
        {
        }
    }
}
