/*
 * A text renderer whose Format is the empty string, which gives the pattern "{0:}".
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class EmptyRenderer: TextRenderer
    {
        public EmptyRenderer()
        {
            this.Format = "";
        }
    }
}
