/*
 * Calls the PIX API client to create, query, await and refund charges for the configured company
 * CNPJ, taking the PIX key and the client and account identifiers from a bank-account record. The
 * async calls first check that the API is reachable and throw CobrancaPixException when it is not.
 * The batch refund overload demands supervisor authentication, then refunds each charge in turn
 * under a progress message, logs each outcome and collects failures into one exception raised
 * after every charge has been tried. A separate helper builds the text telling the operator which
 * payments to refund in the bank app.
 */
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Helpers;
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Forms.Seguranca;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    internal static class VeltatecPixApiClientHelper
    {
        /// <summary>
        /// Read from AppConfig on every access, so each call uses the company CNPJ configured at
        /// that moment.
        /// </summary>
        private static string Cnpj => AppConfig.Empresa.Cnpj;

        /// <summary>
        /// Turns a false status from the client into CobrancaPixException, so callers stop before
        /// any request is built.
        /// </summary>
        private static async Task ChecStatus()
        {
            bool status = await ClientHelper.Status();

            if (!status)
            {
                throw new CobrancaPixException("Veltatec PIX API não está alcançável.");
            }
        }

        public static async Task<GeraCobrancaResult> GerarCobranca(FinanceiroContaBancariaVO contaPix,
                                                                   decimal valor,
                                                                   string obs,
                                                                   CancellationToken cancellationToken = default)
        {
            // The reachability check runs before the arguments are built; an unreachable API fails
            // here with CobrancaPixException.
            await ChecStatus();

            // Every request carries the company CNPJ in the constructor plus the account's PIX
            // key, client and account identifiers.
            GeraCobrancaArgs args = new GeraCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientApi,
                IdeAccount = contaPix.IdeAccountApi,
                Valor = valor,
                Obs = obs
            };

            return await ClientHelper.GerarCobranca(args, cancellationToken);
        }

        public static async Task<ConsultaCobrancaResult> ConsultarCobranca(FinanceiroContaBancariaVO contaPix,
                                                                           String idePix,
                                                                           CancellationToken cancellationToken = default)
        {
            await ChecStatus();

            // Same account fields as charge creation, with the charge identified by idePix.
            ConsultaCobrancaArgs args = new ConsultaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientApi,
                IdeAccount = contaPix.IdeAccountApi,
                IdePix = idePix
            };

            return await ClientHelper.ConsultarCobranca(args, cancellationToken);
        }

        public static async Task EstornarCobranca(FinanceiroContaBancariaVO contaPix,
                                                  String idePix,
                                                  decimal valorDevolvido,
                                                  CancellationToken cancellationToken = default)
        {
            await ChecStatus();

            // The refunded amount travels with the charge identifier, so the same charge can be
            // refunded for a value other than its original one.
            EstornaCobrancaArgs args = new EstornaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientApi,
                IdeAccount = contaPix.IdeAccountApi,
                IdePix = idePix,
                ValorDevolvido = valorDevolvido
            };

            await ClientHelper.EstornarCobranca(args, cancellationToken);
        }

        /// <summary>
        /// Synchronous batch refund; operacaoId is used only in log entries and messages.
        /// </summary>
        public static void EstornarCobranca(Form owner,
                                            double operacaoId,
                                            IList<EstornaCobrancaBusinessArgs> estornaCobrancaArgsList,
                                            Action<EstornaCobrancaBusinessArgs> onCobrancaEstornada,
                                            double opacity = 0.5)
        {
            StringBuilder extra = new StringBuilder();

            // Picks the singular or plural heading; an empty list gets the plural heading, still
            // asks for authentication, and then refunds nothing without error.
            if (estornaCobrancaArgsList.Count == 1)
            {
                extra.AppendFormat("Pagamento com PIX a ser estornado:{0}", NewLine(2));
            }
            else
            {
                extra.AppendFormat("Pagamentos com PIX a serem estornados:{0}", NewLine(2));
            }

            foreach (EstornaCobrancaBusinessArgs estornaCobrancaArgs in estornaCobrancaArgsList)
            {
                extra.AppendFormat("* {0} - Valor: {1}{2}", estornaCobrancaArgs.IdePix, FormaterUtils.FormatCurrency(estornaCobrancaArgs.ValorDevolvido), NewLine(1));
            }

            // The supervisor must authenticate with the PIX maintenance credential, seeing the
            // list of charges and amounts built above, before any refund is attempted.
            bool isAuthenticated = owner.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form,
                                                                                                          "Estorno de Cobrança de PIX",
                                                                                                          extra.ToString(),
                                                                                                          SupervisorCredencialEnum.ManutencaoOperacaoPix,
                                                                                                          MessageExtraIcon.Error,
                                                                                                          true));

            if (!isAuthenticated)
            {
                LogHelper.GravarLogOperadorTask($"Abortou tentativa de estorno de cobrança de PIX operação '{operacaoId}'.");

                // A refused authentication is logged and ends the call with
                // OperationCanceledException, so no charge is touched.
                throw new OperationCanceledException();
            }

            StringBuilder errors = new StringBuilder();

            foreach (EstornaCobrancaBusinessArgs estornaCobrancaArgs in estornaCobrancaArgsList)
            {
                // Each refund has its own try block, so one failure does not stop the remaining
                // charges.
                try
                {
                    string msg = "Estornando Cobrança de PIX (" + estornaCobrancaArgs.IdePix + " - " + FormaterUtils.FormatCurrency(estornaCobrancaArgs.ValorDevolvido) + ")";

                    // The lambda calls the async overload, so the reachability check is repeated
                    // for every charge.
                    RunTask(owner, msg, () => EstornarCobranca(estornaCobrancaArgs.ContaPix, estornaCobrancaArgs.IdePix, estornaCobrancaArgs.ValorDevolvido), opacity);

                    LogHelper.GravarLogOperadorTask($"Estornou cobrança de PIX '{estornaCobrancaArgs.IdePix}' operação '{operacaoId}'.");

                    // The callback fires only after a successful refund has been logged, letting
                    // the caller record each charge as it is refunded.
                    onCobrancaEstornada?.Invoke(estornaCobrancaArgs);
                }
                catch (Exception ex)
                {
                    LogHelper.GravarLogTask(ex, MethodBase.GetCurrentMethod(), $"Falha ao estornar cobrança de PIX '{estornaCobrancaArgs.IdePix}' operação '{operacaoId}'.");

                    // Each failure adds its amount and the exception's messages to the summary;
                    // the log entry above holds the full exception.
                    errors.AppendFormat("Pagamento: {0}:{1}{2}{3}", FormaterUtils.FormatCurrency(estornaCobrancaArgs.ValorDevolvido), NewLine(1), ExceptionUtils.GetMessages(ex), NewLine(2));
                }
            }

            // Raised only after every charge was attempted: with three charges where the second
            // fails, the callback runs for the first and third, then this exception lists the
            // second.
            bool isError = errors.Length > 0;

            if (isError)
            {
                throw new CobrancaPixException($"Falha ao estornar cobrança(s) de PIX:{NewLine(2)}{errors}{NewLine(2)}Favor estornar via App do banco no celular.");
            }
        }

        public static void AguardarPagamentoCobranca(FinanceiroContaBancariaVO contaPix,
                                                     string idePix,
                                                     Action<ConsultaCobrancaResult, Exception> onPagamentoCobrancaCompleted,
                                                     CancellationToken cancellationToken)
        {
            TaskUtils.Run(ChecStatus);

            ConsultaCobrancaArgs args = new ConsultaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientApi,
                IdeAccount = contaPix.IdeAccountApi,
                IdePix = idePix
            };

            // The outcome arrives through the callback as a result or an exception, and
            // cancellationToken stops the wait.
            ClientHelper.AguardarPagamentoCobranca(args, onPagamentoCobrancaCompleted, cancellationToken);
        }

        /// <summary>
        /// Builds the same bulleted identifier and amount list shown in the authentication prompt,
        /// under a heading that points the operator to the bank app.
        /// </summary>
        public static string GetCobrancasExtornarViaAppMsg(IList<EstornaCobrancaBusinessArgs> estornaCobrancaArgsList)
        {
            StringBuilder extra = new StringBuilder();

            if (estornaCobrancaArgsList.Count == 1)
            {
                extra.Append("Pagamento com Pix a ser estornado ");
            }
            else
            {
                extra.Append("Pagamentos com Pix a serem estornados ");
            }

            extra.AppendFormat("via App do banco no celular:{0}", NewLine(2));

            foreach (EstornaCobrancaBusinessArgs estornaCobrancaArgs in estornaCobrancaArgsList)
            {
                extra.AppendFormat("* {0} - Valor: {1}{2}", estornaCobrancaArgs.IdePix, FormaterUtils.FormatCurrency(estornaCobrancaArgs.ValorDevolvido), NewLine(1));
            }

            return extra.ToString();
        }

        /// <summary>
        /// Delegates to StringUtils; NewLine(2) gives the blank line used after each heading.
        /// </summary>
        static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Overload for tasks without a result, used by the batch refund to run each charge under
        /// its progress message.
        /// </summary>
        private static void RunTask(IWin32Window owner, string msg, Func<Task> function, double opacity = 0.5) => BackgroundWorkerHelper.RunTask(owner, msg, function, opacity);
    }
}
