/*
 * Adds items to the current sale through a shared queue, vendeItemQueue. EnfileirarVendeItem
 * checks and resolves a requested item and enqueues it, or enqueues its parts if it is a kit.
 * DesenfileirarVendeItem then drains the queue on a background worker, and each item passes
 * through IncluirVendaItemMostrarNoGridMostrarNaTela into the sale and onto the screen. Accepted
 * delivery orders take a separate path: GerarVendaDeliveryTask builds the arguments for every
 * order item and includes them in one call. ReceiveData.PodeReceber stays false until
 * GerarVendaDeliveryTaskCompleted restores it. Failures clear the queue so that no half-validated
 * items remain.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.NFe.Impressao;
using Veltatec.NFe.Model;
using Veltatec.NFe.Util;
using Veltatec.Util.Lib.Windows;
using Veltatec.Win.UI;
using Veltatec.Win.UI.Extensions;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Constants;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Sistema;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        #region Private Methods

        /// <summary>
        /// Builds one VendeItemArgs per item of the accepted order and uses a single entity manager
        /// for every lookup. The first item with no reference code, no product id, or a product
        /// that AjustePrecoPedidoAceitoItem cannot resolve throws InvalidOperationException, and no
        /// list is returned. Prices, quantities, discount, freight and fee come from the order
        /// item, while code, description and unit come from the resolved product.
        /// </summary>
        private IList<VendeItemArgs> GetVendeItemArgsListFromPedidoItensDelivery(PedidoAceitoVO pedidoAceito)
        {
            var vendeItemArgsList = new List<VendeItemArgs>();

            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var pedidoAceitoItens = DeliveryBusiness.GetPedidoAceitoItens(entityManager, pedidoAceito);

                // Guards the sale-level reset, so ZerarDescontoTaxaFreteDelivery runs at most once
                // even when several items carry an excessive discount.
                var isCanceledVendaDeliverySemDescontoFreteTaxa = false;

                foreach (var item in pedidoAceitoItens)
                {
                    if (item.CodigoZeDelivery == null)
                    {
                        throw new InvalidOperationException(DeliveryHelper.GetPedidoAceitoContemItemComReferenciaNaoInformadaMsg(pedidoAceito));
                    }

                    if (item.ProdutoId == null)
                    {
                        throw new InvalidOperationException(DeliveryHelper.GetPedidoAceitoContemItemComProdutoInvalidoMsg(pedidoAceito, item.CodigoZeDelivery, item.Descricao));
                    }

                    var produto = AjustePrecoPedidoAceitoItem(entityManager, item);
                    if (produto == null)
                    {
                        throw new InvalidOperationException(DeliveryHelper.GetPedidoAceitoContemItemComProdutoInvalidoMsg(pedidoAceito, item.CodigoZeDelivery, item.Descricao));
                    }

                    // Example: PrecoTotal 10.00 with DescontoValor 12.00 asks the operator. If
                    // they agree, this item's discount, freight and fee become zero. If they
                    // refuse, OperationCanceledException abandons the whole order and not just
                    // this item.
                    if (item.PrecoTotal < item.DescontoValor)
                    {
                        var isOK = this.InvokeIfRequired(_ => MessageBoxExtensions.ShowQuestion("ZÉ DELIVERY" + NewLine(), "Desconto do item superior ao preco." + NewLine(2) +
                                                                                                                            $"Item: {item.Descricao}" + NewLine() + "Deseja continuar sem o desconto?"));
                        if (!isOK) throw new OperationCanceledException();

                        item.DescontoValor = 0m;
                        item.FreteValor = 0m;
                        item.TaxaValor = 0m;

                        if (!isCanceledVendaDeliverySemDescontoFreteTaxa)
                        {
                            VendaBusiness.ZerarDescontoTaxaFreteDelivery(Venda);
                            isCanceledVendaDeliverySemDescontoFreteTaxa = true;
                        }
                    }

                    // IsInsercaoManual is false and PedidoAceitoItemZe keeps the original order
                    // item, so later steps can tell these lines come from the order.
                    var vendeItemArgs = new VendeItemArgs
                    {
                        Produto = produto,
                        CodigoOuEan = produto.Ean,
                        Descricao = produto.Descricao,
                        Unidade = produto.Unidade,
                        Preco = item.Preco,
                        Quantidade = item.Quantidade,
                        PrecoTotal = item.PrecoTotal,
                        Desconto = item.DescontoValor,
                        Frete = item.FreteValor,
                        OutrasDespesas = item.TaxaValor,
                        IsInsercaoManual = false,
                        PedidoAceitoItemZe = item
                    };

                    vendeItemArgsList.Add(vendeItemArgs);
                }
            }

            return vendeItemArgsList;
        }

        /// <summary>
        /// Receiving is paused and the sale started before the order is attached, so the items land
        /// in a sale already tied to the order. The finally block restores data entry and the grid
        /// even when building or including the items throws. PodeReceber is deliberately left false
        /// here and is restored only by the completion handler.
        /// </summary>
        private void GerarVendaDeliveryTask(PedidoAceitoVO pedidoAceito)
        {
            ReceiveData.PodeReceber = false;
            IniciarVendaSeEstiverLivre();
            VendaHelper.AtribuirDelivery(Venda, pedidoAceito);
            try
            {
                MostrarMensagemCarregandoAguarde();
                DesativarEntradaDeDados();
                EsconderGridCupom();
                var vendeItemArgsList = GetVendeItemArgsListFromPedidoItensDelivery(pedidoAceito);
                IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgsList);
            }
            finally
            {
                AtivarEntradaDeDados();
                MostrarGridCupom();
            }
        }

        /// <summary>
        /// On cancel, only the loader is hidden. On fault, the screen goes back to the last valid
        /// item before the exception is reported. On success, the idle message is shown only if the
        /// sale is still free. The finally block reopens receiving in every case, including when
        /// this handler itself throws.
        /// </summary>
        private void GerarVendaDeliveryTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                HideLoader();
                if (tcs.IsCanceled) return;
                if (tcs.IsFaulted)
                {
                    LimparOuMostrarUltimoItemValidoNaTela();
                    TratarExcecaoVendaDelivery(tcs.Exception);
                    return;
                }
                if (EstadoVenda.IsEstadoLivre()) MostrarMensagemCaixaLivreNaTela();
            }
            catch (Exception ex)
            {
                TratarExcecaoVendaDelivery(ex);
            }
            finally
            {
                ReceiveData.PodeReceber = true;
            }
        }

        /// <summary>
        /// Starts the drain on a worker, with DesenfileirarVendeItemTaskCompleted as its
        /// continuation; that continuation may call this method again.
        /// </summary>
        private void DesenfileirarVendeItem()
        {
            RunWorker(DesenfileirarVendeItemTask, DesenfileirarVendeItemTaskCompleted);
        }

        /// <summary>
        /// Starts a sale if none is active, then includes queued items until the queue is empty. It
        /// returns the product of the last included item, or null if the queue was already empty.
        /// </summary>
        private ProdutoVW DesenfileirarVendeItemTask()
        {
            IniciarVendaSeEstiverLivre();

            ProdutoVW lastProdutoVW = null;
            while (ContemVendeItemQueue())
            {
                var vendeItemArgs = vendeItemQueue.Dequeue();

                // Only the last item of the current batch asks for a subtotal refresh. Example:
                // three queued kit parts pass false, false, then true.
                var isSubTotalUpdated = !ContemVendeItemQueue();

                lastProdutoVW = IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgs, isSubTotalUpdated);
            }

            FocusGb();
            MakerSales();

            return lastProdutoVW;
        }

        /// <summary>
        /// A fault clears the queue, so the items still waiting are dropped, and then restores
        /// focus and the screen by sale state. A non-null result with new items queued meanwhile
        /// starts another drain, and the loader stays visible. A null result means nothing was
        /// included, so the description is cleared.
        /// </summary>
        private void DesenfileirarVendeItemTaskCompleted(TaskCompletionResult<ProdutoVW> tcs)
        {
            try
            {
                if (tcs.IsCanceled)
                {
                    HideLoader();
                    return;
                }

                if (tcs.IsFaulted)
                {
                    vendeItemQueue.Clear();
                    HideLoader();
                    SetFocus();
                    if (EstadoVenda.IsEstadoLivreOuVendaOuPagamento()) LimparOuMostrarUltimoItemValidoNaTela();
                    else LimparDescricaoNaTela();
                    TratarExcecao(tcs.Exception, true, true, false);
                }
                else if (tcs.Result != null)
                {
                    if (ContemVendeItemQueue())
                    {
                        DesenfileirarVendeItem();
                    }
                    else
                    {
                        HideLoader();
                        MostrarImagemProdutoNaTelaTask(tcs.Result);
                    }
                }
                else
                {
                    LimparDescricaoNaTela();
                    vendeItemQueue.Clear();
                    HideLoader();
                }
            }
            catch (Exception ex)
            {
                TratarExcecao(ex, true, true, false);
            }
        }

        /// <summary>
        /// Validates and resolves one requested item, and enqueues it only if every check passes.
        /// Several paths return quietly without enqueueing: a product selection is cancelled, the
        /// product is not found, an authorization is refused, a quantity check fails, or a scale
        /// weighing is pending. Any exception clears the queue, cancels the operation and is
        /// rethrown.
        /// </summary>
        private void EnfileirarVendeItem(VendeItemArgs vendeItemArgs)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    throw new InvalidOperationException("Modo Intervenção, impossível efetuar venda.");
                }

                if (AppConfig.Ambiente.IsModoInoperante)
                {
                    throw new InvalidOperationException("Modo Inoperante, impossível efetuar venda.");
                }

                // A null Venda passes this check, since the sale may not have started yet.
                if (Venda != null && Venda.Estado != VendaEstadoEnum.EmAndamento)
                {
                    throw new InvalidOperationException($"Estado '{EnumUtils.Description(Venda.Estado)}' não permite está operação.");
                }

                // The code checks apply only when no product object was supplied. A supplied
                // product bypasses the empty and numeric-code rules.
                if (vendeItemArgs.Produto == null && string.IsNullOrEmpty(vendeItemArgs.CodigoOuEan))
                {
                    throw new InvalidOperationException($"{CODIGO_GTIN_EAN} não pode ser vázio.");
                }

                if (vendeItemArgs.Produto == null && !StringUtils.HasOnlyNumericChars(vendeItemArgs.CodigoOuEan))
                {
                    throw new InvalidOperationException($"{CODIGO_GTIN_EAN} '{vendeItemArgs.CodigoOuEan}' inválido.");
                }

                // While the sale is free, an item may be sold only after the register has been
                // opened; msg carries the reason given by the helper.
                if (EstadoVenda.IsEstadoLivre() && !RegistradoraHelper.ContemAbertura(out var msg))
                {
                    throw new InvalidOperationException(msg);
                }

                if (vendeItemArgs.Produto == null)
                {
                    // For scale labels, a found product replaces the code with its Id, and price
                    // and quantity are overwritten only when the values came from the scale. If no
                    // product is found but a code is returned, that code is used in the not-found
                    // message. Either way, a second weighing is suppressed.
                    if (BalancaParametroBusiness.IsCodigoBalanca(vendeItemArgs.CodigoOuEan))
                    {
                        var (produto, quantidade, preco, codigoOuEan, fromBalanca) = ProdutoHelper.GetProdutoLeituraBalanca(vendeItemArgs.CodigoOuEan, TabelaPrecoId);

                        if (produto != null)
                        {
                            vendeItemArgs.Produto = produto;
                            vendeItemArgs.CodigoOuEan = Convert.ToString(produto.Id);

                            if (fromBalanca)
                            {
                                vendeItemArgs.Preco = preco;
                                vendeItemArgs.Quantidade = quantidade;
                            }
                        }
                        else if (!string.IsNullOrEmpty(codigoOuEan))
                        {
                            vendeItemArgs.CodigoOuEan = codigoOuEan;
                        }

                        vendeItemArgs.IsPodeObterPesoBalanca = false;
                    }
                    else
                    {
                        var produtoVWs = ProdutoBusiness.GetProdutosByCodigoOrEanOrReferencia(vendeItemArgs.CodigoOuEan, TabelaPrecoId, AppConfig.Venda.CampoPrioridadePesquisaProduto);

                        // When more than one product matches, the operator picks one. Cancelling
                        // the picker returns without clearing the queue or showing an error.
                        if (produtoVWs.Count > 1)
                        {
                            if (!FrmProdutoSelcionaItemList.SelecionarProduto(FrmMain, vendeItemArgs.CodigoOuEan, produtoVWs, out var newProduto))
                                return;

                            vendeItemArgs.Produto = newProduto;
                        }
                        else
                        {
                            vendeItemArgs.Produto = produtoVWs.FirstOrDefault();
                        }

                        if (vendeItemArgs.Produto != null)
                        {
                            vendeItemArgs.CodigoOuEan = Convert.ToString(vendeItemArgs.Produto.Id);
                        }
                    }
                }

                // A product that is not found is reported on screen, by sound and in the operator
                // log. When the configuration demands it, the loop repeats supervisor
                // authentication until it succeeds, and only then returns without enqueueing.
                if (vendeItemArgs.Produto is null)
                {
                    AtribuirValoresPadroesPanelItem();
                    var message = $"{CODIGO_GTIN_EAN} '{vendeItemArgs.CodigoOuEan}' não localizado";
                    MostrarMensagemNaTela(message, Color.DarkRed);
                    LimparDescricaoNaTela();
                    SistemaUtils.ProdutoNaoLocalizaPlay(this);
                    GravarLogOperadorTask(message);

                    if (!AppConfig.Venda.IsRequerSenhaSupervisorCodigoOuEanNaoLocalizado)
                    {
                        return;
                    }

                    var isOk = false;

                    while (!isOk)
                    {
                        isOk = FrmAutenticaPessoa.AutenticarSupervisor("Venda", message + ".");
                    }

                    return;
                }

                if (vendeItemArgs.Produto.IsServico)
                {
                    throw new InvalidOperationException($"{CODIGO_GTIN_EAN} '{vendeItemArgs.Produto.Id}' ({vendeItemArgs.Produto.DefaultText}) é serviço, não é permitido essa operação de venda.");
                }

                AtribuirAliquotaIvaAoItem(vendeItemArgs);

                // Weighing runs asynchronously. ObterPesoBalancaVendeItemCompleted receives the
                // same args, so this call returns now and enqueues nothing.
                if (IsObterPesoBalanca(vendeItemArgs))
                {
                    ObterPesoBalanca(false, tcs => ObterPesoBalancaVendeItemCompleted(vendeItemArgs, tcs));
                    return;
                }

                // This is the gross total before any discount, for example 2.5 × 4.00 = 10.00. It
                // is passed by ref to the supervisor message builders below, which may change it.
                var precoTotal = vendeItemArgs.Preco * vendeItemArgs.Quantidade;

                // An item added to a delivery sale is refused outright when the order was paid
                // online; otherwise it needs a supervisor. A refusal clears the queue.
                if (IsVendaDelivery())
                {
                    var title = DeliveryBusiness.FormatPedidoDeliveryDescricao(Venda);

                    if (DeliveryHelper.IsFormaPagamentoOnline(Venda))
                    {
                        throw new InvalidOperationException(FormatMessageNaoPermiteAterarItem(title));
                    }

                    if (!FrmAutenticaPessoa.AutenticarSupervisor(title, GetMessageCodigoOuEanSolicitaAutorizacaoSupervisor(title, ref vendeItemArgs, ref precoTotal)))
                    {
                        vendeItemQueue.Clear();
                        return;
                    }
                }

                // Only manual insertions into an unchanged pre-sale are checked. Configuration may
                // forbid the change, or require a supervisor for it, before the pre-sale is
                // flagged as altered.
                if (IsPreVendaNaoAlterada() && vendeItemArgs.IsInsercaoManual)
                {
                    var title = EnumUtils.Description(VendaTipoEnum.Pdv);

                    if (!AppConfig.PreVenda.IsPermiteAlterarItem)
                    {
                        throw new InvalidOperationException(FormatMessageNaoPermiteAterarItem(title));
                    }

                    if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoAlterarItem &&
                        !FrmAutenticaPessoa.AutenticarSupervisor(title, GetMessageCodigoOuEanSolicitaAutorizacaoSupervisor(title, ref vendeItemArgs, ref precoTotal)))
                    {
                        vendeItemQueue.Clear();
                        return;
                    }

                    VendaBusiness.AtribuirPreVendaAlterada(Venda);
                }

                // A kit is never enqueued itself; each of its parts is. Example: kit quantity 2
                // with a part quantity of 3 enqueues 6 of that part at the kit row's price, with
                // ProdutoPrincipalId pointing back to the kit. An empty kit, an invalid part or a
                // part with no price throws.
                if (vendeItemArgs.Produto.IsKit)
                {
                    using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                    {
                        var produtoKitCollection = ProdutoBusiness.GetAllProdutoKiCollection(entityManager, vendeItemArgs.Produto.Id);

                        if (produtoKitCollection.Count == 0)
                            throw new InvalidOperationException($"Produto '{vendeItemArgs.Produto.Id}' ({vendeItemArgs.Produto.DefaultText}) é Kit, porém não contêm seus respectivos itens.");

                        foreach (var produtoKitVO in produtoKitCollection)
                        {
                            var produtoChild = ProdutoBusiness.GetProdutoByCodigo(entityManager, produtoKitVO.ProdutoId, TabelaPrecoId);

                            if (produtoChild == null)
                                throw new InvalidOperationException($"Produto Kit '{produtoKitVO.ProdutoId}' inválido.");

                            if (produtoKitVO.PrecoVenda <= 0)
                                throw new InvalidOperationException($"Produto Kit '{produtoKitVO.ProdutoId}' não contém Preço de Venda.");

                            if (!ChecarSePodeVenderQuantidade(vendeItemArgs.Produto, vendeItemArgs.Quantidade,
                                vendeItemArgs.Preco, precoTotal))
                                return;

                            // Appends an asterisk to the part's description before it is enqueued.
                            produtoChild.Descricao += "*";

                            var kitVendeItemArgs = new VendeItemArgs
                            {
                                Produto = produtoChild,
                                Quantidade = vendeItemArgs.Quantidade * produtoKitVO.Quantidade,
                                Preco = produtoKitVO.PrecoVenda,
                                ProdutoPrincipalId = vendeItemArgs.Produto.Id,
                                Observacao = vendeItemArgs.Observacao,
                                VendaItemAdicionalList = vendeItemArgs.VendaItemAdicionalList
                            };

                            vendeItemQueue.Enqueue(kitVendeItemArgs);
                        }
                        return;
                    }
                }

                // Fuel can be sold only through a fueling record (Abastecimento), not by code
                // entry.
                if (vendeItemArgs.Produto.IsCombustivel && vendeItemArgs.Abastecimento == null)
                {
                    throw new InvalidOperationException($"{CODIGO_GTIN_EAN} '{vendeItemArgs.Produto.Id}' ({vendeItemArgs.Produto.DefaultText}) é combustível, não é permitido essa operação de venda.");
                }

                if (!ChecarSePodeVenderQuantidade(vendeItemArgs.Produto, vendeItemArgs.Quantidade, vendeItemArgs.Preco, precoTotal))
                    return;

                // When fueling is enabled and configured this way, every non-fuel item typed in
                // needs a seller to authenticate, and that seller is recorded as VendedorOrigem.
                if (AppConfig.Abastecimento.IsHabilita && AppConfig.Abastecimento.IsRequerSenhaVendedorAoLancarItem
                                                       && !vendeItemArgs.Produto.IsCombustivel && vendeItemArgs.Abastecimento == null)
                {
                    var msgExtra = FormatExtraProduto("Venda de Produto com Abastecimento", vendeItemArgs.Produto, vendeItemArgs.Quantidade, precoTotal);

                    if (!FrmAutenticaPessoa.AutenticarVendedor("Venda", msgExtra, out var vendedor))
                        return;

                    vendeItemArgs.VendedorOrigem = vendedor;
                }

                // Unlike most other refusals, a stock refusal also clears the queue.
                if (!ChecarSePodeVenderComEstoqueInsuficiente(vendeItemArgs.Produto, vendeItemArgs.Quantidade, precoTotal))
                {
                    vendeItemQueue.Clear();
                    return;
                }

                // These three run in this order, and each may replace the args through ref, so the
                // checks below see the adjusted values.
                AtribuirValoresPadroesVendaAoItem(ref vendeItemArgs);
                AplicarDescontosCondicionais(ref vendeItemArgs);
                AplicarEstoquesDisponiveis(ref vendeItemArgs);

                var produtoVW = vendeItemArgs.Produto;

                // Products without fractional stock reject non-integer quantities after the
                // adjustments above.
                if (!produtoVW.IsEstoqueFracionado)
                {
                    if (IsQuantidadeFracionada(vendeItemArgs))
                    {
                        throw new InvalidOperationException($"Produto '{produtoVW.Id}' ({produtoVW.DefaultText}) não permite efetuar venda com quantidade fracionada.");
                    }
                }

                // The product's fixed percentage discount applies only when no discount or
                // surcharge is already set. It is computed from precoTotal through
                // FinancialsUtils.GetRealValue.
                if (produtoVW.DescontoFixoPercentual > 0 && vendeItemArgs.Desconto == 0 && vendeItemArgs.Acrescimo == 0)
                {
                    vendeItemArgs.Desconto = FinancialsUtils.GetRealValue(precoTotal, produtoVW.DescontoFixoPercentual);
                }

                // For an NFC-e item, the product's CFOP must be all digits.
                if (vendeItemArgs.IsNfce && !StringUtils.HasOnlyNumericChars(produtoVW.Cfop))
                {
                    throw new InvalidOperationException($"Produto '{produtoVW.Id}' com CFOP ({produtoVW.Cfop}) inválido.");
                }

                if (AppConfig.Epharma.IsHabilita && Venda != null)
                {
                    EpharmaHelper.ChecarSeExisteTransacaoDeAutorizacaoOuVendaOuSeExisteItemNoCupom(Venda, vendeItemArgs.Produto);
                }

                // The item reaches the queue only after every check above has passed.
                vendeItemQueue.Enqueue(vendeItemArgs);
            }
            catch (Exception)
            {
                vendeItemQueue.Clear();
                CancelarOperacao();
                throw;
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions. The quantity
                // multiplier goes back to 1 and the cursor back to normal.
                itemQuantidade = 1;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Wraps a typed code and quantity as a manual insertion, then follows the shared
        /// enqueue-and-drain path.
        /// </summary>
        private void EnfileirarDesenfileirarVendeItem(string codigoOuEan, decimal quantidade, bool isPodeObterPesoBalanca)
        {
            var vendeItemArgs = VendeItemArgs.NewInsercaoManual(codigoOuEan, quantidade);
            vendeItemArgs.IsPodeObterPesoBalanca = isPodeObterPesoBalanca;
            EnfileirarDesenfileirarVendeItem(vendeItemArgs);
        }

        /// <summary>
        /// Same as the code overload, but starts from a product that is already known, which skips
        /// the code checks and the lookup.
        /// </summary>
        private void EnfileirarDesenfileirarVendeItem(ProdutoVW produto, decimal quantidade, bool isPodeObterPesoBalanca)
        {
            var vendeItemArgs = VendeItemArgs.NewInsercaoManual(produto, quantidade);
            vendeItemArgs.IsPodeObterPesoBalanca = isPodeObterPesoBalanca;
            EnfileirarDesenfileirarVendeItem(vendeItemArgs);
        }

        /// <summary>
        /// Does nothing while attending a delivery. After the enqueue, a worker starts if anything
        /// was queued. If nothing was, any pending data entry is aborted. Exceptions from
        /// EnfileirarVendeItem reach the caller.
        /// </summary>
        private void EnfileirarDesenfileirarVendeItem(VendeItemArgs vendeItemArgs)
        {
            if (IsAtendimentoDelivery())
            {
                return;
            }

            EnfileirarVendeItem(vendeItemArgs);

            if (ContemVendeItemQueue())
            {
                DesenfileirarVendeItem();
            }
            else if (IsAguardandoEntradaDeDados())
            {
                AbortarEntradaDeDados();
            }
        }

        /// <summary>
        /// With a product, checks the consumer-identification limit and then adds the item through
        /// VendaHelper, which supplies the item id. Without a product, the id already carried by
        /// the args is used. The returned result copies the args' values for the grid.
        /// </summary>
        private VendeItemResult IncluirVendaItem(VendeItemArgs vendeItemArgs)
        {
            var itemId = vendeItemArgs.ItemId;

            if (vendeItemArgs.Produto != null)
            {
                if (IsSolicitarIdentificacaoConsumidorQuandoAtingirLimiteMax())
                {
                    var valorGerado = GetValorGeradoVenda(vendeItemArgs);

                    var valorAbertoOuPendente = GetValorAbertoOuPendenteVenda(vendeItemArgs);

                    var valorAtualVenda = valorGerado + valorAbertoOuPendente;

                    // Example: a limit of 500, 450 already generated and 100 open or pending gives
                    // 550 > 500, so a consumer must be identified unless a CPF/CNPJ is already on
                    // the sale.
                    if (valorAtualVenda > LimiteMaxSemIdentificacao)
                    {
                        var cliente = VendaBusiness.GetConsumidorIdentificado(Venda);
                        var cpfCnpj = cliente?.CpfCnpj ?? string.Empty;

                        if (string.IsNullOrEmpty(cpfCnpj))
                        {
                            var msgLimiteMaxSemIdentificacaoExcedido = VendaHelper.GetMsgLimiteMaxSemIdentificacaoExcedido(valorAtualVenda, Venda.Modelo);

                            if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                            {
                                msgLimiteMaxSemIdentificacaoExcedido += NewLine(1) + "* Requer CPF/CNPJ válido.";
                            }

                            if (valorAbertoOuPendente > 0)
                            {
                                msgLimiteMaxSemIdentificacaoExcedido += NewLine(2) + $"Caso contrário, conclua ou cancele a mesma.";
                            }

                            // Declining the question or the consumer edit throws
                            // OperationCanceledException with an empty message, and the item is
                            // not added.
                            if (!MessageBoxExtensions.ShowQuestion(msgLimiteMaxSemIdentificacaoExcedido))
                            {
                                throw new OperationCanceledException(string.Empty);
                            }

                            if (!FrmConsumidorEditaByVenda.EditarConsumidor(Venda))
                            {
                                throw new OperationCanceledException(string.Empty);
                            }

                            MostrarMensagemEstadoVendaNaTela();
                        }
                    }
                }

                itemId = VendaHelper.IncluirVendaItem(Venda, vendeItemArgs);
            }

            var vendeItemResult = new VendeItemResult
            {
                Item = itemId,
                CodigoOuEan = vendeItemArgs.CodigoOuEan,
                Descricao = vendeItemArgs.Descricao,
                Unidade = vendeItemArgs.Unidade,
                Quantidade = vendeItemArgs.Quantidade,
                Preco = vendeItemArgs.Preco,
                Desconto = vendeItemArgs.Desconto,
                PrecoTotal = vendeItemArgs.PrecoTotal,
                Comanda = vendeItemArgs.ComandaOrigem,
                Vendedor = vendeItemArgs.VendedorOrigem,
                DataHora = vendeItemArgs.DataHoraOrigem,
                IsPromocaoAtiva = vendeItemArgs.IsPromocaoAtiva,
                Produto = vendeItemArgs.Produto
            };

            // Including item 1 moves the sale state to Iniciou, marking the start of a new sale.
            if (itemId == 1) EstadoVenda = EstadoVenda.Iniciou;
            return vendeItemResult;
        }

        /// <summary>
        /// Runs the item through the adjusters in fixed order, includes it, adds it to the item
        /// list and shows it. When asked, the subtotal is refreshed even if inclusion failed.
        /// Cancellation and InvalidOperationException pass through unchanged. Any other exception
        /// is wrapped with the product id and the inner message.
        /// </summary>
        private ProdutoVW IncluirVendaItemMostrarNoGridMostrarNaTela(VendeItemArgs vendeItemArgs, bool isAtualizarSubTotal = false)
        {
            try
            {
                ProdutoVW produto = null;

                try
                {
                    MostrarMensagemCarregando();
                    AjustarFiadoOnTimeParaItem(ref vendeItemArgs);
                    AjustarEncerranteParaItem(ref vendeItemArgs);
                    AjustarGarcomParaItem(ref vendeItemArgs);
                    AjustarAbastecimentoParaItem(ref vendeItemArgs);
                    AjustarReimpressaoVendaParaItem(ref vendeItemArgs);
                    AjustarAtendimentoPorPessoaParaItem(ref vendeItemArgs);
                    AjustarFichaParaItem(ref vendeItemArgs);
                    AjustarOsParaItem(ref vendeItemArgs);
                    AjustarNfBalcaoEntregaParaItem(ref vendeItemArgs);
                    AjustarPedidoParaItem(ref vendeItemArgs);
                    AjustarComposicaoAvaliacaoParaItem(ref vendeItemArgs);
                    AjustarVenderEmbalagemParaItem(ref vendeItemArgs);
                    MostrarMensagemCarregando($"Vendendo {vendeItemArgs.CodigoOuEan}");
                    var vendeItemResult = IncluirVendaItem(vendeItemArgs);
                    IncluirItemNaListaVendaItem(vendeItemResult, vendeItemArgs);
                    IncluirItemMostrarNoGridMostrarNaTela(vendeItemResult, vendeItemArgs);
                    produto = vendeItemResult.Produto;
                }
                finally
                {
                    if (isAtualizarSubTotal)
                    {
                        AtualizarSubTotalVenda();
                    }
                }

                return produto;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Falha ao vender produto '{vendeItemArgs.Produto.Id}':{NewLine(2)}{e.Message}.", e);
            }
        }

        #endregion
    }
}
