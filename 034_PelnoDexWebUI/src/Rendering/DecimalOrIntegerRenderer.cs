/*
 * Renders numbers with thousands grouping and up to four optional decimals, so whole numbers show
 * no decimal part.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class DecimalOrIntegerRenderer : TextRenderer
    {
        public DecimalOrIntegerRenderer(string format = null)
        {
            Format = format ?? "###,###,###,###,##0.####";
        }

        public override string ClientRendererFunction()
        {
            return "rendererDecimalOrInteger";
        }
    }
}
