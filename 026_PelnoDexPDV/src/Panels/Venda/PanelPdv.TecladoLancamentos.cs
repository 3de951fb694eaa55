/*
 * Helpers behind the PDV panel's function keys: the dt class reaches the panel through bpt, and
 * uses e.KeyCode in its messages. It checks the sale state, blocks a key while a background worker
 * or a data-entry task is running, and launches an item with a discount through FrmLancaItem.
 * LancamentoPorQuantidade and LancamentoPorPrecoTotal each hold a value typed before the key and a
 * dt reference, and both fields must be set before LancarItem runs. Every LancarItem accepts
 * either a ProdutoVW or a code string as state, resolves a product and passes it to
 * EnfileirarDesenfileirarVendeItem. Exceptions are passed to TratarExcecao and do not propagate.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        private sealed partial class dt
        {
            internal decimal GetAbastecimentoPrecoTotal()
            {
                // No calculation here: the total comes from VendaBusiness for the panel's current
                // Venda.
                return VendaBusiness.GetAbastecimentoPrecoTotalByVenda(bpt.Venda);
            }

            internal string GetAbastecimentoOrigemId()
            {
                // Takes the Abastecimento of the first item found, with a null second argument;
                // the null-conditional makes a missing item or Abastecimento give "?".
                var abastecimento = VendaBusiness.GetVendaItemAbastecimentoFirst(bpt.Venda, null)?.Abastecimento;
                if (abastecimento == null)
                    return "?";
                return abastecimento.OrigemId.ToString();
            }

            internal string GetPedidoDeliveryCodigo()
            {
                return DeliveryBusiness.FormatPedidoDeliveryCodigo(bpt.Venda);
            }

            internal string GetPedidoDeliveryDescricao()
            {
                return DeliveryBusiness.FormatPedidoDeliveryDescricao(bpt.Venda);
            }

            internal bool IsWorkerEmExecucao()
            {
                if (WorkerHelper.IsRunning)
                {
                    // Returning true tells the caller to abort. The toast names both the pressed
                    // key and the running process, so the user knows what is blocking it.
                    bpt.ShowToastWarning(PanelPdv.FormatPrecessoAtualSerConcluido(string.Format("Função '{0}'", e.KeyCode), WorkerHelper.ProcessName));
                    return true;
                }
                return false;
            }

            internal bool IsAguardandoEntradaDeDados()
            {
                if (bpt.IsAguardandoEntradaDeDados())
                {
                    // ProcessName is read only after IsAguardandoEntradaDeDados has returned true.
                    bpt.ShowToastWarning(PanelPdv.FormatPrecessoAtualSerConcluido(string.Format("Função '{0}'", e.KeyCode), bpt.taskEntradaDeDados.ProcessName));
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Short-circuits, so at most one toast is shown: while a worker runs, the data-entry
            /// check and its toast are skipped.
            /// </summary>
            internal bool IsProcessoEmAndamento() => IsWorkerEmExecucao() || IsAguardandoEntradaDeDados();

            /// <summary>
            /// With a KeyCode of F5 this gives "DoKeyDown (F5)", which is used in
            /// FormatEntradaInvalida.
            /// </summary>
            internal string GetNomeProcesso() => "DoKeyDown" + string.Format(" ({0})", e.KeyCode);

            /// <summary>
            /// Parsing must succeed and the value must be strictly above zero. A parsed 0 returns
            /// false even though numeroReal is set to 0.
            /// </summary>
            internal bool TryParsePositivo(string text, out decimal numeroReal) => bpt.TryParse(text, out numeroReal) && numeroReal > decimal.Zero;

            internal void ExibirAvisoEntrada(string text, string formatter)
            {
                // The formatter needs a {0} placeholder for the text. Focus then returns to
                // txtCodigo with its text selected, so the next typing replaces it.
                bpt.ShowWarning(MethodBase.GetCurrentMethod(), string.Format(formatter, text));
                bpt.SetFocus();
                bpt.txtCodigo.SelectAll();
            }

            internal bool IsCodigoPreenchido() => bpt.txtCodigo.Text.Length > 0;

            /// <summary>
            /// All three conditions are required; a focused but read-only box is not editable.
            /// </summary>
            internal bool IsCodigoEditavel() => bpt.txtCodigo.Focused && bpt.txtCodigo.Enabled && !bpt.txtCodigo.ReadOnly;

            internal bool IsEstadoLivre() => AcbrEcfExtension.IsEstadoLivre(bpt.EstadoVenda);

            /// <summary>
            /// Checks Venda for null first, so an ECF state of sale without a loaded Venda still
            /// returns false.
            /// </summary>
            internal bool IsEstadoVenda() => bpt.Venda != null && AcbrEcfExtension.IsEstadoVenda(bpt.EstadoVenda);

            internal bool IsEstadoVendaOuPagamento() => bpt.Venda != null && AcbrEcfExtension.IsEstadoVendaOuPagamento(bpt.EstadoVenda);

            internal bool IsEstadoLivreOuVenda() => IsEstadoLivre() || IsEstadoVenda();

            /// <summary>
            /// Example: state "abc" with key F5 gives "Entrada de DoKeyDown (F5) (abc) inválida."
            /// </summary>
            internal string FormatEntradaInvalida(object entrada) => string.Format("Entrada de {0} ({1}) inválida.", GetNomeProcesso(), entrada);

            internal void MostrarPesoBalanca(TaskCompletionResult<decimal> tcs)
            {
                decimal peso = bpt.ObterPesoBalancaTaskCompletionResult(tcs, null);
                // A weight of zero or less shows nothing on screen.
                if (peso > decimal.Zero)
                {
                    bpt.MostrarMensagemNaTela(bpt.GetMsgAguardandoProduto(string.Format("Qtd: {0}", peso)));
                }
            }

            internal bool IsProdutoDiverso() => bpt.ProdutoDiversoId.HasValue;

            internal void LancarItemComDesconto(object state)
            {
                // All failures, including the InvalidOperationExceptions thrown below, end in the
                // catch. Nothing is enqueued in those cases.
                try
                {
                    // Starts from the panel's quantity. Only a scale barcode that carries a price
                    // replaces it.
                    decimal quantidade = bpt.itemQuantidade;
                    bool isPrecoDaBalanca = false;
                    ProdutoVW produto = null;

                    if (state is ProdutoVW produtoInformado)
                    {
                        produto = produtoInformado;
                    }
                    else if (state is string codigo)
                    {
                        // Scale barcode path: when the barcode resolves to a product, it is used
                        // directly. When the label holds a price, that price overwrites
                        // PrecoTabela on this ProdutoVW instance and the label quantity is used.
                        if (BalancaParametroBusiness.IsCodigoBalanca(codigo))
                        {
                            var (produtoBalanca, quantidadeBalanca, precoBalanca, codigoProduto, isPrecoBalanca) = ProdutoHelper.GetProdutoLeituraBalanca(codigo, bpt.TabelaPrecoId);
                            if (produtoBalanca != null)
                            {
                                produto = produtoBalanca;
                                isPrecoDaBalanca = isPrecoBalanca;
                                if (isPrecoDaBalanca)
                                {
                                    produto.PrecoTabela = precoBalanca;
                                    quantidade = quantidadeBalanca;
                                }
                            }
                            else
                            {
                                // If the barcode gave no product, a lookup is tried with the
                                // product code extracted from it.
                                produto = bpt.GetProduto(codigoProduto);
                            }
                        }
                        // Still null, either because the code is not a scale code or because the
                        // lookups above failed, so the whole code string is tried.
                        produto = produto ?? bpt.GetProduto(codigo);
                    }
                    else
                    {
                        throw new InvalidOperationException(FormatEntradaInvalida(state));
                    }

                    if (produto == null)
                        throw new InvalidOperationException(FormatEntradaInvalida(state));

                    // The product is checked before any dialog opens, so a product without
                    // discount permission never reaches FrmLancaItem.
                    if (!produto.IsPermiteDescontoNaVenda)
                        throw new InvalidOperationException(string.Format("Produto '{0}' ({1}) não permite efetuar venda com desconto.", produto.Id, produto.DefaultText));

                    var args = new FrmLancaItemBusinessArgs
                    {
                        ProdutoId = produto.Id,
                        Descricao = produto.Descricao,
                        PrecoVendaTabela = produto.PrecoTabela,
                        DescontoMaximoPercentual = produto.DescontoMaximoPercentual,
                        EstoqueAtual = produto.EstoqueAtual,
                        Quantidade = quantidade
                    };

                    // The second argument is false when the price came from the scale label. If
                    // the dialog returns false, the operation is cancelled and nothing is
                    // enqueued.
                    if (!FrmLancaItem.EfetuarLancamento(args, !isPrecoDaBalanca, out FrmLancaItemBusinessResult result))
                    {
                        bpt.CancelarOperacao();
                        return;
                    }

                    // Uses the quantity returned by the dialog, not the local one, together with
                    // its discount and surcharge values.
                    var vendeItemArgs = VendeItemArgs.NewInsercaoManual(produto, result.Quantidade);
                    vendeItemArgs.Desconto = result.DescontoValor;
                    vendeItemArgs.Acrescimo = result.AcrescimoValor;
                    bpt.EnfileirarDesenfileirarVendeItem(vendeItemArgs);
                }
                catch (Exception ex)
                {
                    bpt.TratarExcecao(ex, true, false, true);
                }
            }

            internal bool AutorizarAcrescimoPrecoAtacado(decimal pValorTotalLiquido, decimal pAcrescimoValor)
            {
                // Sales with no wholesale-price discount are allowed at once. Otherwise a
                // supervisor must authenticate after seeing the net total and the surcharge, both
                // formatted with 2 decimals.
                if (!VendaBusiness.ContemDescontoPrecoAtacado(bpt.Venda))
                    return true;

                var sb = new StringBuilder();
                sb.AppendFormat("Acréscimo na Venda contendo Preço de Atacado{0}", PanelGenerico.NewLine(2));
                sb.AppendFormat("Total da Venda: {0}{1}", FormaterUtils.FormatCurrency(pValorTotalLiquido, 2), PanelGenerico.NewLine(1));
                sb.AppendFormat("Valor do Acréscimo: {0}", FormaterUtils.FormatCurrency(pAcrescimoValor, 2));
                return FrmAutenticaPessoa.AutenticarSupervisor("Venda", sb.ToString(), MessageExtraIcon.Warning, false);
            }
        }

        private sealed class LancamentoPorQuantidade
        {
            public decimal quantidadeOut;
            public dt keyDown;

            internal void LancarItem(object state)
            {
                try
                {
                    if (state is ProdutoVW produto)
                    {
                        // Authorization comes before enqueuing, and a refusal cancels the
                        // operation.
                        if (!AutorizarQuantidade(produto, null))
                        {
                            keyDown.bpt.CancelarOperacao();
                            return;
                        }
                        keyDown.bpt.EnfileirarDesenfileirarVendeItem(produto, quantidadeOut, false);
                    }
                    else if (state is string codigoOuEan)
                    {
                        if (!AutorizarQuantidade(null, codigoOuEan))
                        {
                            keyDown.bpt.CancelarOperacao();
                            return;
                        }
                        // The raw code is passed on, and the panel resolves it into a product.
                        keyDown.bpt.EnfileirarDesenfileirarVendeItem(codigoOuEan, quantidadeOut, false);
                    }
                    else
                    {
                        throw new InvalidOperationException(keyDown.FormatEntradaInvalida(state));
                    }
                }
                catch (Exception ex)
                {
                    keyDown.bpt.TratarExcecao(ex, true, false, true);
                }
            }

            internal bool AutorizarQuantidade(ProdutoVW pProduto, string pCodigoOuEan)
            {
                // When the configuration flag is off, no supervisor is asked.
                if (!AppConfig.Venda.IsRequerSenhaSupervisorAoInformarQtdeItem)
                    return true;

                if (pProduto == null)
                {
                    pProduto = new ProdutoVW();
                    // When only a code is known, the product is loaded with just Id, Ean,
                    // Descricao and PrecoVenda, the four fields read below; the lambdas name them
                    // through pProduto.
                    pProduto = ProdutoBusiness.GetProdutoByCodigoOrEan(pCodigoOuEan, keyDown.bpt.TabelaPrecoId, ExpressionList.New(new Expression<Func<object>>[]
                    {
                        () => pProduto.Id,
                        () => pProduto.Ean,
                        () => pProduto.Descricao,
                        () => pProduto.PrecoVenda
                    }));
                }

                string extra;
                // If the lookup found nothing, supervisor approval is still required, but the
                // message shows only the quantity.
                if (pProduto != null)
                    extra = keyDown.bpt.FormatExtraProduto("Venda de Item por Quantidade", pProduto.Id, pProduto.Ean, pProduto.Descricao, pProduto.PrecoVenda, quantidadeOut);
                else
                    extra = keyDown.bpt.FormatExtraQuantidade("Venda de Item por Quantidade", quantidadeOut);

                return FrmAutenticaPessoa.AutenticarSupervisor("Venda", extra, MessageExtraIcon.Warning, true);
            }
        }

        private sealed class LancamentoPorPrecoTotal
        {
            public decimal precoTotalOut;
            public dt keyDown;

            internal void LancarItem(object state)
            {
                try
                {
                    ProdutoVW produto;
                    if (state is ProdutoVW produtoInformado)
                    {
                        produto = produtoInformado;
                    }
                    else if (state is string codigo)
                    {
                        // Looks up by code only; unlike the discount path, there is no
                        // scale-barcode handling here.
                        produto = keyDown.bpt.GetProduto(codigo);
                    }
                    else
                    {
                        throw new InvalidOperationException(keyDown.FormatEntradaInvalida(state));
                    }

                    if (produto == null)
                        throw new InvalidOperationException(keyDown.FormatEntradaInvalida(state));

                    // Also guards the division on the next line against a zero price.
                    if (produto.PrecoTabela <= decimal.Zero)
                        throw new InvalidOperationException(string.Format("Produto '{0}' ({1}) não contém Preço de Venda.", produto.Id, produto.DefaultText));

                    // Quantity comes from the total: a total of 10.00 at a price of 3.00 gives a
                    // quotient of 3.3333…. That quotient is passed to AjustarQuantidade with the
                    // price, the total and 4.
                    decimal quantidade = AjustarQuantidade(produto.PrecoTabela, precoTotalOut / produto.PrecoTabela, precoTotalOut, 4);
                    var vendeItemArgs = VendeItemArgs.NewInsercaoManual(produto, quantidade);
                    // No scale weight is requested for this item, since its quantity already comes
                    // from the typed total.
                    vendeItemArgs.IsPodeObterPesoBalanca = false;
                    keyDown.bpt.EnfileirarDesenfileirarVendeItem(vendeItemArgs);
                }
                catch (Exception ex)
                {
                    // Lookup failures and the missing-price error both end here instead of
                    // propagating to the caller.
                    keyDown.bpt.TratarExcecao(ex, true, false, true);
                }
            }
        }
    }
}
