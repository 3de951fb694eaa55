/*
 * Renders the account's Pix QR payload with ImageUtils.GerarQRCode, then reads the image back with
 * ZXing. This proves the image has the requested width and carries exactly the payload.
 */
using System;
using System.Drawing;
using System.IO;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Util;
using Xunit;
using ZXing;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The Pix charge's QR image that FrmRecebimentoPix shows for the bank account's Pix code.
    /// </summary>
    public class PixTests
    {
        [Fact]
        public void QrCodeDaContaPixLeOCodigoDaConta()
        {
            var contaPix = new FinanceiroContaBancariaVO
            {
                ChavePix = "12345678909",
                ChavePixQrCode = "00020126330014BR.GOV.BCB.PIX0111123456789095204000053039865802BR5913EMPRESA TESTE6009SAO PAULO62070503***6304ABCD"
            };

            // The result is a data URI holding a base64 GIF, ready for an image's src.
            string src = ImageUtils.GerarQRCode(200, 200, contaPix.ChavePixQrCode);

            Assert.StartsWith("data:image/gif;base64,", src);
            // The prefix is cut off and the rest decoded as base64 into the GIF's bytes.
            byte[] gif = Convert.FromBase64String(src.Substring("data:image/gif;base64,".Length));
            using (var imagem = new Bitmap(new MemoryStream(gif)))
            {
                Assert.Equal(200, imagem.Width);
                // Decode returns null when it finds no code, so an unreadable image fails on
                // .Text.
                Assert.Equal(contaPix.ChavePixQrCode, new BarcodeReader().Decode(imagem).Text);
            }
        }
    }
}
