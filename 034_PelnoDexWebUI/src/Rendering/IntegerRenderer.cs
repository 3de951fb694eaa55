/*
 * Renders numbers with the Format "0" unless one is given, so 3.7 becomes "4".
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class IntegerRenderer: TextRenderer
    {
        public IntegerRenderer(string format = null)
        {
            this.Format = format != null ? format : "0";
        }
    }
}
