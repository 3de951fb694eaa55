namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    /// Renderer que chama uma função de renderização customizada enviada no construtor.
    /// </summary>
    public class CustomFnJavaScriptRenderer : PrimitiveJavaScriptRenderer
    {
        public string RendererFn { get; set; }

        public CustomFnJavaScriptRenderer(string rendererFn)
        {
            RendererFn = rendererFn;
        }

        public override string ClientRendererFunction()
        {
            // A null function name becomes an empty string, never null.
            return RendererFn ?? "";
        }
    }
}
