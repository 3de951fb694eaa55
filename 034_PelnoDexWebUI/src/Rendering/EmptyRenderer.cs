/*
 * Renders every value, null included, as an empty string.
 */
using System;

namespace PelnoDex.Web.UI.Rendering
{
    public class EmptyRenderer : TextRenderer
    {
        /// <summary>
        /// <see cref="Renderer"/>
        /// </summary>
        public override String Renderize(Object obj)
        {
            return "";
        }
    }
}
