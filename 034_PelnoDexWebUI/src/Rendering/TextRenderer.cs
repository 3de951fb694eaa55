/*
 * A base for text renderers that adds nothing, so Format starts null and values use "{0}".
 */
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class TextRenderer : Renderer
    {
        public TextRenderer(): base()
        {
        }
    }
}
