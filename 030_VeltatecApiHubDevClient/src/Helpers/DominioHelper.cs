/*
 * Posts a compressed, Base64-encoded XML file to the "SendXML" endpoint. On success it returns the
 * submission id and the processed flag from the reply. A null reply or a false status becomes an
 * InvalidOperationException whose message names the CPF/CNPJ and the file.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Api.HubDev.Client.Models.WhatsApp;
using Veltatec.Base.Utils;

namespace Veltatec.Api.HubDev.Client.Helpers
{
    public static class DominioHelper
    {
        public static async Task<(string idSendXML, bool isProcessado)> SendXml(string cpfCnpj,  string integrationKey, string nameFile, string xml, string idSend, bool boxeFile, CancellationToken cancellationToken = default)
        {
            // The integration key goes out under the name chaveIntegracao. boxeFile is sent as the
            // string "true" or "false". A null xml leaves fileBase64 null rather than throwing.
            var req = new
            {
                cpfCnpj = cpfCnpj,
                chaveIntegracao = integrationKey ,
                idSend = idSend,
                nameFile = nameFile,
                fileBase64 = xml?.ZipToBase64String(),
                boxeFile = boxeFile.ToString().ToLower()
            };
            
            var response = await HubDevHttpClientUtils.PostJsonAsync<ResponseAPI>("SendXML", req, cancellationToken);
            if (response is null)
            {
                throw new InvalidOperationException(GetMessageError("Resposta inválida."));
            } 
            
            if(!response.status)
            {
                throw new InvalidOperationException(GetMessageError(response.erro));
            }
            
            return (response.idSendXML, response.isProcessado);
            
            // This local function captures cpfCnpj and nameFile, so every error message repeats
            // them. The reason comes after a blank gap and is left out when empty.
            string GetMessageError(string motivo)
            {
                var e = new StringBuilder("Falha ao enviar XML para o Domínio API.");
                e.AppendFormat("{0}* CPF/CNPJ: {1}", StringUtils.NewLine(2), cpfCnpj.FormatCpfCnpj());
                e.AppendFormat("{0}* Arquivo XML: {1}", StringUtils.NewLine(1), nameFile);
                if (!string.IsNullOrEmpty(motivo))
                {
                    e.AppendFormat("{0}{1}", StringUtils.NewLine(2), motivo);
                }
                
                return e.ToString();
            }
        }
    }
}
