/*
 * Builds a client-side renderer expression that forwards the six renderer arguments to
 * rendererImage, adding ImageClass as a quoted string and null as the inner renderer.
 */
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Rendering
{
    public class ImageJavaScriptRenderer : JavaScriptRenderer
    {
        public string ImageClass { get; set; }

        public ImageJavaScriptRenderer(string imageClass)
        {
            ImageClass = imageClass;
        }

        public override string ClientRendererFunction()
        {
            return string.Format("((value, metadata, record, rowIndex, colIndex, store) => rendererImage(value, metadata, record, rowIndex, colIndex, store, '{0}', null))",
                ImageClass);
        }

        /// <summary>
        /// A shortcut: GetInstance("icon") returns an expression ending in "store, 'icon', null))".
        /// </summary>
        public static string GetInstance(string imageClass)
        {
            return new ImageJavaScriptRenderer(imageClass).ClientRendererFunction();
        }
    }
}
