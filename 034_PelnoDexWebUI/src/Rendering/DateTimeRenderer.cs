/*
 * Defaults Format to the current culture's short date and short time patterns joined by a spaced
 * dash, and names rendererDateTime for the client.
 */
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderer de dateTime
    /// </summary>
    public class DateTimeRenderer : TextRenderer
    {
        public DateTimeRenderer(string format = null)
        {
            // The culture is read once, at construction; under pt-BR this gives dd/MM/yyyy -
            // HH:mm.
            Format = format ??
                     (string.Format("{0} - {1}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                                    CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern));
        }

        /// <summary>
        /// Constrói nome do renderizador JavaScript.
        /// </summary>
        public override string ClientRendererFunction()
        {
            return "rendererDateTime";
        }
    }
}
