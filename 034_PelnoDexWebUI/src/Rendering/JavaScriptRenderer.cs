/*
 * A base for renderers defined by ClientRendererFunction; it adds nothing to Renderer itself.
 */
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Rendering
{
    public class JavaScriptRenderer : Renderer
    {
        public JavaScriptRenderer()
        {
        }
    }
}
