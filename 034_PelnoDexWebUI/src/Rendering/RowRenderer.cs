/*
 * Adds no behaviour; it renders like the base Renderer with a null Format.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class RowRenderer : Renderer
    {
        public RowRenderer(): base()
        {
        }
    }
}
