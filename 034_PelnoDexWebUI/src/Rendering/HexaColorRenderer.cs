/*
 * Renders a colour value as a 17-pixel-high div whose background is that value; an empty value
 * falls back to EmptyRenderer.
 */
using System.Net;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class HexaColorRenderer : Renderer
    {
        public override string Renderize(object obj)
        {
            var objectRenderer = obj.ToString();
            if (string.IsNullOrEmpty(objectRenderer))
                return new EmptyRenderer().Renderize(obj);

            // The value is HTML-encoded for the style attribute, then escaped for the surrounding
            // JavaScript string.
            return string.Format("<div style=\\'background-color: {0} !important; height: 17px;\\'></div>", JavaScriptUtils.EscapeString(WebUtility.HtmlEncode(obj.ToString())));
        }
    }
}
