/*
 * Wraps PixHelper calls, building each request from the company CNPJ and the bank account's Pix
 * key and API identifiers. It creates charges, checks and waits for payment, and refunds charges
 * directly. A form-bound refund flow first asks for supervisor authorization for the whole batch.
 * It then refunds each charge in a background task, reports each success through a callback, and
 * raises one combined exception listing the charges that failed.
 */
using Veltatec.Api.Pix.Client.Arguments;
using Veltatec.Api.Pix.Client.Exceptions;
using Veltatec.Api.Pix.Client.Helpers;
using Veltatec.Api.Pix.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Enums;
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
    internal static class VeltatecApiPixHelper
    {
        /// <summary>
        /// Read from AppConfig on every access, so each request uses the current company CNPJ.
        /// </summary>
        private static string Cnpj => AppConfig.Empresa.Cnpj;

        /// <summary>
        /// Creates a Pix charge for the given amount and note on the account's Pix API credentials.
        /// </summary>
        public static async Task<GeraCobrancaResult> GerarCobranca(FinanceiroContaBancariaVO contaPix, decimal valor, string obs, CancellationToken cancellationToken = default)
        {
            var args = new GeraCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientPixApi,
                IdeAccount = contaPix.IdeAccountPixApi,
                Valor = valor,
                Obs = obs,
            };

            return await PixHelper.GerarCobranca(args, cancellationToken);
        }

        /// <summary>
        /// Queries a charge by its IdePix on the same account credentials that created it.
        /// </summary>
        public static async Task<ConsultaCobrancaResult> ConsultarCobranca(FinanceiroContaBancariaVO contaPix, string idePix, CancellationToken cancellationToken = default)
        {
            var args = new ConsultaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientPixApi,
                IdeAccount = contaPix.IdeAccountPixApi,
                IdePix = idePix,
            };

            return await PixHelper.ConsultarCobranca(args, cancellationToken);
        }

        /// <summary>
        /// Asynchronous single refund, used by the batch overload below through RunTask.
        /// </summary>
        public static async Task EstornarCobranca(FinanceiroContaBancariaVO contaPix, string idePix, decimal valorDevolvido, CancellationToken cancellationToken = default)
        {
            var args = new EstornaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientPixApi,
                IdeAccount = contaPix.IdeAccountPixApi,
                IdePix = idePix,
                ValorDevolvido = valorDevolvido,
            };

            await PixHelper.EstornarCobranca(args, cancellationToken);
        }

        /// <summary>
        /// If supervisor authorization is refused, the attempt is logged and
        /// OperationCanceledException is thrown before any refund runs. After authorization, each
        /// charge is refunded on its own: a failure is logged and collected while the loop goes on,
        /// so one error does not stop the others.
        /// </summary>
        public static void EstornarCobranca(Form owner, double operacaoId, IList<EstornaCobrancaBusinessArgs> estornaCobrancaArgsList, Action<EstornaCobrancaBusinessArgs> onCobrancaEstornada, double opacity = 0.5)
        {
            var extra = new StringBuilder();

            if (estornaCobrancaArgsList.Count == 1)
                extra.AppendFormat("Pagamento com Pix a ser estornado:{0}", NewLine(2));
            else
                extra.AppendFormat("Pagamentos com Pix a serem estornados:{0}", NewLine(2));

            foreach (var args in estornaCobrancaArgsList)
            {
                extra.AppendFormat("* {0} - Valor: {1}{2}", args.IdePix, FormaterUtils.FormatCurrency(args.ValorDevolvido), NewLine(1));
            }

            // Authorization runs on the owner form's thread through InvokeIfRequired. The text
            // built above lists each IdePix and amount for the supervisor.
            if (!owner.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "Estorno de Cobrança de Pix", extra.ToString(), SupervisorCredencialEnum.ManutencaoOperacaoPix, MessageExtraIcon.Error)))
            {
                LogHelper.GravarLogOperadorTask($"Abortou tentativa de estorno de cobrança de Pix operação '{operacaoId}'.");
                throw new OperationCanceledException();
            }

            var errors = new StringBuilder();
            foreach (var args in estornaCobrancaArgsList)
            {
                try
                {
                    var msgOnProgress = "Estornando Cobrança de Pix (" + args.IdePix + " - " + FormaterUtils.FormatCurrency(args.ValorDevolvido) + ")";
                    RunTask(owner, msgOnProgress, () => EstornarCobranca(args.ContaPix, args.IdePix, args.ValorDevolvido), opacity);
                    LogHelper.GravarLogOperadorTask($"Estornou cobrança de Pix '{args.IdePix}' operação '{operacaoId}'.");
                    // Runs only after a refund completes without error, so a caller can record
                    // which charges were refunded even if the method throws afterwards.
                    onCobrancaEstornada?.Invoke(args);
                }
                catch (Exception ex)
                {
                    LogHelper.GravarLogTask(ex, MethodBase.GetCurrentMethod(), $"Falha ao estornar cobrança de Pix '{args.IdePix}' operação '{operacaoId}'.");
                    errors.AppendFormat("Pagamento: {0}:{1}{2}{3}", FormaterUtils.FormatCurrency(args.ValorDevolvido), NewLine(1), ExceptionUtils.GetMessages(ex), NewLine(2));
                }
            }

            // Raised once after all attempts, listing only the failed amounts and error messages
            // and telling the operator to refund them through the bank's phone app.
            if (errors.Length > 0)
            {
                throw new CobrancaPixException($"Falha ao estornar cobrança(s) de Pix:{NewLine(2)}{errors}{NewLine(2)}Favor estornar via App do banco no celular.");
            }
        }

        /// <summary>
        /// Builds the same query arguments as ConsultarCobranca and hands waiting to PixHelper. The
        /// result or exception arrives through the callback, and cancellation is controlled by the
        /// token.
        /// </summary>
        public static void AguardarPagamentoCobranca(FinanceiroContaBancariaVO contaPix, string idePix, Action<ConsultaCobrancaResult, Exception> onPagamentoCobrancaCompleted, CancellationToken cancellationToken)
        {
            var args = new ConsultaCobrancaArgs(Cnpj)
            {
                PixKey = contaPix.ChavePixApi,
                IdeClient = contaPix.IdeClientPixApi,
                IdeAccount = contaPix.IdeAccountPixApi,
                IdePix = idePix,
            };

            PixHelper.AguardarPagamentoCobranca(args, onPagamentoCobrancaCompleted, cancellationToken);
        }

        /// <summary>
        /// Builds operator text listing charges to refund manually, with singular or plural wording
        /// chosen by the list count.
        /// </summary>
        public static string GetCobrancasExtornarViaAppMsg(IList<EstornaCobrancaBusinessArgs> estornaCobrancaArgsList)
        {
            var extra = new StringBuilder();

            if (estornaCobrancaArgsList.Count == 1)
                extra.Append("Pagamento com Pix a ser estornado ");
            else
                extra.Append("Pagamentos com Pix a serem estornados ");

            extra.AppendFormat("via App do banco no celular:{0}", NewLine(2));

            foreach (var args in estornaCobrancaArgsList)
            {
                extra.AppendFormat("* {0} - Valor: {1}{2}", args.IdePix, FormaterUtils.FormatCurrency(args.ValorDevolvido), NewLine(1));
            }

            return extra.ToString();
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Forwards to BackgroundWorkerHelper.RunTask so each refund shows a progress message over
        /// the owner window.
        /// </summary>
        private static void RunTask(IWin32Window owner, string msg, Func<Task> function, double opacity = 0.5) => BackgroundWorkerHelper.RunTask(owner, msg, function, opacity);
    }
}
