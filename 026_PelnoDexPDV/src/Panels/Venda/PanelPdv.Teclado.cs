/*
 * Maps the point-of-sale panel's keyboard shortcuts to sale operations such as cancelling, setting
 * quantity or total price, repeating items, discounts, fees, finalization, customer identification
 * and comanda import. DoKeyDown tests the key and its modifiers in a single if/else-if chain, so
 * only the first matching branch runs. That branch marks the key handled and suppressed and then
 * performs its action. Most branches first stop while a product EAN entry is pending or the
 * register's sale is closed. Several branches register a callback with AguardarEntradaDeDados that
 * runs when the operator next enters a product, so later input depends on that pending mode and on
 * the current Venda.
 */
namespace PelnoDex.PDV.Panels.Venda
{
    #region Imports

    using Veltatec.Base.Utils;
    using PelnoDex.PDV.Gui.Forms;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Integrator.Lib;
    using Veltatec.NFe.Model.Enums;
    using Veltatec.Win.UI.Gui;
    using FastReport;
    using PelnoDex.PDV.Business.Operacoes.Delivery;
    using PelnoDex.PDV.Business.Operacoes.Venda;
    using PelnoDex.PDV.Config;
    using PelnoDex.PDV.Delivery.Helpers;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
    using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
    using PelnoDex.PDV.Domain.Enums;
    using PelnoDex.PDV.Enums;
    using PelnoDex.PDV.Epharma.Helpers;
    using PelnoDex.PDV.Epharma.Model;
    using PelnoDex.PDV.Forms.Consultas.Cliente;
    using PelnoDex.PDV.Forms.Consultas.Produto;
    using PelnoDex.PDV.Forms.Consultas.Venda;
    using PelnoDex.PDV.Forms.Epharma;
    using PelnoDex.PDV.Forms.Seguranca;
    using PelnoDex.PDV.Forms.Venda;
    using PelnoDex.PDV.Gui.Panels;
    using PelnoDex.PDV.Helpers;
    using System;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    #endregion

