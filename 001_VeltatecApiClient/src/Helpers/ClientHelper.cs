/*
 * Wraps calls to the two Veltatec API services. Customer and boleto lookups go through GetAsync,
 * which returns a success flag with the deserialized body instead of throwing. ConfigEmpresa sends
 * its data through PostAsync, which throws on failure. GetFinenceiroPendenteClienteInfo builds on
 * ChecarFinenceiroCliente to turn overdue boletos into display text. Each request creates and
 * disposes its own HttpClient, so no connection state is shared between calls.
 */
using Veltatec.Api.Client.Consts;
using Veltatec.Api.Client.Dtos.Cliente;
using Veltatec.Api.Client.Dtos.Empresa;
using Veltatec.Api.Client.Dtos.Financeiro;
using Veltatec.Api.Shared.Utils;
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Client.Helpers
{
    public static class ClientHelper
    {
        /// <summary>
        /// Checa o Cadastro do Cliente
        /// </summary>
        /// <param name="cpfCnpj"></param>
        /// <returns></returns>
        public async static Task<(bool isSuccessful, IList<ClienteDto> clientes)> ChecarCadastroCliente(string cpfCnpj)
        {            
            // The conditional call keeps a null document null, so a null value and one that ends
            // up empty both take the early return without any request.
            cpfCnpj = cpfCnpj?.OnlyNumericChars();
            if (string.IsNullOrEmpty(cpfCnpj))
            {
                // Success with an empty array, whereas a successful request that finds nothing
                // yields a null list from GetAsync, so callers must handle both shapes.
                return (true, new ClienteDto[] { });
            }

            var queryResult = await GetAsync<IList<ClienteDto>>(Urls.VELTATEC_API, $"cadclientes/CpfCnpj={cpfCnpj}");
            return queryResult;
        }

        /// <summary>
        /// Checa os Boletos do Cliente
        /// </summary>
        /// <param name="empresa"></param>
        /// <param name="cpfCnpj"></param>
        /// <returns></returns>
        public async static Task<(bool isSuccessful, IList<BoletoDto> boletos)> ChecarFinenceiroCliente(int empresa, string cpfCnpj)
        {
            cpfCnpj = cpfCnpj?.OnlyNumericChars();
            if (empresa == 0 || string.IsNullOrEmpty(cpfCnpj))
            {
                return (true, new BoletoDto[] { });
            }

            // Region, route and client are fixed at zero and the document is appended directly
            // after the findAll marker, so only the company and the document change the query.
            var queryResult = await GetAsync<IList<BoletoDto>>(Urls.VELTATEC_API, $"oprfinanceiroclientesboletos/cEmpresa={empresa},cRegiao=0,cRota=0,cCliente=0,findAll=[<<TODOS>>]{cpfCnpj}");
            return queryResult;
        }

        /// <summary>
        /// Formata as Informações do Financeiro do Cliente
        /// </summary>
        /// <param name="empresa"></param>
        /// <param name="cpfCnpj"></param>
        /// <returns></returns>
        public async static Task<string> GetFinenceiroPendenteClienteInfo(int empresa, string cpfCnpj)
        {
            cpfCnpj = cpfCnpj?.OnlyNumericChars();
            if (empresa == 0 || string.IsNullOrEmpty(cpfCnpj))
            {
                return null;
            }

            var (isSuccessful, boletos) = await ChecarFinenceiroCliente(empresa, cpfCnpj);
            string info = null;

            // A failed request or a null or empty list leaves info null; the null-conditional
            // Count comparison is false when boletos is null.
            if (isSuccessful && boletos?.Count > 0)
            {
                // Keeps boletos due today or earlier, compared against the date part of now, and
                // sorts them oldest first; for example, one due last week is listed before one due
                // yesterday, and one due tomorrow is dropped.
                var boletosOrdenados = boletos.Where(b => b.DataVencimento.Value <= DateTime.Now.Date).OrderBy(b => b.DataVencimento).ToArray();
                if (boletosOrdenados.Length > 0)
                {
                    var builder = new StringBuilder();
                    builder.AppendLine("Boleto(s) Pendente(s):");
                    builder.AppendLine("");
                    foreach (var boleto in boletosOrdenados)
                    {
                        builder.AppendLine("Nr: " + boleto.NossoNumero + " - Vencimento: " + FormaterUtils.FormatDate(boleto.DataVencimento) + " - Valor: " + FormaterUtils.FormatNumber(boleto.Valor, 2, 0, true));
                    }
                    info = builder.ToString();
                }
            }
            return info;
        }

        /// <summary>
        /// Configura a Empresa na NFE
        /// </summary>
        /// <param name="empresa"></param>
        /// <returns></returns>
        public async static Task ConfigEmpresa(EmpresaDto empresa)
        {
            if (empresa == null)
            {
                throw new ArgumentNullException(nameof(empresa));
            }
            // Failures surface as a WebException raised by PostAsync; nothing is returned on
            // success.
            await PostAsync(Urls.VELTATEC_NFE_API, "ConfigEmpresa", empresa);
        }

        /// <summary>
        /// Requisição GET na API
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="urlBase"></param>
        /// <param name="resource"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async static Task<(bool, T)> GetAsync<T>(string urlBase, string resource, CancellationToken cancellationToken = new CancellationToken())
            where T : class
        {
            string contentString = string.Empty;
            bool isSuccessful;
            using (var client = new HttpClient())
            {
                // Five-second limit per request; a timeout throws inside the try and is reported
                // as an unsuccessful result.
                client.Timeout = TimeSpan.FromSeconds(5);
                // The base address goes through ApiUrlUtils.Resolve before the resource path is
                // combined onto it.
                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);
                try
                {
                    using (HttpResponseMessage response = (await client.GetAsync(requestUri, cancellationToken)))
                    {
                        isSuccessful = response.IsSuccessStatusCode;
                        if (isSuccessful)
                        {
                            using (var content = response.Content)
                            {
                                contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception, including network errors, timeouts and cancellation, is
                    // swallowed and turned into false, so transport problems never reach the
                    // caller.
                    isSuccessful = false;
                }
            }
            if (!isSuccessful)
            {
                return (isSuccessful, null);
            }
            // An empty body or a bare empty JSON array counts as success with no data, so callers
            // get true with a null value rather than an empty collection.
            if (contentString.Length == 0 || contentString == "[]")
            {
                return (isSuccessful, null);
            }
            // Deserialization runs outside the try block, so a body that does not match T throws
            // to the caller.
            var obj = JsonConvert.DeserializeObject<T>(contentString);
            return (isSuccessful, obj);
        }

        /// <summary>
        /// Requisição POST na API
        /// </summary>
        /// <param name="urlBase"></param>
        /// <param name="resource"></param>
        /// <param name="obj"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async static Task PostAsync(string urlBase, string resource, object obj, CancellationToken cancellationToken = new CancellationToken())
        {
            var json = JsonConvert.SerializeObject(obj);
            // No timeout is set here, unlike in GetAsync, so the HttpClient default applies.
            using (var client = new HttpClient())
            {
                var requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);
                var buffer = Encoding.UTF8.GetBytes(json);
                using (var byteArrayContent = new ByteArrayContent(buffer))
                {
                    // The JSON is sent as UTF-8 bytes with this content type.
                    byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    try
                    {
                        using (var response = (await client.PostAsync(requestUri, byteArrayContent, cancellationToken)))
                        {
                            // Turns a non-success status into an exception so it reaches the same
                            // catch as transport errors.
                            response.EnsureSuccessStatusCode();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure is rethrown as a WebException whose message starts with an
                        // API label followed by the text from ExceptionUtils, keeping the original
                        // as the inner exception.
                        var messages = new StringBuilder("Veltatec API:" + StringUtils.NewLine(1));
                        messages.AppendLine(ExceptionUtils.GetMessages(ex));
                        throw new WebException(messages.ToString(), ex);
                    }
                }
            }
        }
    }
}
