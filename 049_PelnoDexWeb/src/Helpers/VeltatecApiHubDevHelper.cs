/*
 * Thin asynchronous pass-throughs to the HubDev WhatsApp helper. They create an instance, fetch
 * its QR code and send a text message, each keyed by CPF/CNPJ and instance identifier. The
 * cancellation token is forwarded unchanged, and each method returns the helper's result.
 */
using Veltatec.Api.HubDev.Client.Helpers;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoDex.Web.Helpers
{
    internal static class VeltatecApiHubDevHelper
    {
        public static async Task<string> CreateInstance(string cpfCnpj, string nome, string ide, CancellationToken cancellationToken = default)
        {
            return await WhatsAppHelper.CreateInstance(cpfCnpj, nome, ide, cancellationToken);
        }
        public static async Task<string> QrCodInstance(string cpfCnpj, string ide, CancellationToken cancellationToken = default)
        {
            return await WhatsAppHelper.QrCodInstance(cpfCnpj, ide, cancellationToken);
        }
        public static async Task<bool> SendText(string cpfCnpj, string ide, string numero, string texto, CancellationToken cancellationToken = default)
        {
            return await WhatsAppHelper.SendText(cpfCnpj, ide, numero, texto, cancellationToken);
        }
    }
}