    public sealed partial class PanelPdv
    {
        /// <summary>
        /// The branches are evaluated top to bottom, and their conditions combine key, modifiers,
        /// txtCodigo focus and which panel is loaded. For example, Shift+8 with focus in the code
        /// field and the main board loaded enters the quantity branch and nothing below is tested.
        /// Escape and F10 have no focus condition. A key that matches no branch keeps Handled false
        /// and reaches the control normally.
        /// </summary>
        internal void DoKeyDown(KeyEventArgs e)
        {
            // Every branch runs inside this try, so an exception from any form or business call
            // goes to TratarExcecao instead of escaping the key handler.
            try
            {
                //Cancelar venda
                if (e.KeyData == Keys.Escape)
                {
                    // Handled and SuppressKeyPress are set before any check, so Escape never
                    // reaches the focused control, even when a check below returns early.
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    //Cancelar qualquer operação em que esteja aguardando entrada de dados
                    if (IsAguardandoEntradaDeDados())
                    {
                        // Escape first ends a pending data entry, such as a quantity typed with *,
                        // and returns without touching the sale. A second Escape is needed to
                        // reach the cancel-sale logic below.
                        AbortarEntradaDeDados();

                        SetFocus();

                        return;
                    }

                    //Verifica se já existe a execução de algum processo em backgroud
                    if (WorkerHelper.IsRunning)
                    {
                        // While a background process runs, Escape only shows a warning naming the
                        // pressed key (e.KeyCode) and the running process, and no cancel or screen
                        // reset happens.
                        ShowToastWarning(FormatPrecessoAtualSerConcluido(string.Format("Função '{0}'", e.KeyCode), WorkerHelper.ProcessName));

                        return;
                    }

                    //Pergunta para cancelar a venda
                    if (!IsPanelPesquisaProdutoTouchLoaded && Venda != null)
                    {
                        if (AppConfig.PreVenda.IsHabilita && IsPreVenda())
                        {
                            // Once the pre-sale is confirmed as abandoned, the main form takes the
                            // sale and the method returns, skipping the screen refresh below.
                            if (PerguntarSeCancelarVendaTipo(GetCaixaId(), EnumUtils.Description(Venda.Tipo), Venda.PreVendaId.ToString()))
                            {
                                FrmMain.AbandonarPreVenda(Venda);

                                return;
                            }
                        }
                        else if (AppConfig.Restaurante.IsHabilita && IsAtendimentoGourmet())
                        {
                            // A gourmet service asks with the same arguments as a pre-sale, the
                            // cash register id and Venda.PreVendaId, but is abandoned through a
                            // different main-form method.
                            if (PerguntarSeCancelarVendaTipo(GetCaixaId(), EnumUtils.Description(Venda.Tipo), Venda.PreVendaId.ToString()))
                            {
                                FrmMain.AbandonarAtendimentoGourmet(Venda);

                                return;
                            }
                        }
                        else if (AppConfig.Abastecimento.IsHabilita && VendaBusiness.ContemAbastecimento(Venda))
                        {
                            // A fueling sale is identified in the question by its fueling id and
                            // the customer's CPF instead of the register and pre-sale id.
                            if (PerguntarSeCancelarVendaTipo(GetAbastecimentoId(), "Abastecimento", GetCpfCliente()))
                            {
                                FrmMain.AbandornarAbastecimento(Venda);

                                return;
                            }
                        }
                        else if (IsVendaDelivery())
                        {
                            // A delivery sale shows its delivery id, the provider's display name
                            // and the order description in the confirmation.
                            if (PerguntarSeCancelarVendaTipo(GetVendaDeliveryId(), GetProviderDisplayName(), GetVendaDeliveryDescricao()))
                            {
                                FrmMain.AbandornarVendaDelivery(Venda);

                                return;
                            }
                        }
                    }

                    // This point is reached when no abandon happened: no sale, a touch search
                    // panel, a declined confirmation, or a plain sale kind.
                    CarregarPnlQuadroPrincipal();

                    // A quantity other than 1, for example 3 set earlier with *, is cleared from
                    // the screen, and the last product description is shown again in its place.
                    if (itemQuantidade != 1)
                    {
                        LimparQuantidadeNaTela();

                        MostrarUltimaDescricaoProdutoNaTela();
                    }

                    MostrarMensagemEstadoVendaNaTela();

                    // With no sale open, the panel shows the free-register message and stops here,
                    // so the last-item lookup below always has a sale.
                    if (Venda == null)
                    {
                        MostrarMensagemCaixaLivreNaTela();

                        return;
                    }

                    // vendaItem is only a template. Its property lambdas tell
                    // GetUltimoVendaItemValido which fields to load, and these are the same five
                    // fields shown on screen below.
                    var vendaItem = new VendaItemVO();

                    var ultimoVendaItem = VendaBusiness.GetUltimoVendaItemValido(Venda, ExpressionList.New(() => vendaItem.Descricao,
                                                                                                           () => vendaItem.Quantidade,
                                                                                                           () => vendaItem.Preco,
                                                                                                           () => vendaItem.DescontoValor,
                                                                                                           () => vendaItem.PrecoTotal));

                    // If the sale has no valid item, only the sale-state message shown above stays
                    // on screen.
                    if (ultimoVendaItem != null)
                    {
                        MostrarItemVendidoNaTela(ultimoVendaItem.Descricao,
                                                 ultimoVendaItem.Quantidade,
                                                 ultimoVendaItem.Preco,
                                                 ultimoVendaItem.DescontoValor,
                                                 ultimoVendaItem.PrecoTotal);
                    }

                    SetFocus();
                }
                else if ((e.KeyCode == Keys.Multiply && !e.Shift || e.KeyCode == Keys.D8 && e.Shift) && IsFocusTxtCodigo() && IsQuadroPrincipalLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    //Se contem produto que está sendo inserido o EAN
                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    // The text typed before * is read as the quantity; for example, "3" followed
                    // by * means quantity 3.
                    var valor = txtCodigo.Text;

                    // Text that does not parse as a decimal cancels both the sale-start attempt
                    // and the current operation, receiving the typed text so it can be handled
                    // there.
                    if (!TryParseToDecimal(valor, out var quantidadeOut))
                    {
                        CancelarOperacaoVendaIniciarVenda(valor, string.Empty);

                        CancelarOperacao();

                        return;
                    }

                    //Mostrar quantidade
                    if (quantidadeOut == 1)
                    {
                        LimparCodigoNaTela();

                        InformarMostrarQuantidadeNaTela(quantidadeOut);
                    }
                    //Alterar quantidade
                    else
                    {
                        // Any other quantity needs an open sale, so a free register starts a
                        // regular sale here. A false result cancels the operation just as a parse
                        // failure does.
                        if (!IniciarVendaSeEstiverLivre(valor, VendaTipoEnum.Venda))
                        {
                            CancelarOperacaoVendaIniciarVenda(valor, string.Empty);

                            CancelarOperacao();

                            return;
                        }

                        LimparCodigoNaTela();

                        MostrarApenasQuantidadeItemNaTela(quantidadeOut);

                        // The callback captures quantidadeOut and a handler built from e. When the
                        // operator next enters a product, LancamentoPorQuantidade sells it with
                        // that quantity; for example, "3", *, then a product code sells three
                        // units.
                        AguardarEntradaDeDados("Quantidade de Item", GetMsgAguardandoProduto(string.Format("Qtd: {0}", quantidadeOut)), (parameter) =>
                        {
                            new LancamentoPorQuantidade { quantidadeOut = quantidadeOut, keyDown = NovoKeyDown(e) }.LancarItem(parameter);
                        });
                    }
                }
                else if (e.KeyCode == Keys.V && !e.Shift && !e.Alt && !e.Control && IsFocusTxtCodigo() && IsQuadroPrincipalLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    //Se contem produto que está sendo inserido o EAN
                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    var valor = txtCodigo.Text;

                    // Unlike *, a non-numeric value here does nothing beyond suppressing the key:
                    // there is no else branch and no CancelarOperacao call.
                    if (TryParseToDecimal(valor, out var precoTotalOut))
                    {
                        // A free register is started as a pre-sale, not a regular sale. A failure
                        // cancels the sale-start attempt but not the operation.
                        if (!IniciarVendaSeEstiverLivre(valor, VendaTipoEnum.PreVenda))
                        {
                            CancelarOperacaoVendaIniciarVenda(valor, string.Empty);

                            return;
                        }

                        LimparCodigoNaTela();

                        // The current itemQuantidade stays on screen because the typed number is a
                        // price, not a quantity.
                        MostrarApenasQuantidadeItemNaTela(itemQuantidade);

                        // For example, "25" followed by V shows the value with two decimals and
                        // waits. The next product entered is sold through LancamentoPorPrecoTotal
                        // with total price 25.
                        AguardarEntradaDeDados("Valor Total", GetMsgAguardandoProduto("Vlr: " + FormaterUtils.FormatNumber(precoTotalOut, 2, 0, true)), (parameter) =>
                        {
                            new LancamentoPorPrecoTotal { precoTotalOut = precoTotalOut, keyDown = NovoKeyDown(e) }.LancarItem(parameter);
                        });
                    }
                }
                else if (e.KeyCode == Keys.R && IsFocusTxtCodigo() && IsPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (IsRegistradoraVendaFechada())
                    {
                        return;
                    }

                    // The last product is looked up against the active price table
                    // (TabelaPrecoId), so the repeated item is priced under that table.
                    var ultimoProdutoVendaItem = VendaBusiness.GetUltimoProdutoIdVendaItem(Venda, TabelaPrecoId);

                    //Se é diverso então nao pode repetir
                    if (ultimoProdutoVendaItem == null || ultimoProdutoVendaItem.Id == ProdutoDiversoId || ultimoProdutoVendaItem.IsCombustivel)
                    {
                        return;
                    }

                    // The product is either given to a pending data entry or queued for sale,
                    // depending on the current entry state.
                    ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(ultimoProdutoVendaItem, true);
                }
                else if ((e.KeyCode == Keys.B || e.KeyCode == Keys.P) && IsFocusTxtCodigo() && IsPermissaoConsultarPeso())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    LimparCodigoNaTela();

                    if (e.KeyCode == Keys.P)
                    {
                        // If the scale form is cancelled or returns no reading, nothing is queued.
                        if (!FrmBalancaCheckout.ObterPeso(out var produto, out var peso))
                        {
                            return;
                        }

                        // The weight read from the scale is passed along with the product, so the
                        // sold amount comes from the scale.
                        EnfileirarDesenfileirarVendeItem(produto, peso);
                    }
                    else
                    {
                        // The scale is read asynchronously. The callback shows the weight with
                        // three decimal places only when the result is neither faulted nor
                        // cancelled, so an error leaves no message.
                        ObterPesoBalanca(true, (resultado) =>
                        {
                            if (!resultado.IsFaulted && !resultado.IsCanceled)
                            {
                                FrmConfigItem.MostrarAviso(this, resultado.Result.FormatDecimal(null, 3));
                            }
                        });
                    }
                }
                else if (e.KeyCode == Keys.D && IsFocusTxtCodigo())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    // Plain D opens an item-discount entry. The next product entered is sold with
                    // a discount through the handler built from e.
                    if (!e.Alt && !e.Control && IsMostrarDescontoNoItemAberto() && IsQuadroPrincipalOrPanelPagamentoLoad())
                    {
                        if (ContemProdutoEanNaoInserido())
                        {
                            return;
                        }

                        LimparCodigoNaTela();

                        AguardarEntradaDeDados("Desconto no Item", GetMsgAguardandoProduto("Desconto"), (parameter) =>
                        {
                            NovoKeyDown(e).LancarItemComDesconto(parameter);
                        });
                    }
                    else if (!e.Alt && e.Control && IsPanelProdutoDiversosLoad())
                    {
                        if (IsRegistradoraVendaFechada())
                        {
                            return;
                        }

                        if (!FrmConfirmaProdutosDiversos.InformarProduto(out var produto))
                        {
                            return;
                        }

                        if (AppConfig.Venda.IsRequerSenhaSupervisorLancarProdutosDiversos)
                        {
                            // The amount shown to the supervisor is the unit price times the
                            // current quantity; for example, 10.00 × 3 gives 30.00.
                            var quantCurrent = GetQtde();
                            var valorTotal = produto.PrecoVenda * quantCurrent;
                            var messageExtra = FormatExtraProduto("Venda de Item (Diversos)", produto, quantCurrent, valorTotal);

                            if (!FrmAutenticaPessoa.AutenticarSupervisor("Venda", messageExtra, MessageExtraIcon.Warning, true))
                            {
                                // A refused supervisor login also ends any pending data entry, so
                                // a quantity or price typed earlier does not carry over to the
                                // next product.
                                AbortarEntradaDeDados();

                                return;
                            }
                        }

                        ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(produto);
                    }
                    else if (e.Alt && !e.Control && IsPanelPagamentoLoad() && TryParse(lblValorDescontos.Text, out var vlrDesconto))
                    {
                        FrmDetalhaItemComDesconto.Detalhar(Venda);
                    }
                }
                else if (e.KeyCode == Keys.T && IsFocusTxtCodigo() && IsPermissaoSelecionarTabelaPreco() && IsQuadroPrincipalOrPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    // A customer id is passed only for a real customer. For no sale, no customer,
                    // or the consumer placeholder (ClienteConsumidorId), null is passed.
                    double? clienteId = null;

                    if (Venda?.Cliente != null && Venda.Cliente.Id != ClienteConsumidorId)
                    {
                        clienteId = Venda.Cliente.Id;
                    }

                    if (FrmTabelaPreco.SelecionarTabelaPreco(clienteId, out var tabelaPrecoVO))
                    {
                        // The selected table is applied to Venda, which may still be null here
                        // because the checks above use ?., and is then loaded and shown.
                        AplicarCarregarMostrarTabelaPreco(Venda, tabelaPrecoVO);
                    }
                }
                else if (e.KeyCode == Keys.E && IsFocusTxtCodigo() && !IsAtendimentoDelivery() && IsPanelPagamentoLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (IsRegistradoraVendaFechada())
                    {
                        return;
                    }

                    if (VendaHelper.GerarControleEntrega(Venda) && VendaHelper.SelecionarFinalizacao(FrmMain, Venda))
                    {
                        CarregarPanelPagamento();
                    }

                    // The sale-state message is refreshed whether or not the finalization was
                    // chosen.
                    MostrarMensagemEstadoVendaNaTela();
                }
                else if (e.KeyCode == Keys.F5 && IsFocusTxtCodigo() && IsPermissaoSelecionarFinalizacao() && !IsAtendimentoDelivery() && IsPanelPagamentoLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (IsRegistradoraVendaFechada())
                    {
                        return;
                    }

                    if (VendaHelper.SelecionarFinalizacao(FrmMain, Venda))
                    {
                        CarregarPanelPagamento();
                    }

                    MostrarMensagemEstadoVendaNaTela();
                }
                else if (e.KeyCode == Keys.F6 && IsFocusTxtCodigo() && !IsAtendimentoDelivery() && IsPanelPagamentoOrDrOrRestGourmetLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    //Se contem produto que está sendo inserido o EAN
                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    LimparCodigoNaTela();

                    // When the Epharma option is shown in the menu, existing authorization or sale
                    // transactions are checked before the item list opens.
                    if (IsMostrarOpcaoEpharmaNoMenu())
                    {
                        EpharmaHelper.ChecarSeExisteTransacaoDeAutorizacaoOuVenda(Venda);
                    }

                    // The operator picks the active items to cancel. Closing the form without a
                    // selection stops here.
                    if (!FrmVendaItem.ConsultarItem(Venda, out var vendaItensAtivos))
                    {
                        return;
                    }

                    // For delivery orders, an online payment blocks item cancellation completely.
                    // Otherwise a supervisor must authorize it.
                    if (IsVendaDelivery())
                    {
                        var tipo = DeliveryBusiness.FormatPedidoDeliveryDescricao(Venda);

                        if (DeliveryHelper.IsFormaPagamentoOnline(Venda))
                        {
                            ShowWarning(GetErrorInvalidedMsg(), GetErrorVendaMsg(tipo));

                            SetFocus();

                            return;
                        }

                        if (!FrmAutenticaPessoa.AutenticarSupervisor(tipo, "Cancelamento de Item" + " (Tipo: " + tipo + ")"))
                        {
                            SetFocus();

                            return;
                        }
                    }

                    // For an unchanged pre-sale, configuration can forbid item changes or require
                    // a supervisor holding the CancelarItemVendido credential. These checks can
                    // run after the delivery checks above.
                    if (IsPreVendaNaoAlterada())
                    {
                        var tipo = EnumUtils.Description(VendaTipoEnum.PreVenda);

                        if (!AppConfig.PreVenda.IsPermiteAlterarItem)
                        {
                            ShowWarning(GetErrorInvalidedMsg(), GetErrorVendaMsg(tipo));

                            SetFocus();

                            return;
                        }

                        if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoAlterarItem
                            && !FrmAutenticaPessoa.AutenticarSupervisor(tipo, "Cancelamento de Item" + " (Tipo: " + tipo + ")", SupervisorCredencialEnum.CancelarItemVendido))
                        {
                            SetFocus();

                            return;
                        }
                    }

