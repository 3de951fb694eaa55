/*
 * Coordinates the steps of a point-of-sale sale (venda) across three layers: the business classes
 * under Business.Operacoes, the remote Sistema Gestor reached through DataSyncHelper, and dialogs
 * opened on the main form returned by Global.FrmMain. Remote calls pass a timeout of 5_000, 15_000
 * or 100_000 and an error-text factory. Some return a (success, error) tuple for the caller to
 * inspect; others throw the error themselves. Methods that change a sale's items or payments
 * follow a fixed order. First they cancel pending TEF transactions, then they refund online Pix
 * charges, and only then do they write to the database, often inside one EntityManager transaction
 * that is rolled back and rethrown on any exception. Configuration is read from AppConfig on every
 * call, so a setting change takes effect on the next call.
 */
using Veltatec.Api.eCommerce.Client.Exceptions;
using Veltatec.Api.Pix.Client.Exceptions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Impressao.WinForms;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Consultas.CanalVenda;
using PelnoDex.PDV.Forms.Consultas.Vendedor;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static class VendaHelper
    {
        /// <summary>
        /// Reads Global.FrmMain on every access rather than caching it. Dialog calls on it go
        /// through InvokeIfRequired, whose return value (a bool, a DialogResult) is passed back to
        /// the callers here.
        /// </summary>
        private static FrmMain FrmMain => Global.FrmMain;

        /// <summary>
        /// Loads a VendaVO from the given id with EntityUtils.NewLoaded and sends that loaded
        /// instance, not an object held by the caller.
        /// </summary>
        public static void EnviarVendaNaConclusao(double vendaId)
        {
            var venda = EntityUtils.NewLoaded<VendaVO>(vendaId);
            EnviarVenda(venda);
        }

        public static void EnviarVenda(VendaVO venda)
        {
            var sender = new SendData();
            // Failures raised through SyncDataError are logged as Erro with the sale id and not
            // rethrown here, so a caller of EnviarVenda learns nothing of them from this handler.
            sender.SyncDataError += (_, e) =>
            {
                LogHelper.GravarLogTask(e.Error, nameof(EnviarVenda), $"Falha ao enviar venda '{venda.Id}'", SistemaLogTipoEnum.Erro);
            };
            sender.EnviarVenda(venda);
        }

        public static void ChecarSePodeCancelarVendaNoSistemaGestor(VendaVO venda)
        {
            // Uses a short 5000 timeout and throws the returned error when the check fails, so
            // callers can block the cancellation simply by letting the exception escape.
            var (success, error) = DataSyncHelper.Send(send => send.ChecarSePodeCancelarVenda(venda), 5000, () => "Falha ao checar se pode cancelar venda no Sistema Gestor");
            if (!success)
            {
                throw error;
            }
        }

        public static (bool success, Exception ex) CancelarVendaNoSistemaGestor(VendaVO venda, NfeVO nfe)
        {
            // Unlike the check above, this returns the (success, ex) tuple untouched with a longer
            // 100_000 timeout. The caller must test success itself; nothing is thrown here.
            return DataSyncHelper.Send(send => send.CancelarVenda(venda, nfe), 100_000, () => "Falha ao cancelar venda no Sistema Gestor");
        }

        public static void ChecarSePodeReenviarVendaNoSistemaGestor(VendaVO venda)
        {
            // Same pattern as the cancel check: 5000 timeout, and the returned error is thrown
            // when success is false.
            var (success, error) = DataSyncHelper.Send(send => send.ChecarSePodeReenviarVenda(venda), 5000, () => "Falha ao checar se pode reenviar venda no Sistema Gestor");
            if (!success)
            {
                throw error;
            }
        }

        public static string FormatControleId(VendaVO venda, int tipoOrigemId)
        {
            // The ?? 0 makes a missing ponto de venda and a non-positive one fail the same way. A
            // null PontoVendaPadraoId becomes 0 and throws, while an id of 3 passes, so the .Value
            // below is reached only with a positive value.
            if ((AppConfig.Venda.PontoVendaPadraoId ?? 0) <= 0)
            {
                throw new InvalidOperationException($"É necessário informar um Ponto de Vendas padrão nas configurações do {SistemaUtils.GetFriendlyName()}.");
            }

            return Business.Operacoes.Venda.VendaBusiness.FormatVendaValeIdOrigem(venda, AppConfig.Venda.PontoVendaPadraoId.Value, tipoOrigemId);
        }

        internal static string FormatControleId(VendaVO venda)
        {
            // The origin type passed on is 2 when IsSistemaGestorSafe is true and 0 otherwise.
            // Every vale method below that starts from a VendaVO builds its id through this
            // overload.
            var tipoOrigemId = AppConfig.Ambiente.IsSistemaGestorSafe ? 2 : 0;
            return FormatControleId(venda, tipoOrigemId);
        }

        public static ValeInclusaoResponse GerarValeNoSistemaGestor(VendaVO venda, decimal valorVale, decimal valorOrigem)
        {
            return DataSyncHelper.Send(send =>
            {
                // The control id is built inside the Send lambda, so a missing default ponto de
                // venda raises from within the DataSyncHelper.Send call and not before it starts.
                var controleId = FormatControleId(venda);
                return send.GerarVale(venda, controleId, valorVale, valorOrigem);
            }, 100_000, () => "Falha ao gerar vale no Sistema Gestor");
        }

        public static ValeChecagemValidadeResponse ChecarValeValidadeNoSistemaGestor(VendaVO venda)
        {
            // Builds the control id from the sale and delegates. Callers that already hold an id
            // can use the string overload and skip the ponto de venda check.
            var controleId = FormatControleId(venda);
            return ChecarValeValidadeNoSistemaGestor(controleId);
        }

        public static ValeChecagemValidadeResponse ChecarValeValidadeNoSistemaGestor(string controleId)
        {
            // A read through DataSyncHelper.Receive with a 5000 timeout, returning the remote
            // answer for this control id.
            return DataSyncHelper.Receive(receive => receive.ChecarValeValidade(controleId), 5000, () => "Falha ao checar se existe vale no Sistema Gestor");
        }

        public static decimal GetValeSaldoNoSistemaGestor(string controleId)
        {
            // Same Receive pattern with a 5000 timeout, returning the balance as a decimal for the
            // given control id.
            return DataSyncHelper.Receive(receive => receive.GetValeSaldo(controleId), 5000, () => "Falha ao checar se existe vale no Sistema Gestor");
        }

        public static IList<ValeDetalheResponse> GetValeDetalhesNoSistemaGestor(IList<string> controleIds)
        {
            // When the environment is offline, returns an empty array without contacting the
            // server.
            if (!AppConfig.Ambiente.IsOnline)
            {
                return Array.Empty<ValeDetalheResponse>();
            }

            // Unlike the other reads here, this one calls ReceiveWithoutThrowException and passes
            // a final false argument as is.
            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ObterValeDetalhes(controleIds), 5000, () => "Falha ao obter detalhamento vales no Sistema Gestor", false);
        }

        public static void GerarChamadaSenhaAtendimento(VendaVO venda)
        {
            // The password is obtained from the server first (15_000 timeout) and written onto the
            // sale only afterwards, so a failed Send leaves the sale without one.
            var senha = DataSyncHelper.Send(send => send.GerarChamadaSenhaAtendimento(venda), 15_000, () => "Falha ao gerar senha de atendimento no Sistema Gestor");
            Business.Operacoes.Venda.VendaBusiness.AtribuirChamadaSenhaAtendimentoGourmetNaVenda(venda, senha);
        }

        private static void EstornarCobrancaPix(VendaVO venda, double opacity = 0.5)
        {
            // Only online Pix payments not yet marked as refunded are gathered; with none, the
            // method returns before any dialog or warning.
            var vendaPagamentoColl = Business.Operacoes.Venda.VendaBusiness.GetVendaPagamentoPixOnLineNaoEstornadoCollection(venda);
            if (vendaPagamentoColl.Count == 0)
            {
                return;
            }

            // One args entry per payment, at the same index. PrimaryKey is carried along so the
            // refund callback can reload the exact payment row later.
            var estornaCobrancaArgsList = new EstornaCobrancaBusinessArgs[vendaPagamentoColl.Count];
            for (var n = 0; n < vendaPagamentoColl.Count; n++)
            {
                var vendaPagameto = vendaPagamentoColl[n];
                estornaCobrancaArgsList[n] = new EstornaCobrancaBusinessArgs
                {
                    ContaPix = vendaPagameto.ContaBancaria,
                    IdePix = vendaPagameto.IdePix,
                    ValorDevolvido = vendaPagameto.Valor,
                    PrimaryKey = vendaPagameto.PrimaryKey,
                };
            }

            // With IsNaoEstornarPix set, the operator only sees a warning built from the charge
            // list, and no payment is marked as refunded here.
            if (AppConfig.Financeiro.IsNaoEstornarPix)
            {
                FrmMain.InvokeIfRequired(form => ControlUtils.ShowWarning(form, VeltatecApiPixHelper.GetCobrancasExtornarViaAppMsg(estornaCobrancaArgsList)));
                return;
            }

            // The refund runs through the main form's InvokeIfRequired. opacity defaults to 0.5,
            // and CancelarVenda passes 0.
            FrmMain.InvokeIfRequired(form => EstornarCobrancaPix(form, venda, estornaCobrancaArgsList, opacity));
        }

        private static void EstornarCobrancaPix(Form owner, VendaVO venda, IList<EstornaCobrancaBusinessArgs> estornaCobrancaArgsList, double opacity)
        {
            // The callback receives one of the args built above, reloads the VendaPagamentoVO by
            // its PrimaryKey and marks it refunded. Payments never handed to the callback stay
            // unmarked, so the next GetVendaPagamentoPixOnLineNaoEstornadoCollection call picks
            // them up again.
            VeltatecApiPixHelper.EstornarCobranca(owner, venda.Operacao.Id.Value, estornaCobrancaArgsList, args =>
            {
                var vendaPagamentoPix = EntityUtils.NewLoadedByPrimaryKey<VendaPagamentoVO>(args.PrimaryKey);
                Business.Operacoes.Venda.VendaBusiness.AtribuirVendaPagamentoPixEstornado(vendaPagamentoPix);
            }, opacity);
        }

        private static void EnviarComandoCancelarTransacoesPendentes()
        {
            // Called first by CancelarVenda, ExcluirVendaPagamentos, ReiniciarVenda and
            // IncluirVendaItem, before any Pix refund or database change.
            Helpers.AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes();
        }

        public static void CancelarVenda(VendaVO venda, Action onCancelaVenda)
        {
            // Same cancellation, with the collected failure text discarded.
            CancelarVenda(venda, onCancelaVenda, out var _);
        }

        /// <summary>
        /// Runs in this order: cancel pending TEF, refund Pix with opacity 0, undo a concluded
        /// delivery order, run onCancelaVenda, free the TEF sale state, then notify the PDV panel.
        /// Only CobrancaPixException and eCommerceException are caught and appended to
        /// msgFalhaAoCancelarVenda; any other exception ends the method before onCancelaVenda and
        /// the later steps.
        /// </summary>
        public static void CancelarVenda(VendaVO venda, Action onCancelaVenda, out StringBuilder msgFalhaAoCancelarVenda)
        {
            msgFalhaAoCancelarVenda = new StringBuilder();

            EnviarComandoCancelarTransacoesPendentes();

            try
            {
                EstornarCobrancaPix(venda, 0);
            }
            catch (CobrancaPixException ex)
            {
                msgFalhaAoCancelarVenda.Append(ex.Message);
            }

            try
            {
                CancelarConclusaoPedido(venda);
            }
            catch (eCommerceException ex)
            {
                msgFalhaAoCancelarVenda.Append(ex.Message);
            }

            // Reached even when the Pix refund or the delivery step failed with one of the caught
            // exceptions, so the cancellation goes ahead and the caller reads
            // msgFalhaAoCancelarVenda to report what failed.
            onCancelaVenda?.Invoke();

            // Set directly on the form, while the panel notification on the next line goes through
            // InvokeIfRequired.
            FrmMain.EstadoVenda = OpenAC.Net.TEF.EstadoVenda.Livre;

            FrmMain.InvokeIfRequired(form => form.PanelPdv.OnDepoisCancelaVenda());
        }

        public static void ExcluirVendaPagamentos(VendaVO venda)
        {
            // Same prelude as the other sale-changing methods. The refund uses the default
            // opacity, and the deletion uses the overload that takes no EntityManager.
            EnviarComandoCancelarTransacoesPendentes();

            EstornarCobrancaPix(venda);

            Business.Operacoes.Venda.VendaBusiness.ExcluirVendaPagamentos(venda);
        }

        private static void CancelarConclusaoPedido(VendaVO venda)
        {
            // Only delivery sales whose state is no longer Aberta are passed to DeliveryHelper; an
            // open delivery sale is skipped.
            if (Business.Operacoes.Venda.VendaBusiness.IsVendaDelivery(venda) && venda.Estado != VendaEstadoEnum.Aberta)
            {
                DeliveryHelper.CancelarConclusaoPedido(venda);
            }
        }

        public static void ReiniciarVenda(VendaVO venda)
        {
            // The TEF cancel and Pix refund run before and outside the transaction below, so a
            // rollback there does not undo them.
            EnviarComandoCancelarTransacoesPendentes();

            EstornarCobrancaPix(venda);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    // Every step inside shares em. If any of them throws, all are rolled back
                    // together and the exception is rethrown, leaving the sale as it was in the
                    // database.
                    em.BeginTransaction();

                    Business.Operacoes.Venda.VendaBusiness.ExcluirVendaPagamentos(em, venda);

                    Business.Operacoes.Venda.VendaBusiness.ZerarSubTotal(em, venda);

                    Business.Operacoes.Venda.VendaBusiness.ZerarDescontoOuAcrescimoVenda(em, venda);
                    Business.Operacoes.Venda.VendaBusiness.ZerarDescontoOuAcrescimoItemRateioVenda(em, venda);

                    // The sale is reopened and then tied to the operator's current unclosed
                    // register opening, both within the same transaction.
                    Business.Operacoes.Venda.VendaBusiness.AtribuirEstadoVenda(em, venda, VendaEstadoEnum.Aberta);

                    var abertura = GetUltimaAberturaNaoEncerradaCaixaAtual(em);
                    Business.Operacoes.Venda.VendaBusiness.AtribuirAbertura(em, venda, abertura);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private static FinanceiroRegistradoraAberturaVO GetUltimaAberturaNaoEncerradaCaixaAtual(IEntityManager em)
        {
            // The new FinanceiroRegistradoraAberturaVO is used only inside the expression given to
            // ExpressionList.New, where it names the Id property for the query. The lookup is for
            // AppConfig.Ambiente.Operador.
            var abertura = new FinanceiroRegistradoraAberturaVO();
            return Business.Operacoes.Financeiro.FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, AppConfig.Ambiente.Operador, ExpressionList.New(() => abertura.Id));
        }

        public static int IncluirVendaItem(VendaVO venda, VendeItemArgs vendeItemArgs)
        {
            // Adding an item first refunds online Pix charges and then deletes all existing
            // payments in the same transaction as the insert, so any payment already entered must
            // be made again.
            EnviarComandoCancelarTransacoesPendentes();

            EstornarCobrancaPix(venda);

            int vendaItemId;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    Business.Operacoes.Venda.VendaBusiness.ExcluirVendaPagamentos(em, venda);

                    // The item is inserted with the args converted to
                    // IncluirVendaItemBusinessArgs, and the id returned by the business layer
                    // becomes this method's result once the transaction commits.
                    vendaItemId = Business.Operacoes.Venda.VendaBusiness.IncluirVendaItem(em, venda, (Business.BusinessArgs.IncluirVendaItemBusinessArgs)vendeItemArgs);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return vendaItemId;
        }

        /// <summary>
        /// Returns null when price tables are disabled, no client is given, the client has no
        /// table, or the client's table is the environment's default one. For example, a client
        /// table with the same Id as AppConfig.Ambiente.TabelaPreco gives null, so a non-null
        /// result is always a table other than the default.
        /// </summary>
        public static TabelaPrecoVO GetTabelaPrecoPorCliente(ClienteVO cliente)
        {
            if (!AppConfig.Venda.IsHabilitaTabelaPreco)
            {
                return null;
            }
            if (cliente == null)
            {
                return null;
            }
            var tabelaPreco = Business.Cadastros.Produto.TabelaPrecoBusines.GetTabelaPrecoPorCliente(cliente);
            if (tabelaPreco == null || tabelaPreco.Id == AppConfig.Ambiente.TabelaPreco.Id)
            {
                return null;
            }
            return tabelaPreco;
        }

        /// <summary>
        /// Checa se a venda contém itens com tabela de preço exclusiva para outro cliente (diferente do atualmente selecionado na venda).
        /// </summary>
        public static bool ContemItemVendidoComTabalePrecoPorCliente(VendaVO venda, ClienteVO cliente, out string warningMessage)
        {
            warningMessage = null;

            // Only an actual change of client is checked. The result is false when the feature is
            // off, either client id is missing, or the new id equals the current one.
            if (!AppConfig.Venda.IsHabilitaTabelaPreco || venda?.Cliente?.Id == null || cliente?.Id == null || venda.Cliente.Id == cliente.Id)
            {
                return false;
            }

            var clienteAnterior = venda.Cliente;
            // The check runs against the client currently on the sale, not the new one, because
            // items priced under that previous client's exclusive table are what the change would
            // affect.
            var retorno = Business.Operacoes.Venda.VendaBusiness.ContemItemVendidoComTabalePrecoPorCliente(venda, clienteAnterior);
            if (retorno)
            {
                warningMessage = $"Esta venda possuí item(s) vendido(s) com tabela de preço exclusiva para o cliente '{clienteAnterior.Id}' ({clienteAnterior.DefaultText}).{NewLine(2)}Operação não permitida.";
            }

            return retorno;
        }

        public static IList<TabelaPrecoVO> GetTabelasPrecosPorFormaPagamento(VendaVO venda, FinanceiroFormaPagamentoVO formaPagamento)
        {
            if (!AppConfig.Venda.IsHabilitaTabelaPreco)
            {
                return Array.Empty<TabelaPrecoVO>();
            }
            // Each guard returns a fresh empty array: missing sale or form of payment, a form of
            // payment with a positive surcharge percentage, or a sale that already has any
            // payment.
            if (venda == null || formaPagamento == null)
            {
                return Array.Empty<TabelaPrecoVO>();
            }
            if (formaPagamento.AcrescimoPercentual > 0)
            {
                return Array.Empty<TabelaPrecoVO>();
            }
            if (Business.Operacoes.Venda.VendaBusiness.ContemVendaPagamento(venda))
            {
                return Array.Empty<TabelaPrecoVO>();
            }

            // A non-empty result is the business collection returned as is; an empty one is
            // replaced by Array.Empty.
            var colecao = Business.Cadastros.Produto.TabelaPrecoBusines.GetTabelasPrecosPorFormaPagamento(formaPagamento);
            if (colecao.Count == 0)
            {
                return Array.Empty<TabelaPrecoVO>();
            }

            return colecao;
        }

        public static string GetMsgLimiteMaxSemIdentificacaoExcedido(decimal valorTotal, string modelo)
        {
            // The model code string is converted to the ModeloDocumento enum via
            // EnumUtils.GetEnumByValue before the message is built.
            return GetMsgLimiteMaxSemIdentificacaoExcedido(valorTotal, EnumUtils.GetEnumByValue<Veltatec.NFe.Model.InfNFe.Identificacao.ModeloDocumento>(modelo));
        }

        public static string GetMsgLimiteMaxSemIdentificacaoExcedido(decimal valorTotal, Veltatec.NFe.Model.InfNFe.Identificacao.ModeloDocumento modelo)
        {
            var limiteMaxSemIdentificacao = AppConfig.Nfce.LimiteMaxSemIdentificacao;
            // The limit shown is read from AppConfig.Nfce.LimiteMaxSemIdentificacao on each call,
            // and both values are formatted as currency with 2 decimals.
            return $"O valor de {FormaterUtils.FormatCurrency(valorTotal, 2)} excede limite máximo permitido ({FormaterUtils.FormatCurrency(limiteMaxSemIdentificacao, 2)}) pela SAFAZ para emissão de { EnumUtils.Description(modelo) }.{NewLine(2)}É necessário identificar o consumidor.";
        }

        public static string GetMsgVendaComTabelaPrecoExclusivaParaFormaPagamento(TabelaPrecoVO tabelaPreco, FinanceiroFormaPagamentoVO formaPagamento)
        {
            // Expects formaPagamento.Id to have a value, since Nullable.Value throws
            // InvalidOperationException when it is null.
            return GetMsgVendaComTabelaPrecoExclusivaParaFormaPagamento(tabelaPreco.Id, tabelaPreco.Descricao, formaPagamento.Id.Value, formaPagamento.Descricao);
        }

        public static string GetMsgVendaComTabelaPrecoExclusivaParaFormaPagamento(double tabelaPrecoId, string tabelaPrecoDescricao, double formaPagamentoId, string formaPagamentoDescricao)
        {
            return $@"Venda contém item(s) com Tabela de Preços '{tabelaPrecoId}' ({tabelaPrecoDescricao}) exclusiva para a Forma de Pagametno '{formaPagamentoId}' ({formaPagamentoDescricao}).";
        }

        public static void IncluirFalhaVenda(VendaVO venda, Exception ex) => IncluirFalhaVenda(venda, ex.Message);

        public static void IncluirFalhaVenda(VendaVO venda, string falha)
        {
            // Any exception while recording the failure text is logged as SistemaInformacao and
            // swallowed, so a caller already on an error path is not interrupted by a second
            // exception.
            try
            {
                Business.Operacoes.Venda.VendaBusiness.IncluirFalhaVenda(venda, falha);
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, nameof(IncluirFalhaVenda), $"Falha ao incluir mensagem de falha na venda '{venda.Id}'.", SistemaLogTipoEnum.SistemaInformacao);
            }
        }

        public static void GravarReimpressao(VendaVO venda, string supervisor, string historico)
        {
            // Same swallow-and-log rule as IncluirFalhaVenda. The operator name comes from
            // AppConfig.Ambiente.Operador.DefaultText.
            try
            {
                Business.Operacoes.Venda.VendaBusiness.GravarReimpressao(venda, AppConfig.Ambiente.Operador.DefaultText, supervisor, historico);
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, nameof(GravarReimpressao), $"Falha ao gravar histórico de reimpressão da venda '{venda.Id}'.", SistemaLogTipoEnum.SistemaInformacao);
            }
        }

        /// <summary>
        /// Recupera vendedor e atribui na venda se especificado.
        /// </summary>
        public static void SelecionarVendedor(VendaVO venda, Action<string> onSucesso)
        {
            if (SelecionarVendedor(venda, out var vendedor))
            {
                // The success callback runs only when a seller was chosen; a cancelled dialog
                // calls nothing.
                onSucesso?.Invoke($"Vendedor '{vendedor.Id}' ({vendedor.DefaultText}) identificado com sucesso.");
            }
        }

        /// <summary>
        /// Recupera vendedor e atribui na venda se especificado.
        /// </summary>
        public static bool SelecionarVendedor(VendaVO venda, out VendedorVO vendedor)
        {
            vendedor = null;

            // A local is needed because C# does not allow an out parameter to be captured inside a
            // lambda. It is copied to vendedor only when the dialog returns true.
            VendedorVO vendedorResult = null;
            var res = FrmMain.InvokeIfRequired(form => FrmVendedor.SelecionarVendedor(form, out vendedorResult));
            if (res)
            {
                vendedor = vendedorResult;
                if (venda != null)
                {
                    // Se não o selecionado na pesquisa é colocado apenas no info do sistema
                    Business.Operacoes.Venda.VendaBusiness.AtribuirVendedorVenda(venda, vendedor);
                }

                // The chosen seller is shown on the main form even when venda is null.
                FrmMain.MostrarOperadorNome(vendedor);
            }

            return res;
        }

        /// <summary>
        /// Recupera canal de venda e atribui na venda se especificado.
        /// </summary>
        public static void SelecionarCanalVenda(VendaVO venda, Action<string> onSucesso)
        {
            if (SelecionarCanalVenda(venda, out var canalVenda))
            {
                onSucesso?.Invoke($"Canal de Venda '{canalVenda.Id}' ({canalVenda.DefaultText}) identificado com sucesso.");
            }
        }

        /// <summary>
        /// Recupera canal de venda e atribui na venda se especificado.
        /// </summary>
        public static bool SelecionarCanalVenda(VendaVO venda, out CanalVendaVO canalVenda)
        {
            canalVenda = null;

            // Same local-copy pattern as SelecionarVendedor for the out parameter; unlike that
            // method, nothing is shown on the main form.
            CanalVendaVO canalVendaResult = null;
            var res = FrmMain.InvokeIfRequired(form => FrmCanalVenda.SelecionarCanalVenda(form, out canalVendaResult));
            if (res)
            {
                canalVenda = canalVendaResult;
                if (venda != null)
                {
                    Business.Operacoes.Venda.VendaBusiness.AtribuirCanalVenda(venda, canalVenda);
                }
            }

            return res;
        }

        public static void ChecarValidarSeContemItemNaoServicoVendido(VendaVO venda)
        {
            // Passes silently when at least one non-service item was sold; otherwise it throws.
            if (Business.Operacoes.Venda.VendaBusiness.ContemItemNaoServicoVendido(venda))
            {
                return;
            }

            var modelo = EnumUtils.Description(NFeHelper.GetModeloDocumento(venda.Modelo));
            var tipo = EnumUtils.Description(venda.Tipo);
            // A sale without a pre-sale id reports 0 as its origin number in the message.
            var preVendaId = venda.PreVendaId ?? 0;
            throw new InvalidOperationException($"Venda '{venda.Id}' cotém apenas serviço. Origem: {tipo} {preVendaId}.{NewLine(2)}Para emissão de {modelo} é necessário conter no mínimo um (1) item sendo produto/mercadoria.");
        }

        public static void LimparIdentificacao(VendaVO venda)
        {
            // Resets the sale to the generic consumer client configured in
            // AppConfig.Ambiente.ClienteConsumidorId and never asks to register or update that
            // client.
            var clienteConsumidor = EntityUtils.NewLoaded<ClienteVO>(AppConfig.Ambiente.ClienteConsumidorId);
            AtribuirClienteVenda(venda, clienteConsumidor, false);
        }

        public static void AtribuirClienteVenda(VendaVO venda, ClienteVO cliente, bool isCadastrarAtualizarCliente)
        {
            Business.Operacoes.Venda.VendaBusiness.AtribuirClienteVenda(venda, cliente, AppConfig.Ambiente.ClienteConsumidorId, isCadastrarAtualizarCliente);
        }

        public static void IdentificarConsumidorVenda(VendaVO venda, ClienteVO cliente)
        {
            // Whether the identified consumer is also registered or updated is decided by the
            // NFC-e settings for this particular sale.
            AtribuirClienteVenda(venda, cliente, AppConfig.Nfce.IsCadastrarAtualizarClienteIdentificacao(venda));
        }

        /// <summary>
        /// Whether the sale's consumer is identified with a name and an address.
        /// </summary>
        public static bool IsVendaIdentificadaPreenchida(VendaVO venda)
        {
            var identificacao = Business.Operacoes.Venda.VendaBusiness.GetConsumidorIdentificado(venda);
            return identificacao != null && !string.IsNullOrEmpty(identificacao.NomeRazao) && !string.IsNullOrEmpty(identificacao.Endereco);
        }

        public static bool IdentificarConsumidorControleEntrega(VendaVO venda)
        {
            ClienteVO cliente = null;
            // If the dialog is cancelled, the method returns false and the sale's client is left
            // unchanged.
            if (!FrmMain.InvokeIfRequired(form => FrmIdentificaConsumidor.IdentificarConsumidorControleEntrega(form, venda, out cliente)))
            {
                return false;
            }

            // Efetua a troca do cliente na venda
            AtribuirClienteVenda(venda, cliente, false);

            return true;
        }

        /// <summary>
        /// First loop: identify the consumer until the delivery data is valid, where OK on the
        /// warning repeats and Cancel gives false. Second loop: generate the receipt. When
        /// produtoControleEntrega is null, cancelling either dialog ends with false. When a product
        /// is given, cancelling identification still goes on to validate the current client; e.g.
        /// if that client is already valid, the flow moves on to the receipt.
        /// </summary>
        public static bool GerarValidarControleEntrega(VendaVO venda, ProdutoVO produtoControleEntrega)
        {
            var temProduto = produtoControleEntrega != null;

            while (true)
            {
                if (!IdentificarConsumidorControleEntrega(venda) && !temProduto)
                {
                    return false;
                }

                var isValida = Business.Operacoes.Venda.VendaBusiness.ContemConsumidorIdentificadoEntregaValido(venda, out var msg);
                if (isValida)
                {
                    break;
                }

                var result = FrmMain.InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, msg, "Atenção", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning));
                if (result != DialogResult.OK)
                {
                    return false;
                }
            }

            while (true)
            {
                if (FrmMain.InvokeIfRequired(form => FrmGeraControleEntrega.GerarComprovante(form, venda)))
                {
                    // Confirmou o comprovante, não é obrigatório
                    return true;
                }

                // Without a product the receipt was optional, so declining it just ends with
                // false.
                if (!temProduto)
                {
                    // Não confirmou o comprovante, é obrigatório
                    return false;
                }

                // Tem produto com exigência, não confirmou o comprovante, é obrigatório
                if (FrmMain.InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, $"É necessário preencher o controle de entrega para o produto '{produtoControleEntrega.Id}' ({produtoControleEntrega.DefaultText}).", "Atenção", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) != DialogResult.OK)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Passes no product, so both identification and receipt can be abandoned with a plain
        /// false.
        /// </summary>
        public static bool GerarControleEntrega(VendaVO venda)
        {
            var produtoControleEntrega = (ProdutoVO)null;
            return GerarValidarControleEntrega(venda, produtoControleEntrega);
        }

        public static bool SelecionarImpressao(IWin32Window owner, VendaVO venda, out VendaImpressaoConclusaoTipoEnum? vendaImpressao)
        {
            return SelecionarImpressao(owner, venda, titulo: null, out vendaImpressao);
        }

        public static bool SelecionarImpressao(IWin32Window owner, VendaVO venda, string titulo, out VendaImpressaoConclusaoTipoEnum? vendaImpressao)
        {
            vendaImpressao = null;

            VendaImpressaoConclusaoTipoEnum? vendaImpressaoResult = null;
            bool retorno;
            if (string.IsNullOrEmpty(titulo))
            {
                // owner must be a Form because of the cast; a null or empty titulo selects the
                // dialog overload without a title.
                retorno = ((Form)owner).InvokeIfRequired(form => FrmPainelImpressoes.SelecionarImpressao(form, venda, out vendaImpressaoResult));
            }
            else
            {
                retorno = ((Form)owner).InvokeIfRequired(form => FrmPainelImpressoes.SelecionarImpressao(form, venda, titulo, out vendaImpressaoResult));
            }
            vendaImpressao = vendaImpressaoResult;

            return retorno;
        }

        public static bool SelecionarFinalizacao(IWin32Window owner, VendaVO venda)
        {
            // Returns true without any dialog when pre-sale is disabled or not allowed to emit,
            // or, below, when the sale is a pre-sale or a gourmet service.
            if (!AppConfig.PreVenda.IsHabilita || !AppConfig.PreVenda.IsPermiteEmitir)
            {
                return true;
            }

            // Não permite mudar o Tipo da venda, pois isso interfere na montagem da venda original (PreVenda)
            if (Business.Operacoes.Venda.VendaBusiness.IsPreVenda(venda))
            {
                return true;
            }

            if (Business.Operacoes.Venda.VendaBusiness.IsAtendimentoGourmet(venda))
            {
                return true;
            }

            VendaTipoEnum? vendaTipo = null;
            var retorno = ((Form)owner).InvokeIfRequired(form => FrmSelecionaFinalizacaoTipo.SelecionarFinalizacao(form, venda, out vendaTipo));
            // Type and model change only when the dialog was confirmed and the chosen type differs
            // from the current one.
            if (retorno && venda.Tipo != vendaTipo)
            {
                string modeloDefinido;
                string serieDefinida = null;
                // Delivery-control finalization or a non-fiscal environment uses the literal model
                // "2" with no series; every other case uses the NFC-e model value and the
                // configured NFC-e series.
                if (vendaTipo == VendaTipoEnum.FinalizarControleEntrega || AppConfig.Ambiente.IsNaoFiscal)
                {
                    modeloDefinido = "2";
                }
                else
                {
                    modeloDefinido = Veltatec.NFe.Model.InfNFe.Identificacao.ModeloDocumento.NFCe.GetValueAsString();
                    serieDefinida = AppConfig.Nfce.Serie;
                }

                Business.Operacoes.Venda.VendaBusiness.AlterarTipoVenda(venda, vendaTipo.Value);
                Business.Operacoes.Venda.VendaBusiness.AlterarModeloVenda(venda, modeloDefinido, serieDefinida);
            }

            return retorno;
        }

        public static PontoVendaVO GetPontoVendaPadrao()
        {
            // Returns null only when no id is configured; unlike FormatControleId, a zero or
            // negative id is passed on to the lookup.
            if (!AppConfig.Venda.PontoVendaPadraoId.HasValue)
            {
                return null;
            }

            return Business.Cadastros.Atendimento.PontoVendaBusiness.GetPontoVendaById(AppConfig.Venda.PontoVendaPadraoId.Value);
        }

        public static bool AplicarPrecoCalculadoVendaItens(VendaVO venda, IList<TabelaPrecoVO> tabelasPrecos, Action<TabelaPrecoVO, IList<double>> onValidaItensVendidos, Func<int, bool> onConfirmaAplicacaoPrecosItensVendidos)
        {
            // Returns false without opening a transaction when the sale has no id or the list of
            // tables is empty.
            if (venda?.Id == null || tabelasPrecos.Count == 0)
            {
                return false;
            }

            var retorno = false;
            var isZerarSubTotal = true;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Subtotal and sale discount/surcharge are zeroed at most once, and only when
                    // some table actually has items to reprice. For example, with three tables
                    // where only the second and third match items, the zeroing runs before the
                    // second and not again before the third, and the result is true.
                    void ZerarTotais()
                    {
                        if (isZerarSubTotal)
                        {
                            Business.Operacoes.Venda.VendaBusiness.ZerarSubTotal(em, venda);
                            Business.Operacoes.Venda.VendaBusiness.ZerarDescontoOuAcrescimoVenda(em, venda);
                            isZerarSubTotal = false;
                        }
                    }

                    foreach (var tabelaPreco in tabelasPrecos)
                    {
                        // The validation and confirmation callbacks are passed to the business
                        // query, which runs inside the open transaction on em.
                        var vendaItemAplicarPrecoColl = Business.Operacoes.Venda.VendaBusiness.GetVendaItensComValoresDeTabelaPreco(em, venda, tabelaPreco, onValidaItensVendidos, onConfirmaAplicacaoPrecosItensVendidos);
                        if (vendaItemAplicarPrecoColl.Count > 0)
                        {
                            ZerarTotais();
                            Business.Operacoes.Venda.VendaBusiness.AplicarPrecoCalculadoVendaItens(em, venda, tabelaPreco, vendaItemAplicarPrecoColl);
                            retorno = true;
                        }
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception undoes every table already applied and the zeroing together,
                    // then rethrows.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return retorno;
        }

        public static void AtribuirDelivery(VendaVO venda, PedidoAceitoVO pedidoAceito)
        {
            // Copies the accepted order's id, identifier, date and time, provider, freight and fee
            // onto the sale, passing false as the final argument.
            Business.Operacoes.Venda.VendaBusiness.AtribuirDelivery(venda, pedidoAceito.PedidoId, pedidoAceito.IdePedido, pedidoAceito.DataHora, pedidoAceito.Provider, pedidoAceito.Frete, pedidoAceito.Taxa, false);
        }

        /// <summary>
        /// Delegates to StringUtils.NewLine. The messages here pass 2 to separate the explanation
        /// from the instruction that follows.
        /// </summary>
        private static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
