using Veltatec.Api.Shared.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Boleto.Client.Helpers
{
    /// <summary>
    /// Classe generica de acesso a API de Boletos.
    /// </summary>
    public static class StatusHelper
    {
        /// <summary>
        /// Verifica se a API de Boleto está alcançável.
        /// </summary>
        /// <param name="cancellationToken">Se deseja cancelar a operação antes de concluir.</param>
        /// <returns></returns>
        public static async Task<bool> Status(CancellationToken cancellationToken = default)
        {
            // The status check uses a different base path from the create calls, so the service
            // counts as reachable only if this endpoint answers the HEAD request.
            const string baseUrl = "https://app.boletoservice.example/hubdev/api";
            return await HttpClientUtils.HeadAsync(baseUrl, "status", cancellationToken);
        }
    }
}
