/*
 * Helper members of the sale panel. They clear the on-screen totals, read the typed quantity, run
 * work in the background with FrmMain's header bar switched off, and create a logger lazily. They
 * also forward sale-type checks for the current Venda to VendaBusiness. The two gate methods put a
 * supervisor login in front of sales that go past stock or past a product's maximum quantity. Each
 * gate returns true when no limit applies, or returns the result of the supervisor login. Label
 * changes are queued with PostCallback instead of being set directly.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Client;
using Veltatec.NFe.SchemaXML;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using log4net;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using FormaterUtils = Veltatec.Base.Utils.FormaterUtils;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        /// <summary>
        /// With isZerarTotal false, only the current item's unit and total price are reset. With
        /// true, the sale summary labels are also set to zero and hidden along with their caption
        /// labels.
        /// </summary>
        private void ZerarTotalItemNaTela(bool isZerarTotal)
        {
            MostrarPrecoUnitarioNaTela(decimal.Zero);
            MostrarPrecoTotalNaTela(decimal.Zero);

            if (!isZerarTotal) return;

            lblValorTotal.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));
            lblTotalItens.PostCallback(label => label.Text = "0");

            // The values are zeroed before the labels are hidden, so any later code that shows
            // them again starts from zero, not from the previous sale.
            lblValorVenda.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));
            lblValorDescontos.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));
            lblValorAcrescimos.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));
            lblValorServicos.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));
            lblValorPagamentos.PostCallback(label => label.Text = FormaterUtils.FormatDecimal(0));

            // lblValorFrete is hidden here but its text is not reset in this method.
            lblValorVenda.PostCallback(label => label.Visible = false);
            lblValorVendaInfo.PostCallback(label => label.Visible = false);
            lblValorFrete.PostCallback(label => label.Visible = false);
            lblValorFreteInfo.PostCallback(label => label.Visible = false);
            lblValorDescontos.PostCallback(label => label.Visible = false);
            lblValorDescontosInfo.PostCallback(label => label.Visible = false);
            lblTotalItens.PostCallback(label => label.Visible = false);
            lblTotalItensInfo.PostCallback(label => label.Visible = false);
            lblValorAcrescimos.PostCallback(label => label.Visible = false);
            lblValorAcrescimosInfo.PostCallback(label => label.Visible = false);
            lblValorServicos.PostCallback(label => label.Visible = false);
            lblValorServicosInfo.PostCallback(label => label.Visible = false);
            lblValorPagamentos.PostCallback(label => label.Visible = false);
            lblValorPagamentosInfo.PostCallback(label => label.Visible = false);
        }

        /// <summary>
        /// For example, ("Cancelar", "Pagamento") gives "Cancelar requer processo atual (Pagamento)
        /// concluído, aguarde."
        /// </summary>
        private static string FormatPrecessoAtualSerConcluido(string operacao, string nome)
        {
            return $"{operacao} requer processo atual ({nome}) concluído, aguarde.";
        }

        /// <summary>
        /// Falls back to 1 when lblQtde does not parse, so an empty label means quantity 1. A
        /// parsed zero or negative value is returned unchanged.
        /// </summary>
        private decimal GetQtde()
        {
            if (!TryParse(lblQtde.Text, out var qtde))
                qtde = 1;
            return qtde;
        }

        #region Callers

        /// <summary>
        /// Hiding the loader means replacing the loading text with the sale-state message.
        /// </summary>
        private void HideLoader()
        {
            MostrarMensagemEstadoVendaNaTela();
        }

        /// <summary>
        /// All three RunWorker overloads pass WorkerHelper one callback that disables FrmMain's
        /// header bar and one that enables it again, together with the work and its completion
        /// handler.
        /// </summary>
        private void RunWorker(Action action, Action<TaskCompletionResult> actionCompleted)
        {
            WorkerHelper.RunTaskContinueWith(action, actionCompleted, () => FrmMain.DesabilitarHeaderBar(), ()=> FrmMain.HabilitarHeaderBar());
        }

        private void RunWorker<T>(Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            WorkerHelper.RunTaskContinueWith(function, actionCompleted, () => FrmMain.DesabilitarHeaderBar(), ()=> FrmMain.HabilitarHeaderBar());
        }

        /// <summary>
        /// This overload takes an asynchronous function, and its result arrives through
        /// TaskCompletionResult&lt;T&gt;.
        /// </summary>
        private void RunWorker<T>(Func<Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted)
        {
            WorkerHelper.RunTaskContinueWith(function, actionCompleted, () => FrmMain.DesabilitarHeaderBar(), () => FrmMain.HabilitarHeaderBar());
        }

        private void MostrarMensagemCarregando()
        {
            MostrarMensagemCarregando(null);
        }

        /// <summary>
        /// "..." is added only to a non-empty message. A null message goes through unchanged, as
        /// the parameterless overload does.
        /// </summary>
        private void MostrarMensagemCarregando(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
                msg += "...";
            MostrarMensagemNaTela(msg);
        }

        private void MostrarMensagemCarregandoAguarde()
        {
            MostrarMensagemCarregando("Aguarde");
        }

        private void CarregarPanelPagamento()
        {
            FrmMain.AtivarAbaPagamento();
        }

        /// <summary>
        /// Both RunTask overloads forward to BackgroundWorkerHelper with this panel as the owner
        /// and the fixed argument 0.01.
        /// </summary>
        private void RunTask(string msg, Action action)
        {
            BackgroundWorkerHelper.RunTask(this, msg, action, 0.01);
        }

        private T RunTask<T>(string msg, Func<T> function)
        {
            return BackgroundWorkerHelper.RunTask(this, msg, function, 0.01);
        }

        /// <summary>
        /// The logger is built on the first call and cached in _logger, so a later change of
        /// operator does not rename it. Its name is the operator's DefaultText plus the declaring
        /// type name. With no operator the name becomes " PanelPdv", with a leading space.
        /// </summary>
        private ILog GetLogger()
        {
            if (ReferenceEquals(_logger, null))
            {
                var loggerName = $"{Operador?.DefaultText} {MethodBase.GetCurrentMethod().DeclaringType.Name}";
                _logger = LogManager.GetLogger(loggerName);
            }

            return _logger;
        }
        #endregion

        /// <summary>
        /// True while vendeItemQueue still holds queued item sales.
        /// </summary>
        internal bool ContemVendeItemQueue() => vendeItemQueue.Any();

        /// <summary>
        /// These predicates only pass the current Venda to VendaBusiness.
        /// </summary>
        private bool IsPreVendaNaoAlterada()
        {
            return VendaBusiness.IsPreVendaNaoAlterada(Venda);
        }

        private bool IsVendaPadrao()
        {
            return VendaBusiness.IsVendaPadrao(Venda);
        }

        private bool IsPreVenda()
        {
            return VendaBusiness.IsPreVenda(Venda);
        }

        private bool IsVendaDelivery()
        {
            return VendaBusiness.IsVendaDelivery(Venda);
        }

        private bool IsVendaZeDelivery()
        {
            return VendaBusiness.IsVendaZeDelivery(Venda);
        }

        /// <summary>
        /// Returns true with no check when the configuration allows selling on insufficient stock
        /// or the product does not control stock. Otherwise the quantity is compared with the
        /// partial stock. A quantity equal to the stock passes. With stock 3 and quantity 5, a
        /// supervisor prompt opens showing the product details and current stock.
        /// </summary>
        private bool ChecarSePodeVenderComEstoqueInsuficiente(ProdutoVW produto, decimal quantidade,
                                                              decimal precoTotal)
        {
            if (AppConfig.Venda.IsPermiteVenderProdutoComEstoqueInsuficiente || !produto.IsControlarEstoque) return true;
            var estoqueAtual = ProdutoBusiness.GetEstoqueParcial(produto);
            if (quantidade <= estoqueAtual) return true;

            var extra = $"{FormatExtraProduto("Venda de Produto com Estoque Insuficiente", produto, quantidade, precoTotal)}{NewLine(1)}Estoque Atual: {FormaterUtils.FormatDoubleOrLong(estoqueAtual, -1)}";
            // InvokeIfRequired runs the supervisor login against FrmMain, and the login's result
            // becomes the answer.
            return FrmMain.InvokeIfRequired(form =>FrmAutenticaPessoa.AutenticarSupervisor(form, "Venda", extra, SupervisorCredencialEnum.VendaProduto));
        }

        private bool ChecarSePodeVenderQuantidade(ProdutoVW produto, decimal quantidade, decimal precoVenda,
                                                  decimal precoTotal)
        {
            // A maximum of zero means the product has no quantity limit.
            if (produto.QuantidadeMaximaVenda == decimal.Zero) return true;

            var qtdeVenda = quantidade;

            // Once the sale has an Id, the quantity of this product already in the sale is added.
            // For example, with a maximum of 10, 8 already sold and 3 more requested, the total is
            // 11, which goes past the limit and asks for a supervisor.
            if (Venda?.Id != null)
            {
                qtdeVenda =
                    VendaBusiness.GetQuantidadeTotalItemByProduto(Venda, produto) + quantidade;
            }

            var idOuEan = GetProdutoIdOuEan(produto);

            var extra = new StringBuilder();

            if (produto.QuantidadeMaximaVenda < qtdeVenda)
            {
                extra.AppendFormat("Venda de Item com Quantidade Excedida{0}", NewLine(2));
                extra.AppendFormat("Produto: {0} ({1}){2}", idOuEan, produto.DefaultText, NewLine(1));
                extra.AppendFormat("Qtde Máxima: {0}{1}",FormaterUtils.FormatDoubleOrLong(produto.QuantidadeMaximaVenda,-1), NewLine(1));
                extra.AppendFormat("Qtde Informada: {0}{1}", FormaterUtils.FormatDoubleOrLong(qtdeVenda, -1), NewLine(1));
                extra.AppendFormat("Pr. Venda: {0}{1}", FormaterUtils.FormatCurrency(precoVenda), NewLine(1));
                extra.AppendFormat("Pr. Total: {0}", FormaterUtils.FormatCurrency(precoTotal));

                // Unlike the stock check, no SupervisorCredencialEnum value is passed here.
                return FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "Venda", extra.ToString()));
            }


            return true;
        }

        /// <summary>
        /// Designer components are disposed only on the disposing path and before base disposal.
        /// When disposing is false, only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
