/*
 * LinkButton subclass that only adds a toolbox tag.
 */
namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PLinkButton runat=\"server\" />")]
    public class PLinkButton : Ext.Net.LinkButton
    {
        public PLinkButton()
        {
        }
    }
}