                    // Only the items selected in the form are cancelled.
                    CancelarItemVendido(vendaItensAtivos);
                }
                else if ((e.KeyCode == Keys.F7 || e.KeyCode == Keys.F8) && IsPanelPagamentoLoad())//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (IsRegistradoraVendaFechada())
                    {
                        return;
                    }

                    //Adicionar/alterar taxa do serviço
                    if (ContemTaxaAtendimentoGourmet())
                    {
                        var atendimentoGourmetDelivery = IsAtendimentoGourmetDelivery();

                        var taxaGarcom = AppConfig.Restaurante.TaxaGarcom;
                        var couvertArtistico = AppConfig.Restaurante.CouvertArtistico;
                        var taxaEntrega = atendimentoGourmetDelivery ? AppConfig.Restaurante.TaxaEntregaPercentual : decimal.Zero;
                        var taxaEntregaValor = atendimentoGourmetDelivery ? AppConfig.Restaurante.TaxaEntregaValor : decimal.Zero;

                        // The fee dialog opens only when some configured fee is above zero; for
                        // example, 10 % waiter fee with everything else at zero still opens it.
                        if (taxaGarcom + couvertArtistico + taxaEntrega + taxaEntregaValor > decimal.Zero)
                        {
                            // The ref arguments come back holding the operator's edited values.
                            // These are applied to the sale, and the subtotal is recalculated.
                            if (FrmTaxas.InformaTaxas(ref taxaGarcom, ref couvertArtistico, ref taxaEntrega, ref taxaEntregaValor, atendimentoGourmetDelivery))
                            {
                                VendaBusiness.AtribuirCalcularServicosGourmet(Venda, taxaGarcom, couvertArtistico, taxaEntrega, taxaEntregaValor);
                                AtualizarSubTotalVenda();
                                Update();
                            }
                        }
                    }

