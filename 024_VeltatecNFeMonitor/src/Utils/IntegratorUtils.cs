/*
 * Helper calls that create the SEFAZ communication service, load the logo image from disk and
 * forward XML to DominioHelper.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Veltatec.Api.HubDev.Client.Helpers;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using System.Net.Http;

namespace Veltatec.NFe.Monitor.Utils
{
    internal static class IntegratorUtils
    {
        /// <summary>
        /// Factory failures are rethrown as InvalidOperationException with the original as the
        /// inner exception. If that exception reaches Main, it is logged as a warning.
        /// </summary>
        public static ISefazServico GetService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, string uf, bool isGravarNFeLog)
        {
            try
            {
                return SefazServicoFactory.CreateService(pacoteLiberacao, ambiente, uf, Directory.GetCurrentDirectory(), isGravarNFeLog);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Falha ao criar classe de comunicação com o serviço da SEFAZ: " + e.Message, e);
            }
        }

        /// <summary>
        /// The path is relative to the current directory. A missing file or any load failure
        /// returns an empty array rather than throwing, and a found image is re-encoded as JPEG.
        /// </summary>
        public static byte[] GetLogoMarca()
        {
            try
            {
                var file = new FileInfo(@"Imagens\ImgLogoNFCe.jpg");
                if (!file.Exists)
                {
                    return new byte[0];
                }

                using var img = Image.FromFile(file.FullName);
                using var ms = new MemoryStream();
                img.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
            catch
            {
                return new byte[0];
            }
        }

        public static async Task<(string Message, bool Success)> SendXmlDominio(string cpfCnpj, string integrationKey, string nameFile, string xml, string idSend, bool boxeFile)
        {
            // Passes no cancellation token, so the send cannot be cancelled from here.
            return await DominioHelper.SendXml(cpfCnpj, integrationKey, nameFile, xml, idSend, boxeFile, default(CancellationToken)).ConfigureAwait(false);
        }
    }
}
