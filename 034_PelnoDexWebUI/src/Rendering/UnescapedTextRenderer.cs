/*
 * Formats like Renderer using the current culture, but does not escape the result for JavaScript.
 */
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    public class UnescapedTextRenderer : TextRenderer
    {
        public override string Renderize(object obj)
        {
            string resultado = Format == null ? "{0}" : string.Format(CultureInfo.CurrentCulture, "{{0:{0}}}", Format);
            // Null replaces the pattern with an empty string, so the result is "" rather than
            // null.
            if (obj == null) {
                resultado = "";
            }
            return string.Format(CultureInfo.CurrentCulture, resultado, obj);
        }
    }
}
