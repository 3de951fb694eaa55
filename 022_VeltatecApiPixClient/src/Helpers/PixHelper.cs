/*
 * Wraps the remote Pix service in static async calls. The three charge operations follow one path:
 * check reachability through StatusHelper, fill an OprSysReq, post it to a named resource, then
 * reject a null reply or any status other than 1. Each rejection throws an
 * InvalidOperationException whose message a Falha helper builds from the args and the reply's
 * descricao. Amounts go out as two-decimal en-US strings and come back through ToNumber.
 * AguardarPagamentoCobranca polls ConsultarCobranca until a payment appears, while CriarClient and
 * CriarAccount skip the reachability check.
 */
using Veltatec.Base.Utils;
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Exceptions;
using Veltatec.Api.Pix.Client.Models;
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Api.Shared.Helpers;
using Veltatec.Api.Shared.Utils;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Pix.Client.Helpers
{
    public static class PixHelper
    {
        /// <summary>
        /// Returns the charge's identifier and QR code; a reply with status 1 but an empty qrCode
        /// is still treated as a failure.
        /// </summary>
        public static async Task<GeraCobrancaResult> GerarCobranca(GeraCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            await ChecarStatus(cancellationToken);

            var req = new OprSysReq
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                valor = args.Valor.FormatNumber(),
                obs = args.Obs
            };

            var resp = await PostJsonAsync<OprSysResp>("createcob", req, cancellationToken);

            if (resp == null) throw new InvalidOperationException(args.FalhaCobranca("Resposta inválida."));
            // A missing status counts as 0, so only an explicit 1 passes; a null descricao leaves
            // the reason blank in the message.
            if ((resp.status ?? 0) != 1) throw new InvalidOperationException(args.FalhaCobranca(resp.descricao));
            if (string.IsNullOrEmpty(resp.qrCode)) throw new InvalidOperationException(args.FalhaCobranca($"Resposta '{resp.idePix}' não retornou QR Code."));

            return new GeraCobrancaResult
            {
                IdePix = resp.idePix,
                QrCode = resp.qrCode,
            };
        }

        /// <summary>
        /// Requires nothing beyond status 1, so an unpaid charge comes back normally with ValorPago
        /// 0.
        /// </summary>
        public static async Task<ConsultaCobrancaResult> ConsultarCobranca(ConsultaCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            await ChecarStatus(cancellationToken);

            var req = new OprSysReq
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                idePix = args.IdePix
            };

            var resp = await PostJsonAsync<OprSysResp>("statuscob", req, cancellationToken);

            if (resp == null) throw new InvalidOperationException(args.FalhaConsulta("Resposta inválida."));
            if ((resp.status ?? 0) != 1) throw new InvalidOperationException(args.FalhaConsulta(resp.descricao));

            // ValorPago becomes 0 when valorPago is null or empty, and that 0 is how the poller
            // recognises an unpaid charge.
            return new ConsultaCobrancaResult
            {
                EndToEndId = resp.endToEndId,
                ValorPago = resp.valorPago.ToNumber()
            };
        }

        /// <summary>
        /// Requests a refund of ValorDevolvido and throws unless the reply reports a returned
        /// amount equal to the amount paid.
        /// </summary>
        public static async Task EstornarCobranca(EstornaCobrancaArgs args, CancellationToken cancellationToken = default)
        {
            await ChecarStatus(cancellationToken);

            var req = new OprSysReq
            {
                cpfCnpj = args.Cnpj,
                pixKey = args.PixKey,
                ideClient = args.IdeClient,
                ideAccount = args.IdeAccount,
                idePix = args.IdePix,
                valor = args.ValorDevolvido.FormatNumber()
            };

            var resp = await PostJsonAsync<OprSysResp>("devolcob", req, cancellationToken);

            if (resp == null) throw new InvalidOperationException(args.FalhaEstorno("Resposta inválida."));
            if ((resp.status ?? 0) != 1) throw new InvalidOperationException(args.FalhaEstorno(resp.descricao));

            var valorPago = resp.valorPago.ToNumber();
            var valorDevol = resp.valorDevol.ToNumber();

            // The requested amount plays no part in this check: with valorPago "10.00" and
            // valorDevol "4.00" the call throws even though status was 1, while two missing values
            // compare as 0 = 0 and pass.
            if (valorDevol != valorPago) throw new InvalidOperationException(args.FalhaEstorno($"Valor devolvido ({valorDevol.FormatCurrency(2)}) está diferente do valor pago ({valorPago.FormatCurrency(2)})."));
        }

        /// <summary>
        /// Returns at once and reports later through the callback: (result, null) once a positive
        /// ValorPago is seen, or (null, exception) on failure or cancellation. Each round runs the
        /// reachability check and one query, and an unpaid round calls this method again for the
        /// next round.
        /// </summary>
        public static void AguardarPagamentoCobranca(ConsultaCobrancaArgs args, Action<ConsultaCobrancaResult, Exception> onPagamentoCobrancaCompleted, CancellationToken cancellationToken)
        {
            // This check runs on its own and does not gate the query below, which makes its own
            // check inside ConsultarCobranca.
            TaskUtils.Run(new Func<Task>(() => ChecarStatus(cancellationToken)));

            TaskUtils.RunContinueWith<ConsultaCobrancaResult>(async () =>
            {
                var resp = await ConsultarCobranca(args, cancellationToken);

                if (resp.ValorPago == 0)
                {
                    // Throwing here makes the async task canceled, and the continuation turns that
                    // into a TaskCanceledException for the callback.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The delay does not watch the token, so a cancellation during the wait is
                    // only seen on the next round's query.
                    await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);
                }

                return resp;
            }, result =>
            {
                try
                {
                    // Every failure path, this cancellation included, reaches the callback through
                    // the catch below instead of escaping.
                    if (result.IsCanceled) throw new TaskCanceledException("Operação cancelada pelo usuário.");
                    if (result.IsFaulted) throw result.Exception;

                    var resultado = result.Result;

                    if (resultado.ValorPago > 0)
                    {
                        onPagamentoCobrancaCompleted?.Invoke(resultado, null);
                    }
                    else
                    {
                        // Starts the next round; the three-second wait already happened inside the
                        // task, so rounds are about three seconds plus request time apart.
                        AguardarPagamentoCobranca(args, onPagamentoCobrancaCompleted, cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    onPagamentoCobrancaCompleted?.Invoke(null, ex);
                }
            });
        }

        /// <summary>
        /// Creates a client for the Cnpj and returns its ideClient, which must be non-empty; only
        /// cpfCnpj is sent, with no reachability check first.
        /// </summary>
        public static async Task<string> CriarClient(CriaClientArgs args, CancellationToken cancellationToken = default)
        {
            var req = new
            {
                cpfCnpj = args.Cnpj
            };

            var resp = await PostJsonAsync<OprSysResp>("createclient", req, cancellationToken);

            if (resp == null) throw new InvalidOperationException(CriarClientFalha("Resposta inválida."));
            if ((resp.status ?? 0) != 1) throw new InvalidOperationException(CriarClientFalha(resp.descricao));
            if (string.IsNullOrEmpty(resp.ideClient)) throw new InvalidOperationException(CriarClientFalha("Resposta não retornou IdeClient."));

            return resp.ideClient;
        }

        /// <summary>
        /// Serializes the whole args object to JSON, Base64-encodes it and sends it as the json
        /// field beside cpfCnpj and ideClient. Returns the new ideAccount, which must be non-empty.
        /// </summary>
        public static async Task<string> CriarAccount(CriaAccountArgs args, CancellationToken cancellationToken = default)
        {
            var json = args.ObjectToJson();

            var jsonBase64 = json.EncodeToBase64();

            var req = new
            {
                cpfCnpj = args.Cnpj,
                ideClient = args.IdeClient,
                json = jsonBase64
            };

            var resp = await PostJsonAsync<OprSysResp>("createaccount", req, cancellationToken);

            if (resp == null) throw new InvalidOperationException(CriarAccountFalha("Resposta inválida."));
            if ((resp.status ?? 0) != 1) throw new InvalidOperationException(CriarAccountFalha(resp.descricao));
            if (string.IsNullOrEmpty(resp.ideAccount)) throw new InvalidOperationException(CriarAccountFalha("Resposta não retornou IdeAccount."));

            return resp.ideAccount;
        }

        /// <summary>
        /// Every request goes through here to one fixed base address, and callers treat a null
        /// result as an invalid response.
        /// </summary>
        private static async Task<T> PostJsonAsync<T>(string resource, object obj, CancellationToken cancellationToken = default) where T : class
        {
            return await HttpClientUtils.PostJsonAsync<T>("https://app.pixservice.example/pixapi/api", resource, obj, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Throws instead of returning false, so callers go on only when the status call reports
        /// the service reachable.
        /// </summary>
        private static async Task ChecarStatus(CancellationToken cancellationToken = default)
        {
            var status = await StatusHelper.Status(cancellationToken);
            if (!status) throw new CobrancaPixException("Veltatec PIX API não está alcançável.");
        }

        /// <summary>
        /// The culture is fixed, so the separator is a dot on any machine: 1234.5m gives "1234.50",
        /// and further digits are rounded to two.
        /// </summary>
        private static string FormatNumber(this decimal valor)
        {
            return string.Format(CultureUtils.EN_US, "{0:0.00}", valor);
        }

        /// <summary>
        /// Null or empty text becomes 0 instead of failing, and other text is parsed with the same
        /// en-US culture used for sending.
        /// </summary>
        private static decimal ToNumber(this string valor)
        {
            return string.IsNullOrEmpty(valor)
                ? 0
                : valor.ToDecimal(CultureUtils.EN_US);
        }

        private static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        /// <summary>
        /// Message layout: header, gap, amount as currency, the Obs line only when present, another
        /// gap, then the reason.
        /// </summary>
        private static string FalhaCobranca(this GeraCobrancaArgs args, string motivo)
        {
            var sb = new StringBuilder("Falha ao efetuar cobrança PIX.");
            sb.AppendFormat("{0}* Valor: {1}", NewLine(2), args.Valor.FormatCurrency(2));
            if (!string.IsNullOrEmpty(args.Obs)) sb.AppendFormat("{0}* Obs: {1}", NewLine(1), args.Obs);
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as FalhaCobranca, but the charge is named by IdePix.
        /// </summary>
        private static string FalhaConsulta(this ConsultaCobrancaArgs args, string motivo)
        {
            var sb = new StringBuilder("Falha ao efetuar consulta de cobrança PIX.");
            sb.AppendFormat("{0}* IdePix: {1}", NewLine(2), args.IdePix);
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        private static string FalhaEstorno(this EstornaCobrancaArgs args, string motivo)
        {
            var sb = new StringBuilder("Falha ao efetuar estorno de cobrança PIX.");
            sb.AppendFormat("{0}* IdePix: {1}", NewLine(2), args.IdePix);
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        /// <summary>
        /// Client and account failures carry no argument details, only the header and the reason.
        /// </summary>
        private static string CriarClientFalha(string motivo)
        {
            return $"Falha ao criar client.{NewLine(2)}{motivo}";
        }

        private static string CriarAccountFalha(string motivo)
        {
            return $"Falha ao criar account.{NewLine(2)}{motivo}";
        }
    }
}
