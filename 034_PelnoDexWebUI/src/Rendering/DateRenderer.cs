using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderer de data
    /// </summary>
    public class DateRenderer : TextRenderer
    {
        public DateRenderer(string format = null)
        {
            // Without a format, the short date pattern of the current culture at construction time
            // is stored.
            Format = format ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// Constrói nome do renderizador JavaScript.
        /// </summary>
        public override string ClientRendererFunction()
        {
            return "rendererDate";
        }
    }
}
