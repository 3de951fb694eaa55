/*
 * Decorates another renderer with an image div. Renderize emits a div styled by ImageClass, Float
 * and ImageStyle, then appends the inner Renderer's output. ClientRendererFunction emits the
 * client-side equivalent: it calls rendererImage and passes the inner renderer's client function
 * as the last argument.
 */
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Enum;

namespace PelnoDex.Web.UI.Rendering
{
    public class ImageRenderer : Renderer
    {
        public Renderer Renderer { get; set; }

        public string ImageClass { get; set; }

        public string ImageStyle { get; set; }

        public FloatEnum Float { get; set; }

        public ImageRenderer()
        {
            ImageClass = "";
            ImageStyle = "";
            Renderer = new Renderer();
        }

        /// <summary>
        /// Float defaults to Left, its zero value, so the div gets "float: left" unless Float is
        /// set; ImageStyle is appended as is after margin-right.
        /// </summary>
        public override string Renderize(object obj)
        {
            return string.Format("<div class=\\'{0}\\' style=\\'float: {3}; margin-left: 0px; margin-right: 5px;{2}\\'></div>{1}",
                ImageClass, Renderer.Renderize(obj), ImageStyle, EnumUtils.Description(Float));
        }

        /// <summary>
        /// The inner renderer's client expression is spliced in as raw JavaScript, not as a quoted
        /// string.
        /// </summary>
        public override string ClientRendererFunction()
        {
            return "((value, metadata, record, rowIndex, colIndex, store) => rendererImage(value, metadata, record, rowIndex, colIndex, store, '" + ImageClass + "', " + this.Renderer?.ClientRendererFunction() + "))";
        }
    }
}
