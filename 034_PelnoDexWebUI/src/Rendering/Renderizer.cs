/*
 * A static shortcut that renders a value with a new DoubleRenderer.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public static class Renderizer
    {
        public static string DoubleRenderize(object value)
        {
            return new DoubleRenderer().Renderize(value);
        }
    }
}
