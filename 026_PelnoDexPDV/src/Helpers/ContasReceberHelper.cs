/*
 * Static helpers that move accounts-receivable titles between the PDV and the Sistema Gestor, with
 * DataSyncHelper carrying every transfer. The receive methods first ask the Sistema Gestor to push
 * a client's titles, then read them back through FinanceiroContasReceberBusiness. The
 * ContasReceberMdl method either turns those open titles into models, or lists the titles settled
 * in the operator's open cash register. The send methods post or cancel title settlements, and the
 * Pix method either refunds Pix charges or only warns about them. No state is kept between calls,
 * but reads of open titles depend on a receive call made just before them.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace PelnoDex.PDV.Helpers
{
    public static class ContasReceberHelper
    {
        /// <summary>
        /// Asks the Sistema Gestor to send the client's titles and returns the count that
        /// DataSyncHelper.Receive reports, within the given timeout. The failure text is passed as
        /// a delegate, so String.Format runs only if DataSyncHelper invokes it.
        /// </summary>
        private static Int32 ReceiveContasReceber(Int32 timeout, Double clienteId)
        {
            return DataSyncHelper.Receive<Int32>(receive => receive.ReceberContasReceber(clienteId),
                                              timeout,
                                              () => String.Format("Falha ao obter contas à receber do cliente do '{0}' no Sistema Gestor", clienteId));
        }

        /// <summary>
        /// Returns true when there is no client to sync, or when at least one title was received.
        /// It returns false when the receive yields zero titles or throws, and it logs a warning in
        /// either case instead of throwing.
        /// </summary>
        public static Boolean ReceiveFinanceiroContasReceber(ClienteVO cliente)
        {
            // título em aberto/recálculo

            if (cliente?.Id == null)
                return true;

            var clienteId = cliente.Id.Value;
            // Titles settled locally but not yet exported only produce a warning here; the receive
            // still goes ahead.
            if (FinanceiroContasReceberBusiness.ContemTituloBaixadoNaoExportado(clienteId))
                LogHelper.GravarLogTask(MethodInfo.GetCurrentMethod(), "Falha ao enviar baixa de títulos para o Sistema Gestor.", SistemaLogTipoEnum.Atencao);

            var count = 0;
            try
            {
                // If this throws, count stays 0, so the check below also writes its generic
                // warning. A failed receive therefore leaves two log entries.
                count = ReceiveContasReceber(15000, clienteId);
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, "Falha ao obter títulos em aberto no Sistema Gestor.", SistemaLogTipoEnum.Atencao);
            }

            if (count == 0)
                LogHelper.GravarLogTask(MethodInfo.GetCurrentMethod(), "Falha ao obter títulos em aberto no Sistema Gestor.", SistemaLogTipoEnum.Atencao);

            // Worked example: 3 titles received gives true; an exception or 0 titles gives false.
            return count > 0;
        }

        /// <summary>
        /// Returns the client's open titles from the local store right after refreshing them from
        /// the Sistema Gestor. Unlike ReceiveFinanceiroContasReceber, it has no try/catch, so a
        /// failed receive reaches the caller as an exception.
        /// </summary>
        public static IList<FinanceiroContasReceberVW> ReceiveAndGetFinanceiroContasReceberCollection(ClienteVO cliente)
        {
            // título em aberto/recálculo

            if (cliente?.Id == null)
                return new FinanceiroContasReceberVW[0];

            var clienteId = cliente.Id.Value;
            // While any locally settled title is still unexported, this method returns an empty
            // list and does not receive or read, which is stricter than the Boolean variant.
            if (FinanceiroContasReceberBusiness.ContemTituloBaixadoNaoExportado(clienteId))
                return new FinanceiroContasReceberVW[0];

            // Uses a 5000 timeout, shorter than the 15000 used by the other receive paths in this
            // class.
            var count = ReceiveContasReceber(5000, clienteId);

            if (count == 0)
                return new FinanceiroContasReceberVW[0];

            // Runs only after a non-zero receive, so the local open-title query reads data that
            // was just refreshed.
            return FinanceiroContasReceberBusiness.GetTituloAbertoCollection(clienteId);
        }

        /// <summary>
        /// isAberto picks the source: true refreshes and reads the client's open titles, false
        /// reads the titles settled in the operator's current unclosed register opening. Both
        /// branches copy the rows into ContasReceberMdl arrays, and every early exit returns an
        /// empty array, never null.
        /// </summary>
        public static IList<ContasReceberMdl> ReceiveAndGetFinanceiroContasReceberMdlCollection(ClienteVO cliente,
                                                                                                OperadorVO operador,
                                                                                                Boolean isAberto)
        {

            // A null client or client Id yields an empty array before any branch runs.
            if (cliente == null || cliente.Id == null)
                return new ContasReceberMdl[0];

            var clienteId = cliente.Id.Value;
            if (isAberto)
            {
                // título em aberto/recálculo
                var count = ReceiveContasReceber(15000, clienteId);

                // This branch does not check for unexported settled titles, and exceptions from
                // the receive are not caught here.
                if (count == 0)
                    return new ContasReceberMdl[0];

                // The instance is used only so the lambdas below can name its properties when
                // building the column list.
                var contasReceberVW = new FinanceiroContasReceberVW();

                // The expression list picks the columns the query loads. A property left out of it
                // is not listed for loading and would need to be added here before the mapping
                // below reads it.
                var contasReceberList = FinanceiroContasReceberBusiness.GetTituloAbertoCollection(clienteId, ExpressionList.New(() => contasReceberVW.Id,
                                                                                                                                () => contasReceberVW.EmpresaId,
                                                                                                                                () => contasReceberVW.NumeroDocumento,
                                                                                                                                () => contasReceberVW.Emissao,
                                                                                                                                () => contasReceberVW.Vencimento,
                                                                                                                                () => contasReceberVW.DiasAtraso,
                                                                                                                                () => contasReceberVW.Valor,
                                                                                                                                () => contasReceberVW.ValorJuros,
                                                                                                                                () => contasReceberVW.ValorMulta,
                                                                                                                                () => contasReceberVW.ValorTotal,
                                                                                                                                () => contasReceberVW.PortadorId,
                                                                                                                                () => contasReceberVW.Observacoes,
                                                                                                                                () => contasReceberVW.Situacao,
                                                                                                                                () => contasReceberVW.Comprador));

                // The result has the same length and order as the query rows, so index i maps row
                // i straight to model i.
                var result = new ContasReceberMdl[contasReceberList.Count];
                for (int i = 0; i < contasReceberList.Count; i++)
                {
                    var contasReceberItem = contasReceberList[i];
                    // Situacao is an enum on the view and is stored as its Int32 value in the
                    // model.
                    result[i] = new ContasReceberMdl
                    {
                        Id = contasReceberItem.Id,
                        EmpresaId = contasReceberItem.EmpresaId,
                        NumeroDocumento = contasReceberItem.NumeroDocumento,
                        Emissao = contasReceberItem.Emissao,
                        Vencimento = contasReceberItem.Vencimento,
                        DiasAtraso = contasReceberItem.DiasAtraso,
                        Valor = contasReceberItem.Valor,
                        ValorJuros = contasReceberItem.ValorJuros,
                        ValorMulta = contasReceberItem.ValorMulta,
                        ValorTotal = contasReceberItem.ValorTotal,
                        PortadorId = contasReceberItem.PortadorId,
                        Observacoes = contasReceberItem.Observacoes,
                        Situacao = (Int32)contasReceberItem.Situacao,
                        Comprador = contasReceberItem.Comprador
                    };
                }

                return result;
            }
            else
            {
                // título baixado no PDV

                var abertura = new FinanceiroRegistradoraAberturaVO();

                // The new instance exists only so the lambda can name Id; the variable is then
                // replaced by the query result, which loads only that column.
                abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(operador, ExpressionList.New(() => abertura.Id));

                // With no unclosed opening for this operator, there is no register to scope
                // settled titles to, so the result is empty.
                if (abertura == null || abertura.Id == null)
                    return new ContasReceberMdl[0];

                var aberturaId = abertura.Id.Value;

                var contasReceberVW = new FinanceiroContasReceberBaixaVW();

                // This query takes the settled-title view limited to this client and this opening.
                // It adds payment date, operation Id, amount paid and cash payment amount to the
                // open-title columns.
                var contasReceberList = FinanceiroContasReceberBusiness.GetTituloBaixadoCollection(clienteId,
                                                                                                   aberturaId,
                                                                                                   ExpressionList.New(() => contasReceberVW.Id,
                                                                                                                      () => contasReceberVW.EmpresaId,
                                                                                                                      () => contasReceberVW.NumeroDocumento,
                                                                                                                      () => contasReceberVW.Emissao,
                                                                                                                      () => contasReceberVW.Vencimento,
                                                                                                                      () => contasReceberVW.Pagamento,
                                                                                                                      () => contasReceberVW.DiasAtraso,
                                                                                                                      () => contasReceberVW.Valor,
                                                                                                                      () => contasReceberVW.ValorJuros,
                                                                                                                      () => contasReceberVW.ValorMulta,
                                                                                                                      () => contasReceberVW.ValorTotal,
                                                                                                                      () => contasReceberVW.PortadorId,
                                                                                                                      () => contasReceberVW.Observacoes,
                                                                                                                      () => contasReceberVW.Situacao,
                                                                                                                      () => contasReceberVW.Comprador,
                                                                                                                      () => contasReceberVW.Operacao.Id,
                                                                                                                      () => contasReceberVW.ValorPago,
                                                                                                                      () => contasReceberVW.ValorPagamentoCaixa));

                var result = new ContasReceberMdl[contasReceberList.Count];
                for (int i = 0; i < contasReceberList.Count; i++)
                {
                    var contasReceberItem = contasReceberList[i];
                    // For settled titles the model's ValorTotal holds the amount paid (ValorPago),
                    // not the view's ValorTotal. OperacaoId is null when the row has no Operacao.
                    result[i] = new ContasReceberMdl
                    {
                        Id = contasReceberItem.Id,
                        EmpresaId = contasReceberItem.EmpresaId,
                        NumeroDocumento = contasReceberItem.NumeroDocumento,
                        Emissao = contasReceberItem.Emissao,
                        Vencimento = contasReceberItem.Vencimento,
                        DiasAtraso = contasReceberItem.DiasAtraso,
                        Valor = contasReceberItem.Valor,
                        ValorJuros = contasReceberItem.ValorJuros,
                        ValorMulta = contasReceberItem.ValorMulta,
                        ValorTotal = contasReceberItem.ValorPago,
                        PortadorId = contasReceberItem.PortadorId,
                        Observacoes = contasReceberItem.Observacoes,
                        Situacao = (Int32)contasReceberItem.Situacao,
                        Comprador = contasReceberItem.Comprador,
                        ValorPagamentoCaixa = contasReceberItem.ValorPagamentoCaixa,
                        Pagamento = contasReceberItem.Pagamento,
                        OperacaoId = contasReceberItem.Operacao?.Id
                    };
                }

                return result;
            }
        }

        /// <summary>
        /// Sends the non-fiscal entry, its payments and the settled titles to the Sistema Gestor
        /// with the flag argument fixed to false. It returns the Double? that DataSyncHelper.Send
        /// yields, under a 100000 timeout.
        /// </summary>
        public static Double? EfetuarRecebimentosNoSistemaGestor(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
                                                                 IList<OperacaoPagamentoGenericVO> operacaoPagamentoList,
                                                                 IList<FinanceiroContasReceberBaixaVO> tituloBaixadoCollection)
        {
            // efetuar baixa de título
            return DataSyncHelper.Send<Double?>(send => send.EnviarRecebimentos(lancamentoNaoFiscal, operacaoPagamentoList, false, tituloBaixadoCollection),
                                              100000,
                                              () => "Falha ao efetuar baixa de título no Sistema Gestor");
        }

        /// <summary>
        /// Asks the Sistema Gestor to cancel the settlements tied to this non-fiscal entry, with
        /// the same 100000 timeout as the send.
        /// </summary>
        public static void CancelarRecebimentosNoSistemaGestor(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            // cancelar baixa de título
            DataSyncHelper.Send(send => send.CancelarRecebimentos(lancamentoNaoFiscal),
                             100000,
                             () => "Falha ao cancelar baixa de título no Sistema Gestor");
        }

        /// <summary>
        /// Builds one refund request per Pix payment, keeping index order. Each request carries the
        /// bank account, Pix identifier, amount and primary key of its payment.
        /// </summary>
        public static void EstornarCobrancaPix(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
                                               IList<OperacaoPagamentoPixVO> pagamentoPixCollection)
        {
            // An empty payment collection gives a zero-length array, and the branch below still
            // runs with it.
            var estornaCobrancaArgsList = new EstornaCobrancaBusinessArgs[pagamentoPixCollection.Count];

            for (int i = 0; i < pagamentoPixCollection.Count; i++)
            {
                var pagamentoPix = pagamentoPixCollection[i];
                estornaCobrancaArgsList[i] = new EstornaCobrancaBusinessArgs
                {
                    ContaPix = pagamentoPix.ContaBancaria,
                    IdePix = pagamentoPix.IdePix,
                    ValorDevolvido = pagamentoPix.Valor,
                    PrimaryKey = pagamentoPix.PrimaryKey
                };
            }

            var frmMain = Global.FrmMain;
            // When AppConfig.Financeiro.IsNaoEstornarPix is set, nothing is refunded; a warning
            // built from the requests is shown on the main form through InvokeIfRequired.
            // Otherwise VeltatecApiPixHelper refunds against the entry's operation Id, and for
            // each refunded request the callback reloads the Pix payment by its primary key and
            // marks it refunded in ComprovanteNaoFiscalBusiness.
            if (AppConfig.Financeiro.IsNaoEstornarPix)
                frmMain.InvokeIfRequired(form => form.ShowWarning(VeltatecApiPixHelper.GetCobrancasExtornarViaAppMsg(estornaCobrancaArgsList)));
            else
                VeltatecApiPixHelper.EstornarCobranca(frmMain,
                                                   (Double)lancamentoNaoFiscal.Operacao.Id.Value,
                                                   estornaCobrancaArgsList,
                                                   args => ComprovanteNaoFiscalBusiness.AtribuirOperacaoPagamentoPixEstornado(EntityUtils.NewLoadedByPrimaryKey<OperacaoPagamentoPixVO>(args.PrimaryKey)), 0.5);
        }

        /// <summary>
        /// Cancels the settlements of a non-fiscal entry along one of two paths chosen by its
        /// state. onShowMessage may be null.
        /// </summary>
        public static void CancelarRecebimentos(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
                                                Action<String> onShowMessage)
        {
            // A finalized entry is cancelled through ComprovanteNaoFiscalBusiness; any other state
            // goes straight to the Sistema Gestor cancel call.
            if (lancamentoNaoFiscal.Estado == OperacaoNaoFiscalEstadoEnum.Finalizado)
            {
                ComprovanteNaoFiscalBusiness.CancelarRecebimentoTitulo(lancamentoNaoFiscal);
            }
            else
            {
                // cancelar baixa de título
                onShowMessage?.Invoke("Cancelando Baixa de Título(s) no Sistema Gestor");
                // The status message is raised before this call, so the user sees it during the
                // possibly long send.
                CancelarRecebimentosNoSistemaGestor(lancamentoNaoFiscal);
            }
        }
    }
}
