/*
 * A Renderer subclass that adds no behaviour and formats exactly like the base Renderer.
 */
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Rendering
{
    public class PrimitiveJavaScriptRenderer : Renderer
    {
        public PrimitiveJavaScriptRenderer()
        {
        }
    }
}
