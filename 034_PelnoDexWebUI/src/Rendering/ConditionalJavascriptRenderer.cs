/*
 * Builds a client-side renderer expression that hands each cell to rendererConditional together
 * with three function names: a condition, one for true and one for false.
 */
namespace PelnoDex.Web.UI.Rendering
{
    public class ConditionalJavascriptRenderer : JavaScriptRenderer
    {
        public string TrueRendererFn;
        /// <summary>
        /// These defaults hold unless the two- or three-argument constructors replace them.
        /// </summary>
        public string ConditionRendererFn = "rendererGenericCondition";
        public string FalseRendererFn = "rendererNull";

        public ConditionalJavascriptRenderer(string trueRendererFn)
        {
            TrueRendererFn = trueRendererFn;
        }

        public ConditionalJavascriptRenderer(string trueRendererFn, string falseRendererFn)
          : this(trueRendererFn)
        {
            FalseRendererFn = falseRendererFn;
        }

        public ConditionalJavascriptRenderer(string trueRendererFn, string falseRendererFn, string conditionRendererFn)
            : this(trueRendererFn, falseRendererFn)
        {
            ConditionRendererFn = conditionRendererFn;
        }

        public override string ClientRendererFunction()
        {
            // The names are concatenated verbatim, so new
            // ConditionalJavascriptRenderer("rendererDate") ends with rendererGenericCondition,
            // rendererDate, rendererNull)).
            return "((value, metadata, record, rowIndex, colIndex, store) => rendererConditional(value, metadata, record, rowIndex, colIndex, store, " + ConditionRendererFn + ", " + TrueRendererFn + ", " + FalseRendererFn + "))";
        }
    }
}
