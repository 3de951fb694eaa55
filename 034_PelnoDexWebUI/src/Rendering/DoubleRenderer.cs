/*
 * Renders numbers with thousands grouping and exactly two decimals, using the base class's
 * RENDERER_DOUBLE client function.
 */
using System;

namespace PelnoDex.Web.UI.Rendering
{
    public class DoubleRenderer : TextRenderer
    {
        public DoubleRenderer(string format = null)
        {
            Format = format ?? "###,###,###,###,##0.00";
        }

        public override String ClientRendererFunction()
        {
            return RENDERER_DOUBLE;
        }
    }
}