                    if (e.KeyCode == Keys.F7 && IsPermissaoCopiarDesconto())
                    {
                        // A null type means no subtotalization was chosen. The switch below then
                        // matches nothing, and both amounts stay zero.
                        VendaSubtotalizacaoTipoEnum? vendaSubtotalizacaoTipo = null;

                        if (IsVendaDelivery())
                        {
                            var tipo = DeliveryBusiness.FormatPedidoDeliveryDescricao(Venda);

                            // With online payment, the operator must confirm before proceeding. A
                            // supervisor is still required for every delivery order, online or
                            // not.
                            if (DeliveryHelper.IsFormaPagamentoOnline(Venda))
                            {
                                if (!Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Confirm("Tipo: " + tipo +
                                                                          NewLine(1) + "Tem certeza que deseja prosseguir?", "Atenção", MessageBoxIcon.Question))
                                {
                                    SetFocus();

                                    return;
                                }
                            }

                            if (!FrmAutenticaPessoa.AutenticarSupervisor(tipo, "Desconto ou Acréscimo" + " (Tipo: " + tipo + ")"))
                            {
                                return;
                            }
                        }

                        // Same pre-sale rule as F6, but the supervisor check asks for no specific
                        // credential.
                        if (IsPreVendaNaoAlterada())
                        {
                            var tipo = EnumUtils.Description(Venda.Tipo);

                            if (!AppConfig.PreVenda.IsPermiteAlterarItem)
                            {
                                ShowWarning(GetErrorInvalidedMsg(), GetErrorSubtotalizacaoMsg(tipo));

                                return;
                            }

                            if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoAlterarItem
                                && !FrmAutenticaPessoa.AutenticarSupervisor(tipo, "Desconto ou Acréscimo" + " (Tipo: " + tipo + ")"))
                            {
                                return;
                            }
                        }

