/*
 * Plain FieldSet subclass that adds nothing beyond a toolbox tag for markup.
 */
using Veltatec.Serialization.Serializers;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PFieldSet runat=\"server\" />")]
    public class PFieldSet : Ext.Net.FieldSet
    {
        public PFieldSet()
        {
        }
    }
}
