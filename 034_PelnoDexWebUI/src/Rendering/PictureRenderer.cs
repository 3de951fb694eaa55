/*
 * Renders stored image bytes as an inline div. The bytes are unzipped with CompressUtils and
 * Base64-encoded into a PNG data URI, which becomes the div's background. The div is sized by
 * ImageWidth and ImageHeight, which default to 70 by 60.
 */
using System;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class PictureRenderer : Renderer
    {
        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public PictureRenderer(int width = 70, int heigth = 60)
        {
            ImageWidth = width;
            ImageHeight = heigth;
        }

        public override string Renderize(object obj)
        {
            var image = "data:image/png;base64," + Convert.ToBase64String(CompressUtils.UnZipToBytes(obj as Byte[]));
            return string.Format("<div class=\\'{0}\\' style=\\'float: left; margin-right: 5px; background: url({0}) no-repeat !important; width: {1}px; height: {2}px; \\'></div>", image, ImageWidth, ImageHeight);
        }
    }
}