                        // A sale holding a promotion discount under AppConfig.Scanntech cannot be
                        // subtotalized, so the warning stops here.
                        if (AppConfig.Scanntech.IsHabilita && VendaBusiness.ContemDescontoPromocaoScanntech(Venda))
                        {
                            ShowWarning(PromocaoHelper.GetVendaComPromocaoScanntechNaoPermiteSubtotalizarMsg());

                            return;
                        }

                        //Perguntar o tipo de subtotalizacao
                        if (IsConfigTipoSubtotalizacaoPerguntar())
                        {
                            if (!FrmSubtotalizaVenda1.EfetuarSubtotalizacao(out vendaSubtotalizacaoTipo))
                            {
                                return;
                            }

                            Update();
                        }
                        else if (IsConfigTipoSubtotalizacaoFixoAcrescimo())
                        {
                            vendaSubtotalizacaoTipo = VendaSubtotalizacaoTipoEnum.Acrescimo;
                        }
                        else if (IsConfigTipoSubtotalizacaoFixoDesconto())
                        {
                            vendaSubtotalizacaoTipo = VendaSubtotalizacaoTipoEnum.Desconto;
                        }

                        //Se contem o desconto e/ou acréscimo na venda, então apaga os registro de  pagamento e descontos
                        if (Venda.ContemDescontoOuAcrescimo())
                        {
                            //Excluir os registro de venda_pagamento
                            VendaHelper.ExcluirVendaPagamentos(Venda);

                            //Zerar campos de desconto e acréscimo
                            VendaBusiness.ZerarDescontoOuAcrescimoVenda(Venda);
                            VendaBusiness.AtribuirPreVendaAlterada(Venda);

                            //Atualizar subtotal anterior, quando desconto ou acréscimo
                            Update();
                            AtualizarSubTotalVenda();
                        }

