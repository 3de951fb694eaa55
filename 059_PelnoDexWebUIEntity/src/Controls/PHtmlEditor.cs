/*
 * HTML editor subclass that adds only the Meta attribute and a toolbox tag.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [Meta]
    [System.Web.UI.ToolboxData("<{0}:PHtmlEditor runat=\"server\" />")]
    public class PHtmlEditor : Ext.Net.HtmlEditor
    {
        public PHtmlEditor()
        {
        }
    }
}
