/*
 * Image helpers. One scales a stream's image to a given height and keeps its aspect ratio. The
 * other renders text as a QR code and returns it as a GIF data URI that can be used directly in
 * HTML.
 */
using System;
using System.Drawing;
using System.IO;
using ZXing;
using ZXing.Common;

namespace PelnoDex.Web.Util
{
    /// <summary>
    /// Classe para tratamento de imagens.
    /// </summary>
    public static class ImageUtils
    {
        #region Methods

        /// <summary>
        /// Método para redimensionar imagens mantendo a proporção.
        /// </summary>
        /// <param name="imageStream">Stream da imagem.</param>
        /// <param name="resizeHeight">Nova altura da imagem.</param>
        public static System.Drawing.Image ResizeImage(Stream imageStream, Int32 resizeHeight)
        {
            using (System.Drawing.Image imagem = System.Drawing.Image.FromStream(imageStream))
            {
                #region Variaveis

                int oldHeight = imagem.Height; // A altura é fixa
                int oldWidth = imagem.Width;
                int newHeight = resizeHeight;
                // Width follows the height ratio with integer division. For example, 800x600 at
                // height 300 gives 300*800/600 = 400.
                int newWidth = (newHeight * oldWidth) / oldHeight;

                #endregion Variaveis

                // The thumbnail is a separate image, so it outlives the disposed source. The
                // caller must dispose it and still owns the stream.
                return imagem.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero);
            }
        }
        public static string GerarQRCode(int width, int height, string text)
        {
            var barcodeWriter = new BarcodeWriter();
            // Margin 0 lets the code fill the requested size with no added border.
            barcodeWriter.Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 0
            };

            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            using (Bitmap imgTemp = new Bitmap(barcodeWriter.Write(text)))
            {
                using (var ms = new MemoryStream())
                {
                    // The code is encoded as GIF in memory, then as base64 behind a data:image/gif
                    // prefix.
                    imgTemp.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                    var base64 = Convert.ToBase64String(ms.ToArray());
                    return "data:image/gif;base64," + base64;
                }
            }
        }

        #endregion
    }
}