                        // Both amounts start at zero, so the kind not chosen in the switch never
                        // adds anything.
                        decimal descontoValorOut = 0;
                        decimal acrescimoValorOut = 0;

                        //Efeturar subtotalizacao
                        switch (vendaSubtotalizacaoTipo)
                        {
                            case VendaSubtotalizacaoTipoEnum.Desconto:
                                // Cancelling the discount form returns without applying anything
                                // or reloading the payment panel.
                                if (!FrmEfetuaDescontoVenda.EfetuarDesconto(Venda, out descontoValorOut))
                                {
                                    return;
                                }

                                break;
                            case VendaSubtotalizacaoTipoEnum.Acrescimo:
                                if (!FrmEfetuaAcrescimoVenda.EfetuarAcrescimo(Venda, out acrescimoValorOut))
                                {
                                    return;
                                }

                                // A surcharge also goes through Subtotaliza with the current net
                                // total, and a false result aborts before anything is applied.
                                if (!Subtotaliza(ValorTotalLiquido, acrescimoValorOut))
                                {
                                    return;
                                }

                                break;
                        }

                        //Se o tipo de desconto ou acrescimo não for vazio, entuo selecioando e realiza a operação de desconto e acrescimo
                        if (descontoValorOut > 0 || acrescimoValorOut > 0)
                        {
                            //Excluir os registro de venda_pagamento
                            VendaHelper.ExcluirVendaPagamentos(Venda);

                            //Atribuir desconto e/ou acréscimo
                            VendaBusiness.AtribuirDescontoOuAcrescimoVenda(Venda, descontoValorOut, acrescimoValorOut);
                            VendaBusiness.AtribuirPreVendaAlterada(Venda);

                            //Atualizar subtotal anterior, quando desconto ou acréscimo
                            AtualizarSubTotalVenda();
                            Update();
                        }
                    }

                    // The payment panel reloads after both F7 and F8 unless one of the returns
                    // above was taken.
                    CarregarPanelPagamento();
                }
                else if (e.KeyCode == Keys.F9 && !e.Alt && (IsFocusTxtCodigo() || IsPanelPesquisaProdutoTouchLoaded))//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (IsRegistradoraVendaFechada())
                    {
                        return;
                    }

                    //Consultar preço (Auto consulta)
                    if (e.Control)
                    {
                        // Ctrl+F9 opens the price check only when no data entry is pending.
                        if (!IsAguardandoEntradaDeDados())
                        {
                            FrmConsultaPreco.ConsultarPreco(false);
                        }
                    }
                    //Produto pesquisa touch
                    else if (IsMostrarConsultaTouchScreen && !IsPanelPesquisaProdutoTouchLoaded && !IsAguardandoEntradaDeDados())
                    {
                        CarregarPnlConsultaProdutoTouchScreen();
                    }
                    //Consutlar produto
                    else
                    {
                        // Closing the product search without a product also ends any pending data
                        // entry and returns focus to the panel.
                        if (!FrmProduto.ConsultarProduto(out var produto))
                        {
                            AbortarEntradaDeDados();

                            SetFocus();

                            return;
                        }

                        if (AppConfig.Venda.IsRequerSenhaSupervisorAoConsultarF9)
                        {
                            // The supervisor prompt lists the product's id, EAN, description, sale
                            // price and the current quantity.
                            var messageExtra = FormatExtraProduto("Venda de Item Consulta (F9)", produto.Id, produto.Ean, produto.Descricao, produto.PrecoVenda, GetQtde());

                            if (!FrmAutenticaPessoa.AutenticarSupervisor("Venda", messageExtra))
                            {
                                return;
                            }
                        }

                        // With the touch screen enabled and no pending entry, the product goes to
                        // the touch panel. Otherwise it completes the pending entry or is queued
                        // for sale.
                        if (IsMostrarConsultaTouchScreen && !IsAguardandoEntradaDeDados())
                        {
                            GetPnlConsultaProdutoTochScreen().CarregarProduto(produto);
                        }
                        else
                        {
                            ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(produto, true);
                        }
                    }
                }
                else if (e.KeyCode == Keys.F10)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (FrmAutenticaPessoa.AutenticarSupervisor("Abertura de Gaveta", string.Format("Registradora: {0} ({1})", Registradora.Id, Registradora.DefaultText), SupervisorCredencialEnum.AbrirGaveta))
                    {
                        AcbrEcfHelper.EnviarComandoAbrirGaveta(this);
                    }
                }
                else if (e.KeyCode == Keys.F11 && (IsFocusTxtCodigo()))//*
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    //Consultar cliente, iniciar venda
                    if (e.Control && IsPanelVendaLoad())
                    {
                        //Consutlar cliente
                        if (FrmCliente.ConsultarCliente(out var cliente))
                        {
                            if (!Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Confirm(Sistema.Global.FrmMain, string.Format("Deseja iniciar a venda para o cliente selecionado?{0}{1} ({2})", NewLine(2), cliente.Id, cliente.DefaultText), "Atenção", MessageBoxIcon.Question))
                            {
                                return;
                            }

                            IniciarVendaSeEstiverLivre(cliente);
                        }
                    }
                    //Informar CPF na Nota
                    else if (e.Control && IsPanelPagamentoLoad())
                    {
                        InformarCpfNaNota();
                    }
                    //Identificar Cliente
                    else if (!e.Control && IsPanelPagamentoLoad())
                    {
                        if (IdentificarConsumidor())
                        {
                            ShowToastSucess("Consumidor identificado com sucesso.");
                        }

                        MostrarMensagemEstadoVendaNaTela();
                    }
                    //Consutlar cliente
                    else
                    {
                        // In any other panel, F11 only opens the customer search, and the chosen
                        // customer is not used.
                        FrmCliente.ConsultarCliente();
                    }
                }
                ///Identificar Vendedor
                else if (e.KeyCode == Keys.F12 && IsFocusTxtCodigo() && IsPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    IdentificarVendedor();
                }
                else if (e.KeyCode == Keys.K && IsFocusTxtCodigo() && IsPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (FrmIdentificaVeiculo.IdentificarVeiculo(Venda))
                    {
                        ShowToastSucess("Veículo identificado com sucesso.");
                    }
                }
                else if (e.KeyCode == Keys.N && IsFocusTxtCodigo() && IsPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (FrmIdentificaNfModelo2SerieD.IdentificarNF(Venda))
                    {
                        ShowToastSucess("NF " + Venda.NumeroNfModelo2SerieD + " identificada com sucesso.");
                    }
                }
                else if (e.KeyCode == Keys.L && IsFocusTxtCodigo() && IsPanelPagamentoLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (FrmIdentificaInfAdic.IdentificarInfAdic(Venda))
                    {
                        ShowToastSucess("Informações Complementares identificada com sucesso.");
                    }
                }
                else if (e.KeyCode == Keys.I && IsFocusTxtCodigo())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    //Se registradora não estiver livre então pede confirmação
                    if (!ExibirMensagemPerguntaRegistradoraNaoEstaLivre())
                    {
                        return;
                    }

                    // The chosen sale id is nullable, so the import runs only when the form
                    // succeeds and an id is actually returned.
                    if (FrmVenda.EfetuarConsultaParaClonarItens(out var vendaId) && vendaId != null)
                    {
                        ImportarVenda((double)vendaId);
                    }
                }
                else if (e.KeyCode == Keys.G && IsPermissaoImportarComanda() && ContemAbertura && IsFocusTxtCodigo())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    // A comanda can be imported only into no sale or a gourmet service; any other
                    // open sale gets a warning.
                    if (Venda != null && !IsAtendimentoGourmet())
                    {
                        ShowWarning(GetErrorInvalidedMsg(), "A venda atual não é '" + EnumUtils.Description(PreVendaTipoEnum.PreVendaCupom) + "'." + NewLine(1) + "Não é possível importar comanda.");

                        return;
                    }

                    // On the sale panel, or with Alt or Ctrl, a comanda is chosen and imported.
                    // Alt types its number in an input box, and otherwise a list form is used. Any
                    // other case only refreshes the gourmet services.
                    if (IsPanelVendaLoad() || e.Alt || e.Control)
                    {
                        ComandaVO comandaSelecionado;

                        if (e.Alt)
                        {
                            //Solicitar a comanda
                            comandaSelecionado = GetComandaInputBox();
                        }
                        else
                        {
                            FrmAtendimentoMesaImportaItens.ImportarComanda(Venda, out comandaSelecionado);
                        }

                        if (comandaSelecionado == null)
                        {
                            return;
                        }

                        ValidarImportarComanda(comandaSelecionado);
                    }
                    else
                    {
                        AtualizarAtendimentosGourmet();
                    }
                }
                else if (e.KeyCode == Keys.H && e.Alt && !e.Control && IsFocusTxtCodigo() && IsPermissaoImportarComanda() && IsPanelVendaLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    var comandaSelecionado = GetComandaInputBox("Manutenção de Comanda");

                    if (comandaSelecionado != null)
                    {
                        FrmMain.AtivarAbaAtendimentoGourmet(comandaSelecionado);
                    }
                }
                else if (e.KeyCode == Keys.M && IsFocusTxtCodigo() && IsMostrarOpcaoEpharmaNoMenu() && IsPanelPagamentoOrDrOrRestGourmetLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (!VendaBusiness.ContemSomenteProdutoEpharmaItemVendido(Venda))
                    {
                        ShowWarning(GetErrorInvalidedMsg(), "Deve conter somente itens conveniados no e-Pharma.");

                        SetFocus();

                        return;
                    }

                    // The returned medicine list is confirmed only when the request succeeds, and
                    // focus returns to the panel in every case.
                    if (FrmEpharmaSolicitaAutorizacao.EfetuarSolicitacao(Venda, out var listMedicamentoRetorno))
                    {
                        ConfirmarEpharmaAutorizacao(listMedicamentoRetorno);
                    }

                    SetFocus();
                }
                else if (e.KeyCode == Keys.C && !e.Alt && !e.Control && IsFocusTxtCodigo() && IsPermissaoRecargaCelular() && IsPanelVendaLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    FrmMain.AtivarAbaAdmRecargaCelular();
                }
                else if (e.KeyCode == Keys.Z && IsFocusTxtCodigo() && IsPermissaoIdentificarCodigoZeDelivery() && IsPanelPagamentoOrDrOrRestGourmetLoad())
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    if (ContemProdutoEanNaoInserido())
                    {
                        return;
                    }

                    if (!IsVendaPadrao())
                    {
                        ShowWarning(GetErrorInvalidedMsg(), "A venda náo é do tipo 'Venda Padrão'.");

                        SetFocus();

                        return;
                    }

                    if (IsVendaZeDelivery())
                    {
                        // When the sale already counts as that provider's kind, an accepted order
                        // is looked up, loading only its Id. If one exists, linking again is
                        // refused.
                        var pedidoAceito = new PedidoAceitoVO();

                        pedidoAceito = DeliveryBusiness.GetPedidoAceitoByVenda(Venda, ExpressionList.New(() => pedidoAceito.Id));

                        if (pedidoAceito != null)
                        {
                            ShowWarning(GetErrorInvalidedMsg(), "A venda já é do tipo '" + DeliveryBusiness.GetProviderDisplayName(Venda) + "'.");

                            SetFocus();

                            return;
                        }
                    }

                    // The success toast shows the order description produced by
                    // DeliveryBusiness.FormatPedidoDeliveryDescricao for the sale.
                    if (FrmVendaIdentificaZeDelivery.IdenfificarCodigoZeDelivery(Venda))
                    {
                        ShowToastSucess(DeliveryBusiness.FormatPedidoDeliveryDescricao(Venda) + " identificado com sucesso.");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is passed on with three flags whose effect is decided by
                // TratarExcecao.
                TratarExcecao(ex, true, true, false);
            }
        }
    }
}
