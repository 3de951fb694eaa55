
/*
 * Supplies a client renderer that forwards the six renderer arguments to rendererSyledText, adding
 * a primitive renderer function and a style string. PrimitiveRendererFn is inserted as a raw
 * JavaScript expression, while StyleText is wrapped in single quotes without escaping.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class StyledTextJavascriptRenderer : JavaScriptRenderer
    {
        public string StyleText { get; set; }

        public string PrimitiveRendererFn { get; set; }

        public StyledTextJavascriptRenderer(string primitiveRendererFn, string styleText)
        {
            this.StyleText = styleText;
            this.PrimitiveRendererFn = primitiveRendererFn;
        }

        public override string ClientRendererFunction()
        {
            return string.Format("((value, metadata, record, rowIndex, colIndex, store) => rendererSyledText(value, metadata, record, rowIndex, colIndex, store, {0}, '{1}'))",
                this.PrimitiveRendererFn, this.StyleText);
        }
    }
}
