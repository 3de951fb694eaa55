/*
 * Wraps the name of an existing client function as a renderer expression.
 */
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Rendering
{
    public class JavascriptByFunctionRenderer: JavaScriptRenderer
    {
        public string Function { get; set; }

        public JavascriptByFunctionRenderer(string function)
        {
            this.Function = function;
        }

        /// <summary>
        /// Function "fmt" gives "((value, ..., store) =&gt; fmt(value, ..., store))", which passes
        /// all six arguments on unchanged.
        /// </summary>
        public override string ClientRendererFunction()
        {
            return string.Format("((value, metadata, record, rowIndex, colIndex, store) => {0}(value, metadata, record, rowIndex, colIndex, store))", Function);
        }
    }
}
