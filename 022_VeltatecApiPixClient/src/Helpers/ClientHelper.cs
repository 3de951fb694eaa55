using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Consts;
using Veltatec.Api.Pix.Client.Models;
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Api.Shared.Utils;
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Pix.Client.Helpers
{
    /// <summary>
    /// Classe <see cref="ClientHelper"/> destinada a prover as operações da api <see cref="Urls.VELTATEC_PIX_API"/>.
    /// </summary>
    public static class ClientHelper
    {
        /// <summary>
        /// Verifica a disponibilidade da api.
        /// </summary>
        /// <returns>Retorna o resultado da operação.</returns>
        public async static Task<bool> Status()
        {
            // Availability is probed on the hub-dev base, not on the base the charge operations
            // post to, so a true result says nothing about that other host.
            return await HeadAsync(Urls.VELTATEC_HUB_DEV_API, "status");
        }

        /// <summary>
        /// Efetua a cobrança <see cref="GeraCobrancaArgs.Resource"/> PIX.
        /// Endpoint: <see cref="Urls.VELTATEC_PIX_API"/>
        /// </summary>
        /// <param name="args">Argumentos da cobrança.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        /// <returns>Retorna o resultado da cobrança.</returns>
        public async static Task<GeraCobrancaResult> GerarCobranca(GeraCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            // Valor is sent as text with two decimals and a dot separator, so 12.5m goes out as
            // "12.50" whatever the machine culture is.
            var req = new OprSysReq()
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                valor = args.Valor.FormatNumber(),
                obs = args.Obs
            };

            // PostAsync yields null when the body is empty, which is why the null check comes
            // before any field is read.
            var resp = await PostAsync<OprSysResp>(Urls.VELTATEC_PIX_API, args.Resource, req, cancellationToken);
            if (resp == null)
                throw new InvalidOperationException(NewMessage("Resposta inválida."));

            // Only status 1 counts as success; any other value, including a missing one read as 0,
            // throws with the service's descricao.
            if (resp.status != 1)
                throw new InvalidOperationException(NewMessage(resp.descricao));

            // A charge without a QR code cannot be paid, so it is rejected even when status
            // reports success.
            if (string.IsNullOrEmpty(resp.qrCode))
                throw new InvalidOperationException(NewMessage($"Resposta '{resp.idePix}' não retornou QR Code."));

            return new GeraCobrancaResult()
            {
                IdePix = resp.idePix,
                QrCode = resp.qrCode,
            };

            // Builds the error text from the request values, so the caller sees the amount and
            // note of the charge that failed.
            string NewMessage(string motivo)
            {
                var message = new StringBuilder("Falha ao efetuar cobrança PIX.");
                message.AppendFormat("{0}* Valor: {1}", NewLine(2), args.Valor.FormatCurrency());
                if (!string.IsNullOrEmpty(args.Obs))
                    message.AppendFormat("{0}* Obs: {1}", NewLine(1), args.Obs);
                message.AppendFormat("{0}{1}", NewLine(2), motivo);
                return message.ToString();
            }
        }

        /// <summary>
        /// Efetua a consulta <see cref="ConsultaCobrancaArgs.Resource"/> da cobrança PIX.
        /// Endpoint: <see cref="Urls.VELTATEC_PIX_API"/>
        /// </summary>
        /// <param name="args">Argumentos da cobrança.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        /// <returns>Retorna o resultado da consulta da cobrança.</returns>
        public async static Task<ConsultaCobrancaResult> ConsultarCobranca(ConsultaCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            OprSysReq req = new OprSysReq()
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                idePix = args.IdePix,
            };

            var resp = await PostAsync<OprSysResp>(Urls.VELTATEC_PIX_API, args.Resource, req, cancellationToken);
            if (resp == null)
                throw new InvalidOperationException(NewMessage("Resposta inválida."));

            if (resp.status != 1)
                throw new InvalidOperationException(NewMessage(resp.descricao));

            // An empty or missing valorPago becomes 0, which the polling loop reads as "not paid
            // yet".
            return new ConsultaCobrancaResult()
            {
                EndToEndId = resp.endToEndId,
                ValorPago = resp.valorPago.ToNumber()
            };

            string NewMessage(string motivo)
            {
                var message = new StringBuilder("Falha ao efetuar consulta de cobrança PIX.");
                message.AppendFormat("{0}* IdePix: {1}", NewLine(2), args.IdePix);
                message.AppendFormat("{0}{1}", NewLine(2), motivo);
                return message.ToString();
            }
        }

        /// <summary>
        /// Efetua o estorno <see cref="EstornaCobrancaArgs.Resource"/> da cobrança PIX.
        /// </summary>
        /// <param name="args">Argumentos da cobrança.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        public async static Task EstornarCobranca(EstornaCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            OprSysReq req = new OprSysReq()
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                idePix = args.IdePix,
                valor = args.ValorDevolvido.FormatNumber()
            };

            var resp = await PostAsync<OprSysResp>(Urls.VELTATEC_PIX_API, args.Resource, req, cancellationToken);
            if (resp == null)
                throw new InvalidOperationException(NewMessage("Resposta inválida."));

            if (resp.status != 1)
                throw new InvalidOperationException(NewMessage(resp.descricao));

            // A refund only counts as successful when the refunded amount equals the amount paid;
            // a partial refund throws even with status 1.
            decimal valorPago = resp.valorPago.ToNumber();
            decimal valorDevol = resp.valorDevol.ToNumber();
            if (valorDevol != valorPago)
                throw new InvalidOperationException(NewMessage($"Valor devolvido ({valorDevol.FormatCurrency()}) está diferente do valor pago ({valorPago.FormatCurrency()})."));

            string NewMessage(string motivo)
            {
                var message = new StringBuilder("Falha ao efetuar estorno de cobrança PIX.");
                message.AppendFormat("{0}* IdePix: {1}", NewLine(2), args.IdePix);
                message.AppendFormat("{0}{1}", NewLine(2), motivo);
                return message.ToString();
            }
        }

        /// <summary>
        /// Efetua o aguardo do pagamento da cobrança PIX de forma assincrona.
        /// </summary>
        /// <param name="args">Argumentos da cobrança.</param>
        /// <param name="onPagamentoCobrancaCompleted">Ação de retorno.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        public static void AguardarPagamentoCobranca(ConsultaCobrancaArgs args,
                                                     Action<ConsultaCobrancaResult, Exception> onPagamentoCobrancaCompleted,
                                                     CancellationToken cancellationToken)
        {
            // Each round queries once and, if nothing is paid, waits 3 seconds before finishing,
            // so a new query starts at most every 3 seconds or so.
            TaskUtils.RunContinueWith(async () =>
            {
                var resp = await ConsultarCobranca(args, cancellationToken);
                if (resp.ValorPago == 0)
                {
                    // Cancellation is checked only before the wait; the delay itself is not given
                    // the token, so a cancel during it is seen on the next round's query.
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(TimeSpan.FromSeconds(3))
                        .ConfigureAwait(false);
                }

                return resp;
            }, result =>
            {
                try
                {
                    // A cancelled round ends the polling by handing a TaskCanceledException to the
                    // callback, never a result.
                    if (result.IsCanceled)
                        throw new TaskCanceledException("Operação cancelada pelo usuário.");

                    // Faults from the query, such as a WebException from PostAsync or a failed
                    // status, stop the polling and reach the callback as the exception.
                    if (result.IsFaulted)
                        throw result.Exception;

                    var resp = result.Result;
                    // A paid amount above zero ends the loop; otherwise the method calls itself to
                    // start another round with the same arguments and token.
                    if (resp.ValorPago > 0)
                        onPagamentoCobrancaCompleted?.Invoke(resp, default);
                    else
                        AguardarPagamentoCobranca(args, onPagamentoCobrancaCompleted, cancellationToken);
                }
                catch (Exception ex)
                {
                    // The callback gets either a result or an exception, never both; with a null
                    // callback the outcome is dropped silently.
                    onPagamentoCobrancaCompleted?.Invoke(default, ex);
                }
            });
        }

        /// <summary>
        /// Cria um cliente PIX.
        /// Endpoint: <see cref="Urls.VELTATEC_PIX_API"/>
        /// </summary>
        /// <param name="args">Argumentos de criação.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        /// <returns>Retorna o resultado da operação.</returns>
        public async static Task<string> CriarClient(CriaClientArgs args, CancellationToken cancellationToken = default)
        {
            // Only the document number is sent; the service returns the new client identifier.
            var req = new
            {
                cpfCnpj = args.Cnpj,
            };

            // The object itself goes to PostAsync, which serializes it to JSON once.
            string json = ObjectToJson(req);
            var resp = await PostAsync<OprSysResp>(Urls.VELTATEC_PIX_API, args.Resource, req, cancellationToken);
            if (resp == null)
                throw new InvalidOperationException(NewMessage("Resposta inválida."));

            if (resp.status != 1)
                throw new InvalidOperationException(NewMessage(resp.descricao));

            if (string.IsNullOrEmpty(resp.ideClient))
                throw new InvalidOperationException(NewMessage("Resposta não retornou IdeClient."));

            return resp.ideClient;

            string NewMessage(string motivo)
            {
                return "Falha ao criar client." + NewLine(2) + motivo;
            }
        }

        /// <summary>
        /// Cria uma conta PIX.
        /// Endpoint: <see cref="Urls.VELTATEC_PIX_API"/>
        /// </summary>
        /// <param name="args">Argumentos de criação.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        /// <returns>Retorna o resultado da operação.</returns>
        public async static Task<string> CriarAccount(CriaAccountArgs args, CancellationToken cancellationToken = default)
        {
            // The full args, resource included, are serialized and sent Base64-encoded inside
            // jsonConta, while Cnpj and IdeClient also go as plain fields.
            string json = ObjectToJson(args);
            string jsonBase64 = json.EncodeToBase64();

            var req = new
            {
                cpfCnpj = args.Cnpj,
                ideClient = args.IdeClient,
                jsonConta = jsonBase64
            };

            json = ObjectToJson(req);
            var resp = await PostAsync<OprSysResp>(Urls.VELTATEC_PIX_API, args.Resource, req, cancellationToken);
            if (resp == null)
                throw new InvalidOperationException(NewMessage("Resposta inválida."));

            if (resp.status != 1)
                throw new InvalidOperationException(NewMessage(resp.descricao));

            if (string.IsNullOrEmpty(resp.ideAccount))
                throw new InvalidOperationException(NewMessage("Resposta não retornou IdeAccount."));

            return resp.ideAccount;

            string NewMessage(string motivo)
            {
                return "Falha ao criar account." + NewLine(2) + motivo;
            }
        }

        #region MÉTODOS PRIVADOS

        /// <summary>
        /// Efetua uma requisição por meio do método <see cref="HttpMethod.Head"/>.
        /// </summary>
        /// <param name="urlBase">Url base.</param>
        /// <param name="resource">Recurso da operação.</param>
        /// <param name="timeout">Tempo para Timeout.</param>
        /// <returns>Retorna o resultado da operação.</returns>
        private async static Task<bool> HeadAsync(string urlBase, string resource, int timeout = 2)
        {
            using (var client = new HttpClient())
            {
                // Timeout is in seconds, 2 by default, so a slow host is reported as unavailable.
                client.Timeout = TimeSpan.FromSeconds(timeout);
                string requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);

                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Head, requestUri))
                    using (var response = await client.SendAsync(request))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Efetua uma requisição por meio do método <see cref="HttpMethod.Post"/>.
        /// </summary>
        /// <typeparam name="T">Tipo a ser convertido.</typeparam>
        /// <param name="urlBase">Url base.</param>
        /// <param name="resource">Recurso da operação.</param>
        /// <param name="obj">Objeto super.</param>
        /// <param name="cancellationToken">Token de cancelamento.</param>
        /// <returns>Retorna o resultado das operações.</returns>
        private static async Task<T> PostAsync<T>(string urlBase, string resource, object obj, CancellationToken cancellationToken = default)
            where T : class
        {
            string contentString = string.Empty;
            string json = ObjectToJson(obj);
            
            // The request JSON, which may hold keys and certificate data, is logged only when a
            // debugger is attached.
            if (Debugger.IsAttached)
                Debugger.Log(1, MethodInfo.GetCurrentMethod().Name, json);
            
            // No timeout is set, so the HttpClient default applies and only the token cuts a call
            // short.
            using (var client = new HttpClient())
            {
                string requestUri = UriUtils.CombineUris(ApiUrlUtils.Resolve(urlBase), resource);

                var buffer = Encoding.UTF8.GetBytes(json);
                using (var byteArrayContent = new ByteArrayContent(buffer))
                {
                    byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    try
                    {
                        using (var response = await client.PostAsync(requestUri, byteArrayContent, cancellationToken))
                        {
                            // A non-success status throws here and is wrapped below, so callers
                            // never see the body of an error response.
                            response.EnsureSuccessStatusCode();
                            using (var content = response.Content)
                                contentString = await content.ReadAsStringAsync()
                                    .ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        var messages = new StringBuilder($"Veltatec API:{NewLine()}");
                        messages.AppendLine(ExceptionUtils.GetMessages(ex));
                        // Every failure, including a cancel through the token, leaves as a
                        // WebException, with the original exception kept as the inner one.
                        throw new WebException(messages.ToString(), ex);
                    }
                }
            }

            return JsonToObject<T>(contentString);
        }

        /// <summary>
        /// Efetua a converção do Json <paramref name="contentString"/> em objeto super.
        /// </summary>
        /// <typeparam name="T">Tipo do objeto super.</typeparam>
        /// <param name="contentString">Json de entrada.</param>
        /// <returns>Retorna o objeto super com o tipo especificado.</returns>
        private static T JsonToObject<T>(string contentString)
        {
            // An empty body maps to null for reference types, and callers treat null as an invalid
            // response.
            if (string.IsNullOrEmpty(contentString))
                return default;

            return JsonConvert.DeserializeObject<T>(contentString);
        }

        /// <summary>
        /// Efetua a conversão do objeto <paramref name="obj"/> em Json.
        /// </summary>
        /// <param name="obj">Objeto super.</param>
        /// <returns>Retorna um json.</returns>
        private static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Formata um número em string.
        /// </summary>
        /// <param name="valor">Valor a ser formatado.</param>
        /// <returns>Retorna um valor formatado.</returns>
        private static string FormatNumber(this decimal valor) => string.Format(CultureUtils.EN_US, "{0:0.00}", valor);

        /// <summary>
        /// Converte uma string em valor numérico.
        /// </summary>
        /// <param name="valor">Valor a ser convertido.</param>
        /// <returns>Retorna um valor formatado.</returns>
        private static decimal ToNumber(this string valor)
        {
            // Null or empty is read as zero, not as an error.
            if (string.IsNullOrEmpty(valor))
                return 0;

            return valor.ToDecimal(CultureUtils.EN_US);
        }

        /// <summary>
        /// Retorna a quantidade informada de quebras de linha.
        /// </summary>
        /// <param name="total">Quantidade de quebras de linha.</param>
        /// <returns>Retorna as quebras de linha.</returns>
        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        #endregion
    }
}
