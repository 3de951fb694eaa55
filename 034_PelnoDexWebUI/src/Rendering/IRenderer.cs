/*
 * Renderers produce server-side text, a single-quoted form of it, and a client-side function
 * expression.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public interface IRenderer
    {
        string Renderize(object obj);

        string Encapsulate(object obj);

        string ClientRendererFunction();
    }
}
