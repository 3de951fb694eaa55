/*
 * Registers boletos and creates clients and wallets by posting requests to a remote boleto API,
 * then turns each reply into a result or an exception. Each public method builds an anonymous
 * request, sends it through PostJsonAsync under one fixed base address, and reads the reply as
 * OprSysResp. Only RegistrarBoleto calls ChecarStatus first. A null reply or a status other than 1
 * becomes an InvalidOperationException, with the message built by a local Msg function.
 */
using Veltatec.Api.Boleto.Client.Arguments;
using Veltatec.Api.Boleto.Client.Exceptions;
using Veltatec.Api.Boleto.Client.Models;
using Veltatec.Api.Boleto.Client.Results;
using Veltatec.Api.Shared.Helpers;
using Veltatec.Api.Shared.Utils;
using Veltatec.Base.Utils;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.Boleto.Client.Helpers
{
    /// <summary>
    /// Classe generica de acesso a API de Boletos.
    /// </summary>
    public static class BoletoHelper
    {
        /// <summary>
        /// Registra um boleto.
        /// </summary>
        /// <param name="args">Argumentos</param>
        /// <param name="cancellationToken">Se deseja cancelar a operação antes de concluir.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static async Task<RegistraBoletoResult> RegistrarBoleto(RegistraBoletoArs args, CancellationToken cancellationToken = default)
        {
            // The reachability check runs before anything is serialized, so an unreachable API
            // throws BoletoException and nothing is posted.
            await ChecarStatus(cancellationToken);

            // Cnpj and IdeClient are JsonIgnore'd in RegistraBoletoArs, so they are sent only in
            // the outer request fields, not inside the encoded JSON.
            var json = SerializationUtils.ObjectToJson(args);
            var jsonBase64 = ConvertibleUtils.EncodeToBase64(json);

            // The field names match OprSysReq (cpfCnpj, ideClient, json), with the serialized
            // arguments carried as a base64 string.
            var req = new { cpfCnpj = args.Cnpj, ideClient = args.IdeClient, json = jsonBase64 };
            var resp = await PostJsonAsync<OprSysResp>("createBoleto", req, cancellationToken);

            if (resp is null)
            {
                throw new InvalidOperationException(Msg("Resposta inválida."));
            }

            // status is int?, so a missing status also fails this test, and the message then uses
            // descricao, which may be null.
            if (resp.status != 1)
            {
                throw new InvalidOperationException(Msg(resp.descricao));
            }

            // Msg is declared after the checks but can still be called from them, because it is a
            // local function that captures args. It builds a header, a blank line, the formatted
            // amount, optional document number and nosso número lines when they are non-empty,
            // another blank line, and the reason.
            string Msg(string motivo)
            {
                var sb = new StringBuilder("Falha ao registrar boleto.");
                sb.AppendFormat("{0}* Valor: {1}", NewLine(2), FormaterUtils.FormatCurrency(args.Valor, 2));

                if (!string.IsNullOrEmpty(args.NumeroDocumento))
                {
                    sb.AppendFormat("{0}* Nr. Documento: {1}", NewLine(), args.NumeroDocumento);
                }

                if (!string.IsNullOrEmpty(args.NossoNumero))
                {
                    sb.AppendFormat("{0}* Nosso Número: {1}", NewLine(), args.NossoNumero);
                }

                sb.AppendFormat("{0}{1}", NewLine(2), motivo);
                return sb.ToString();
            }

            // Only status is checked, so any of these copied fields may be null; the reply's pdf
            // and statusAPI are not carried into the result.
            return new RegistraBoletoResult
            {
                IdeCarteira = resp.ideCarteira,
                IdeBoleto = resp.ideBoleto,
                NossoNumero = resp.nossoNumero,
                CodigoBarras = resp.codigoBarras,
                LinhaDigitavel = resp.linhaDigitavel,
                QrCode = resp.qrCode,
                CopiaCola = resp.copiaCola
            };
        }

        /// <summary>
        /// Criar um novo client.
        /// </summary>
        /// <param name="args">Argumentos</param>
        /// <param name="cancellationToken">Se deseja cancelar a operação antes de concluir.</param>
        /// <returns>Id do client</returns>
        public static async Task<string> CriarClient(CriaClientArgs args, CancellationToken cancellationToken = default)
        {
            // Only the document number is sent, and no reachability check is made before posting.
            var req = new { cpfCnpj = args.Cnpj };
            var resp = await PostJsonAsync<OprSysResp>("createClient", req, cancellationToken);

            if (resp is null)
            {
                throw new InvalidOperationException(Msg("Resposta inválida."));
            }

            if (resp.status != 1)
            {
                throw new InvalidOperationException(Msg(resp.descricao));
            }

            // A successful status without a client id is still treated as a failure, so callers
            // always get a non-empty id back.
            if (string.IsNullOrEmpty(resp.ideClient))
            {
                throw new InvalidOperationException(Msg("Resposta não retornou IdeClient."));
            }

            return resp.ideClient;

            string Msg(string motivo) => $"Falha ao criar client.{NewLine(2)}{motivo}";
        }

        /// <summary>
        /// Criar uma nova carteira para o client informado.
        /// </summary>
        /// <param name="args">Argumentos</param>
        /// <param name="cancellationToken">Se deseja cancelar a operação antes de concluir.</param>
        /// <returns>Id da carteira</returns>
        public static async Task<string> CriarCarteira(CriaCarteiraArgs args, CancellationToken cancellationToken = default)
        {
            // In CriaCarteiraArgs, IdeClient is not JsonIgnore'd, so it is sent both inside the
            // encoded JSON and in the outer ideClient field.
            var json = SerializationUtils.ObjectToJson(args);
            var jsonBase64 = ConvertibleUtils.EncodeToBase64(json);

            var req = new { cpfCnpj = args.Cnpj, ideClient = args.IdeClient, json = jsonBase64 };
            var resp = await PostJsonAsync<OprSysResp>("createCarteira", req, cancellationToken);

            if (resp is null)
            {
                throw new InvalidOperationException(Msg("Resposta inválida."));
            }

            if (resp.status != 1)
            {
                throw new InvalidOperationException(Msg(resp.descricao));
            }

            // As with client creation, success requires a non-empty wallet id in the reply.
            if (string.IsNullOrEmpty(resp.ideCarteira))
            {
                throw new InvalidOperationException(Msg("Resposta não retornou IdeCarteira."));
            }

            return resp.ideCarteira;

            string Msg(string motivo) => $"Falha ao criar carteira.{NewLine(2)}{motivo}";
        }

        /// <summary>
        /// The class constraint lets the reply be null, which is why every caller tests for null
        /// before reading status.
        /// </summary>
        private static async Task<T> PostJsonAsync<T>(string resource, object obj, CancellationToken cancellationToken = default)
            where T : class
        {
            const string baseUrl = "https://app.boletoservice.example/apiboleto/api";
            return await HttpClientUtils.PostJsonAsync<T>(baseUrl, resource, obj, cancellationToken: cancellationToken);
        }

        private static async Task ChecarStatus(CancellationToken cancellationToken = default)
        {
            var status = await StatusHelper.Status(cancellationToken);
            if (!status)
            {
                // The status helper's false result is turned into a BoletoException, unlike the
                // InvalidOperationException used for reply failures.
                throw new BoletoException("Veltatec Boleto API não está alcançável.");
            }
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
