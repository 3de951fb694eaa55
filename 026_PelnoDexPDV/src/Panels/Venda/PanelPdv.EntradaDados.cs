/*
 * Drives data entry on the point-of-sale sale panel, working on the sale stored in Global.Venda
 * and the base EstadoVenda. AguardarEntradaDeDados starts a pending TaskWorker, and while it runs,
 * typed codes, scanned barcodes or chosen products complete it through ConcluirEntradaDeDados
 * instead of being sold. Otherwise input goes to the EnfileirarDesenfileirarVendeItem overloads,
 * and the touch-screen grid first builds a VendeItemArgs from its dialog. Product lookup, scale
 * weighing and the serial barcode reader report problems as exceptions, which TratarExcecao and
 * AnalisarExcecao turn into silent resets, warnings or errors. Formatting helpers build the
 * quantity and product summary texts.
 */
#region Directives

using ACBrFramework.LCB;
using OpenAC.Net.TEF;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using OperationCanceledException = System.OperationCanceledException;
using LeitorSerialHelper = PelnoDex.PDV.Helpers.LeitorSerialHelper;
#endregion

#pragma warning disable 1591
namespace PelnoDex.PDV.Panels.Venda;

public sealed partial class PanelPdv : PanelGenericoVenda
{
    #region Base

    /// <summary>
    /// The sale is kept in Global.Venda, not in a field of this panel.
    /// </summary>
    private VendaVO GetVenda() => Global.Venda;

    private void SetVenda(VendaVO value) => Global.Venda = value;

    private EstadoVenda GetEstadoVenda() => base.EstadoVenda;

    /// <summary>
    /// Every state change goes through here so the on-screen state indicator is refreshed as well.
    /// </summary>
    private void SetEstadoVenda(EstadoVenda value)
    {
        base.EstadoVenda = value;
        
        MostrarEstadoVendaAtualNaTela();
    }

    /// <summary>
    /// A null totals result or any exception while computing totals yields zero, so the total
    /// display never fails.
    /// </summary>
    private decimal GetValorTotalLiquido()
    {
        try
        {
            return VendaBusiness.GetVendaTotaisResult(Venda)?.ValorTotalLiquido ?? decimal.Zero;
        }
        catch
        {
            return decimal.Zero;
        }
    }

    private bool GetIsMostrarConsultaTouchScreen() => AppConfig.Restaurante.IsHabilita && AppConfig.Restaurante.IsMostrarConsultaTouchScreenF9;

    /// <summary>
    /// Expects pnlLogoEstabelecimento to hold at least one control; true only when its first
    /// control is the touch-screen product grid.
    /// </summary>
    private bool GetIsPanelPesquisaProdutoTouchLoaded() => AppConfig.Restaurante.IsHabilita && pnlLogoEstabelecimento.Controls[0] is UcPanelConsultaProdutoTochScreen;
    
    /// <summary>
    /// The comanda lookup on entering the sale screen needs a free register, restaurant mode, the
    /// option enabled and an existing cash opening.
    /// </summary>
    private bool GetIsLocalizarComanda() => EstadoVenda.IsEstadoLivre() && AppConfig.Restaurante.IsHabilita && AppConfig.Restaurante.IsLocalizarComandaEntrarTelaVenda && ContemAbertura;

    /// <summary>
    /// The sangria prompt applies only when no item is queued for sale, the configured minimum is
    /// positive and the operator's cash reaches that minimum.
    /// </summary>
    private bool GetIsEfetuarSangria() => !ContemVendeItemQueue() && AppConfig.Financeiro.LimiteMinimoEfetuarSangria > decimal.Zero && FinanceiroRegistradoraMovimentoBusiness.ContemSangriaDinheiroComValorMinimoPendente(Operador, AppConfig.Financeiro.LimiteMinimoEfetuarSangria);

    /// <summary>
    /// Empty text or text containing "Caixa" gets the large font; every other message uses the
    /// default size.
    /// </summary>
    private float GetLblMensagemFontSize(string text)
    {
        if (string.IsNullOrEmpty(text) || text.Contains("Caixa")) return itensLargeFontSize;
        
        return itensDefaultFontSize;
    }

    /// <summary>
    /// A new bold Font is created only when the size differs, so repeated calls with the same size
    /// leave the control untouched.
    /// </summary>
    private void AjustarFonteDosItens(Control control, float fontSize)
    {
        if (control.Font.Size == fontSize) return;

        control.Font = new Font(control.Font.Name, fontSize, FontStyle.Bold);
    }

    /// <summary>
    /// The stored preference defaults to the theme color in HTML form. Values containing '#' are
    /// parsed as HTML colors and other values as color names. Any exception falls back to the theme
    /// color.
    /// </summary>
    private Color GetLblValorTotalForeColor()
    {
        try
        {
            var forecolor = ColorToHtml(Tema.ContentFeaturedColor);
            var forecolorMarca = AppConfig.FormPreferences.ReadValue<string>("lblValorTotal", "ForeColor", forecolor);

            if (forecolorMarca.Contains("#"))
                return ColorTranslator.FromHtml(forecolorMarca);

            return Color.FromName(forecolorMarca);
        }
        catch
        {
            return Tema.ContentFeaturedColor;
        }

        static string ColorToHtml(Color color) => ColorTranslator.ToHtml(color);
    }
    #endregion

    #region Métodos

    /// <summary>
    /// The last valid item is shown only in sale or payment states with a sale present; in all
    /// other cases quantity and description are cleared.
    /// </summary>
    private void LimparOuMostrarUltimoItemValidoNaTela()
    {
        VendaItemVO vendaItem = null;

        if (EstadoVenda.IsEstadoVendaOuPagamento() && Venda != null)
            vendaItem = VendaBusiness.GetUltimoItemValido(Venda);

        if (vendaItem is not null)
        {
            MostrarItemVendidoNaTela(vendaItem.Descricao, vendaItem.Quantidade, 
                vendaItem.Preco, vendaItem.DescontoValor, vendaItem.PrecoTotal);
            return;
        }

        LimparQuantidadeNaTela();
        LimparDescricaoNaTela();
    }

    /// <summary>
    /// Clears the typed code and quantity and restores the state message. In the free state it
    /// shows the free-register message and stops; otherwise it goes back to the last valid item.
    /// </summary>
    private void CancelarOperacao()
    {
        LimparCodigoNaTela();
        LimparQuantidadeNaTela();

        MostrarMensagemEstadoVendaNaTela();

        if (EstadoVenda.IsEstadoLivre())
        {
            MostrarMensagemCaixaLivreNaTela();
            return;
        }

        LimparOuMostrarUltimoItemValidoNaTela();
    }

    private void EfetuarSangria()
    {
        try
        {
            // The prompt repeats while authentication returns false, so it ends only on success or
            // on an exception.
            while (!FrmAutenticaPessoa.AutenticarSupervisor("Sangria de Registradora", $"Registradora: {Registradora.Id} ({((Entity)Registradora).DefaultText})", SupervisorCredencialEnum.PdvSangria)) { }
        }
        catch (Exception ex)
        {
            // Exceptions are logged as critical and are not shown to the operator.
            PanelGenerico.GravarLogTask(ex, "Falha ao checar limite mínimo para efetuar sangria.", SistemaLogTipoEnum.Critico);
        }
    }

    /// <summary>
    /// Resets the panel for a new sale: drops the sale, clears the coupon grid, restores item
    /// defaults and the default price table, and shows the logo and operator name before waiting
    /// for pending finalizers.
    /// </summary>
    private void LimparTodasVariaveis()
    {
        Venda = null;

        LimparVariaveisDeCupom();

        AtribuirValoresPadroesPanelItem(true);

        CarregarMostrarTabelaPrecoPadrao();

        MostrarLogoMarcaEstabelecimentoNaTela();

        FrmMain.MostrarOperadorNome();

        GC.WaitForPendingFinalizers();
    }

    private void LimparVariaveisDeCupom() => gridCupom?.ClearRows();

    private void PosicionarLadoDoCupomNaTela()
    {
        // Only the left-side setting changes the layout: auto-sized coupon column 0, a 10-pixel
        // gap and the main frame filling column 2 of row 1. Any other value keeps the designer
        // layout.
        if (AppConfig.Sistema.PosicaoCupomNaTela == SistemaPosicaoCupomNaTelaEnum.LadoEsquerdo)
        {
            pnlPDV.ColumnStyles.Clear();
            pnlPDV.ColumnStyles.Add(new ColumnStyle());
            pnlPDV.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10f));
            pnlPDV.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            pnlPDV.Controls.Add(pnlQuadroPrincipalFundo, 2, 1);
            pnlPDV.Controls.Add(pnlQuadroCupomFundo, 0, 1);
        }
    }

    private bool IsAtendimentoGourmet() => IsAtendimentoGourmet(Venda);

    private bool IsAtendimentoGourmet(VendaVO venda) => VendaBusiness.IsAtendimentoGourmet(venda);

    private bool IsAtendimentoGourmetDelivery() => VendaBusiness.IsAtendimentoGourmetDelivery(Venda);

    private bool ContemTaxaAtendimentoGourmet() => ContemTaxaAtendimentoGourmet(Venda);

    /// <summary>
    /// The service fee applies only to gourmet attendances and only when the restaurant
    /// configuration enables it.
    /// </summary>
    private bool ContemTaxaAtendimentoGourmet(VendaVO venda) => IsAtendimentoGourmet(venda) && AppConfig.Restaurante.ContemTaxa;
    #endregion

    #region Entrada de Dados

    /// <summary>
    /// Entry is blocked by making txtCodigo read-only, and the change is applied through
    /// BeginInvokeIfRequired.
    /// </summary>
    private void AtivarDesativarEntradaDeDados(bool b) => txtCodigo.BeginInvokeIfRequired(c => c.ReadOnly = !b);

    internal void AtivarEntradaDeDados() => AtivarDesativarEntradaDeDados(true);

    private void DesativarEntradaDeDados() => AtivarDesativarEntradaDeDados(false);

    /// <summary>
    /// False when no TaskWorker has been created yet.
    /// </summary>
    private bool IsAguardandoEntradaDeDados() => taskEntradaDeDados?.IsRunning ?? false;

    /// <summary>
    /// Shows the prompt and starts a TaskWorker whose result is later supplied by
    /// ConcluirEntradaDeDados or cancelled by AbortarEntradaDeDados. The continuation is scheduled
    /// on the synchronization context current at the call, so this must be called from the UI
    /// thread. The continuation clears the code, restores the state message and re-enables entry. A
    /// fault then cancels the operation and is analyzed, and a cancellation only cancels the
    /// operation. Only a normal result reaches onSuccess, and exceptions thrown by onSuccess are
    /// shown as errors.
    /// </summary>
    private void AguardarEntradaDeDados(string name, string text, Action<object> onSuccess)
    {
        MostrarMensagemNaTela(text);

        taskEntradaDeDados = new TaskWorker();
        taskEntradaDeDados.Run<object>(name, (s, e) =>
        {
            var tcs = e.CompletionSource;
            tcs.RegisterTaskCompleteResult((o, e) =>
            {
                // If the completion source faults, it is switched to cancelled and the exception
                // is analyzed.
                if (e.IsFaulted)
                {
                    tcs.TrySetCanceled();
                    AnalisarExcecao(e.Exception);
                }
            });
        },
        tcs =>
        {
            try
            {
                LimparCodigoNaTela();

                MostrarMensagemEstadoVendaNaTela();

                AtivarEntradaDeDados();

                if (tcs.IsFaulted)
                {
                    CancelarOperacao();
                    AnalisarExcecao(tcs.Exception);
                    return;
                }

                if (tcs.IsCanceled)
                {
                    CancelarOperacao();
                    return;
                }

                onSuccess(tcs.Result);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    private void AbortarEntradaDeDados()
    {
        // Entry is disabled before cancelling, so keystrokes are blocked until the continuation
        // re-enables it. Nothing happens when no wait is running.
        if (IsAguardandoEntradaDeDados())
        {
            DesativarEntradaDeDados();
            taskEntradaDeDados?.Cancel();
        }
    }

    private void ConcluirEntradaDeDados(object state)
    {
        // The state object, a code string or a ProdutoVW, becomes the result passed to the waiting
        // onSuccess. Nothing happens when no wait is running.
        if (IsAguardandoEntradaDeDados())
        {
            DesativarEntradaDeDados();
            taskEntradaDeDados?.Complete(state);
        }
    }

    #endregion

    #region Gourmet

    private void AtualizarAtendimentosGourmet()
    {
        // The sale is queued before the table dialog opens, and the chosen comandas' ids are
        // merged only when the dialog returns true.
        RunTask("Atualizando atendimento(s)", EnfileirarVendaQueue);

        if (!FrmAtendimentoMesa.EfetuarConsulta(Venda, out var comandas)) return;

        var comandaIds = comandas.Select(a => a.Comanda.Id.Value).ToArray();
        IncluirAtendimentosGourmetNaMesclagem(comandaIds);
    }

    #endregion

    #region Gourmet / Touch Screen

    /// <summary>
    /// Created on first use and reused afterwards. It takes the panel's font family but keeps its
    /// own size, and its grid clicks go to PnlConsultaProdutoTochScreen_OnGridRowProdutoClick.
    /// </summary>
    private UcPanelConsultaProdutoTochScreen GetPnlConsultaProdutoTochScreen()
    {
        if (pnlConsultaProdutoTochScreen == null)
        {
            pnlConsultaProdutoTochScreen = new UcPanelConsultaProdutoTochScreen();
            pnlConsultaProdutoTochScreen.Font = new Font(Font.Name, pnlConsultaProdutoTochScreen.Font.Size);
            pnlConsultaProdutoTochScreen.Dock = DockStyle.Fill;
            pnlConsultaProdutoTochScreen.IsGourmet = false;
            pnlConsultaProdutoTochScreen.GridItemProdutoClick = PnlConsultaProdutoTochScreen_OnGridRowProdutoClick;

            pnlConsultaProdutoTochScreen.LoadDefault();
            pnlConsultaProdutoTochScreen.AplicarTema(Tema.ColorTheme);
            pnlConsultaProdutoTochScreen.CarregarGrupoSeExpandidoVazio();
        }

        return pnlConsultaProdutoTochScreen;
    }

    private void CarregarControlesQuadroPrincipal(Control control, bool isConsultaTouchScreen)
    {
        // Does nothing unless the touch-screen lookup is enabled, or when the control is already
        // shown. Showing the touch grid hides the code and item panels and adds a 10-pixel bottom
        // margin.
        if (!IsMostrarConsultaTouchScreen) return;

        if (pnlLogoEstabelecimento.Controls.Contains(control)) return;
        pnlLogoEstabelecimento.Controls.Clear();
        pnlLogoEstabelecimento.Controls.Add(control);
        pnlLogoEstabelecimento.Margin = new Padding(0, 0, 0, isConsultaTouchScreen ? 10 : 0);
        pnlCodigo.Visible = !isConsultaTouchScreen;
        pnlItem.Visible = !isConsultaTouchScreen;
    }

    private void CarregarPnlConsultaProdutoTouchScreen()
    {
        CarregarControlesQuadroPrincipal(GetPnlConsultaProdutoTochScreen(), true);
        // The choice is saved in the form preferences under MOSTRAR_CONSULTA_TOUCH_SCREEN_SECTION.
        AppConfig.FormPreferences.WriteValue(this, MOSTRAR_CONSULTA_TOUCH_SCREEN_SECTION, true);
        SetFocus();
    }

    private void CarregarPnlQuadroPrincipal()
    {
        CarregarControlesQuadroPrincipal(imgLogoEstabelecimento, false);
        // The logo choice is saved under the same preference key as false.
        AppConfig.FormPreferences.WriteValue(this, MOSTRAR_CONSULTA_TOUCH_SCREEN_SECTION, false);
        SetFocus();
    }

    #endregion

    #region E-pharma

    /// <summary>
    /// Applies the e-pharma prices to the sale and refreshes its state inside RunTask, then resets
    /// the input area and opens the payment panel.
    /// </summary>
    private void ConfirmarEpharmaAutorizacao(IList<MedicamentoRetorno> informacoesMedicamentos)
    {
        RunTask("Aplicando preço(s) e-pharma", () =>
        {
            EpharmaHelper.AplicarMedicamentoPrecoECF(Venda, informacoesMedicamentos);

            AtualizarVendaVOEstado();
        });

        CancelarOperacao();

        CarregarPanelPagamento();
    }

    #endregion

    #region VendeItemArgs

    private ProdutoVW GetProduto(string codigoOuEan)
    {
        // A delivery attendance cancels the lookup with OperationCanceledException, which
        // TratarExcecao handles without a message.
        if (IsAtendimentoDelivery())
        {
            throw new OperationCanceledException();
        }

        if (string.IsNullOrEmpty(codigoOuEan)) throw new ArgumentNullException("codigoOuEan");

        ProdutoVW result;
        var produtos = ProdutoBusiness.GetProdutosByCodigoOrEanOrReferencia(codigoOuEan, TabelaPrecoId, AppConfig.Venda.CampoPrioridadePesquisaProduto);
        // With several matches the operator picks one, and closing the selector cancels the
        // lookup. With one or no match the first element or null is used, and null becomes an
        // InvalidOperationException shown as a warning.
        if (produtos.Count > 1)
        {
            ProdutoVW produto;
            if (!FrmProdutoSelcionaItemList.SelecionarProduto(FrmMain, codigoOuEan, produtos, out produto))
            {
                throw new OperationCanceledException();
            }
            result = produto;
        }
        else
        {
            result = produtos.FirstOrDefault();
        }

        if (result == null)
        {
            throw new InvalidOperationException($"Produto '{codigoOuEan}' inválido.");
        }
        return result;
    }

    /// <summary>
    /// Moves the quantity by 0.001 steps, rounded to decimais, toward the value whose price matches
    /// precoTotal. It stops when the price rounded to 2 places equals precoTotal, or after 12
    /// passes. Example: unit price 7.99, quantity 0.25, target 2.00: 1.9975 is below, so 0.251
    /// gives 2.01; that is above, so 0.250 gives 2.00 and 0.250 is returned. With fewer than 3
    /// decimals the step is rounded away and the pass limit ends the loop.
    /// </summary>
    private static decimal AjustarQuantidade(decimal precoUnitario, decimal quantidade, decimal precoTotal, int decimais)
    {
        int i = 0;
        quantidade = MathUtils.RoundD(quantidade, decimais);
        while (true)
        {
            decimal total = precoUnitario * quantidade;
            if (total < precoTotal) quantidade += 0.001M;
            else if (total > precoTotal) quantidade -= 0.001M;
            quantidade = MathUtils.RoundD(quantidade, decimais);
            if (i > 10 || precoTotal == MathUtils.RoundD(precoUnitario * quantidade, 2)) break;
            i++;
        }
        return quantidade;
    }

    #endregion

    #region Eventos

    private void PnlConsultaProdutoTochScreen_OnGridRowProdutoClick(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
    {
        try
        {
            Cursor = Cursors.WaitCursor;
            // The product is fetched by id only when no product was passed and no positive
            // quantity was given.
            if (produto is null && quantidade is not > 0)
            {
                produto = ProdutoBusiness.GetProdutoByCodigo(produtoId, TabelaPrecoId);
            }
            if (produto is null)
            {
                throw new InvalidOperationException($"Produto '{produtoId}' inválido.");
            }
            var vendedorVO = Operador.Vendedor;
            decimal quantidade2, precoAdicional, desconto, acrescimo;
            string observacao;
            IList<AtendimentoMesaItemAdicional> produtoAdicionalList;
            // A positive quantity from the grid sells the item directly, with no add-ons,
            // discount, surcharge or note.
            if (quantidade is > 0)
            {
                quantidade2 = quantidade.Value;
                precoAdicional = default;
                desconto = default;
                acrescimo = default;
                observacao = null;
                produtoAdicionalList = null;
            }
            else
            {
                decimal precoTabela;
                VendedorVO tipoVendedor;
                // Otherwise the item dialog supplies quantity, table price, add-ons, discount,
                // surcharge, seller and note. Cancelling it, or a quantity of zero or less, only
                // restores focus.
                if (!FrmAtendimentoMesaIncluiItem.IncluirItem((ComandaVO)null, vendedorVO, produto, imagem, out quantidade2, out precoTabela,
                    out precoAdicional, out desconto, out acrescimo, out tipoVendedor, out observacao, out produtoAdicionalList)
                    || quantidade2 <= decimal.Zero)
                {
                    SetFocus();
                    return;
                }
                vendedorVO = tipoVendedor;
                produto.PrecoTabela = precoTabela;
            }
            // Unit price is the table price plus add-ons minus discount plus surcharge, for
            // example 20 + 3 - 2 + 1 = 22.
            var preco = produto.PrecoTabela + precoAdicional.ToDecimal() - desconto.ToDecimal() + acrescimo.ToDecimal();
            var produtoAdicionalVOList = new List<VendaItemAdicionalVO>();
            // Add-ons are copied field by field, and the list stays empty rather than null when
            // there are none.
            if (produtoAdicionalList is not null)
            {
                foreach (var adicional in produtoAdicionalList)
                {
                    var adicionalVO = new VendaItemAdicionalVO()
                    {
                        ProdutoAdicionalCategoriaItemId = adicional.ProdutoAdicionalCategoriaItemId,
                        ProdutoAdicionalId = adicional.ProdutoAdicionalId,
                        ProdutoAdicionalDescricao = adicional.ProdutoAdicionalDescricao,
                        ProdutoBaseId = adicional.ProdutoBaseId,
                        QtdeEmbalagem = adicional.QtdeEmbalagem,
                        ProdutoAdicionalCategoriaItemModificadorId = adicional.ProdutoAdicionalCategoriaItemModificadorId,
                        ProdutoAdicionalModificadorId = adicional.ProdutoAdicionalModificadorId,
                        ProdutoAdicionalModificadorDescricao = adicional.ProdutoAdicionalModificadorDescricao,
                        ProdutoModificadorId = adicional.ProdutoModificadorId,
                        QtdeEmbalagemModificador = adicional.QtdeEmbalagemModificador,
                        ProdutoAdicionalTipoId = adicional.ProdutoAdicionalTipoId,
                        Quantidade = adicional.Quantidade,
                        Valor = adicional.Valor,
                        ValorTotal = adicional.ValorTotal
                    };
                    produtoAdicionalVOList.Add(adicionalVO);
                }
            }
            var vendeItemArgs = new VendeItemArgs()
            {
                Produto = produto,
                Quantidade = quantidade2,
                Preco = preco,
                VendedorOrigem = vendedorVO,
                Observacao = observacao,
                VendaItemAdicionalList = produtoAdicionalVOList
            };
            EnfileirarDesenfileirarVendeItem(vendeItemArgs);
            SetFocus();
        }
        catch (Exception ex)
        {
            TratarExcecao(ex);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Cancellations produce no message and only clear the code or set focus as requested. Other
    /// exceptions can first cancel the operation. ArgumentNullException and
    /// InvalidOperationException, as thrown by GetProduto, are shown as warnings and anything else
    /// as an error.
    /// </summary>
    private void TratarExcecao(Exception ex, bool podeAtribuirFoco = false, bool podeLimparCodigoOuEan = false, bool podeCancelarOperacao = false)
    {
        if (ex is OperationCanceledException)
        {
            if (podeLimparCodigoOuEan) LimparCodigoNaTela();
            if (podeAtribuirFoco) SetFocus();
        }
        else
        {
            if (podeCancelarOperacao) CancelarOperacao();

            if (ex is ArgumentNullException or InvalidOperationException)
            {
                ShowWarning(ex);
            }
            else
            {
                ShowError(ex);
            }

            if (podeLimparCodigoOuEan) LimparCodigoNaTela();
            if (podeAtribuirFoco) SetFocus();
        }
    }

    #endregion

    #region Leitor Serial

    /// <summary>
    /// While a data-entry wait is running, the text completes it even when empty. Otherwise empty
    /// text is ignored and any other code is sold with the current itemQuantidade.
    /// </summary>
    private void ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(string codigoOuEan)
    {
        if (IsAguardandoEntradaDeDados())
        {
            ConcluirEntradaDeDados(codigoOuEan);
            return;
        }

        if (string.IsNullOrEmpty(codigoOuEan)) return;

        EnfileirarDesenfileirarVendeItem(codigoOuEan, itemQuantidade, true);
    }

    /// <summary>
    /// Same routing as the string overload, but a product object is passed or sold.
    /// </summary>
    private void ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(ProdutoVW produto, bool isPodeObterPesoBalanca)
    {
        if (IsAguardandoEntradaDeDados())
        {
            ConcluirEntradaDeDados(produto);
            return;
        }

        EnfileirarDesenfileirarVendeItem(produto, itemQuantidade, isPodeObterPesoBalanca);
    }

    /// <summary>
    /// Produces the title, two line breaks, then the formatted quantity.
    /// </summary>
    private string FormatExtraQuantidade(string titulo, decimal quantidade)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0}{1}", titulo, NewLine(2));
        sb.AppendFormat("Quantidade: {0}", FormaterUtils.FormatDecimalOrInteger(quantidade, null, true));
        return sb.ToString();
    }

    private string FormatExtraProduto(string titulo, string id, string descricao, decimal precoVenda, decimal quantidade, decimal precoTotal)
    {
        StringBuilder sb = new StringBuilder();
        // The title and its two line breaks are skipped when the title is empty. The product line
        // shows the id or EAN with the description, followed by quantity, unit price and total.
        if (!string.IsNullOrEmpty(titulo)) sb.AppendFormat("{0}{1}", titulo, NewLine(2));
        sb.AppendFormat("Produto: {0} ({1}){2}", id, descricao, NewLine(1));
        sb.AppendFormat("Quantidade: {0}{1}", FormaterUtils.FormatDecimalOrInteger(quantidade, null, true), NewLine(1));
        sb.AppendFormat("Pr. Venda: {0}{1}", FormaterUtils.FormatCurrency(precoVenda, 2), NewLine(1));
        sb.AppendFormat("Pr. Total: {0}", FormaterUtils.FormatCurrency(precoTotal, 2));
        return sb.ToString();
    }

    private string FormatExtraProduto(string titulo, double id, string ean, string descricao, decimal precoVenda, decimal quantidade, decimal precoTotal)
    {
        string s = GetProdutoIdOuEan(id, ean);
        return FormatExtraProduto(titulo, s, descricao, precoVenda, quantidade, precoTotal);
    }

    private string FormatExtraProduto(string titulo, double id, string ean, string descricao, decimal precoVenda, decimal quantidade)
    {
        // The total is rounded to 2 places, for example 4.99 × 3 = 14.97.
        decimal precoTotal = MathUtils.RoundD(precoVenda * quantidade, 2);
        return FormatExtraProduto(titulo, id, ean, descricao, precoVenda, quantidade, precoTotal);
    }

    private string FormatExtraProduto(string titulo, ProdutoVW produto, decimal quantidade, decimal precoTotal)
    {
        var id = produto.Id;
        var ean = produto.Ean;
        var descricao = produto.Descricao;
        // The unit price shown is PrecoVenda, not PrecoTabela.
        var precoVenda = produto.PrecoVenda;
        return FormatExtraProduto(titulo, id, ean, descricao, precoVenda, quantidade, precoTotal);
    }

    private string GetProdutoIdOuEan(ProdutoVO produto) => ProdutoHelper.GetProdutoIdOuEan(produto);

    private string GetProdutoIdOuEan(double id, string ean) => ProdutoHelper.GetProdutoIdOuEan(id, ean);

    /// <summary>
    /// Parses with pt-BR culture, so a comma is the decimal separator: "1,5" gives 1.5.
    /// </summary>
    private bool TryParse(string text, out decimal result) => text.TryParse(out result, CultureUtils.PT_BR);

    #endregion

    #region Controles ACBr

    #region Leitor Seral

    private void AcbrLcb_OnLeCodigo()
    {
        // The reader handler is subscribed only when the serial reader is enabled and the
        // environment is neither in intervention nor in inoperative mode.
        if (AppConfig.LeitorSerial.IsHabilita && !AppConfig.Ambiente.IsModoIntervencao && !AppConfig.Ambiente.IsModoInoperante)
            Global.AcbrLcb.OnLeCodigo += AcbrLcb_OnLeCodigo;
    }

    private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
    {
        try
        {
            // Reads are ignored while any other form is open or when this panel is not the active
            // one in FrmMain.
            if (Application.OpenForms.Count != 1) return;
            var mainContainer = GetContainerControl();
            if (mainContainer is PanelPdv pnlPDV)
            {
                if (!FrmMain.IsActivePanel(pnlPDV)) return;
                SetFocus();
                var codigoBarras = LeitorSerialHelper.GetLeitura((ACBrLCB)sender, AppConfig.LeitorSerial.ValidarEan);
                if (string.IsNullOrEmpty(codigoBarras)) return;
                // The scanned code is written into txtCodigo with the caret at its end, then
                // handled by the same path as pressing Enter.
                txtCodigo.Text = codigoBarras;
                txtCodigo.Select(codigoBarras.Length, 1);
                TxtCodigo_KeyPressEnter();
            }
        }
        catch (Exception ex)
        {
            // Errors are shown and focus is returned with an empty field.
            ShowError(ex);
            SetFocusEmpty();
        }
    }

    #endregion

    #region Balança

    /// <summary>
    /// Returns zero when the read was cancelled (silently), faulted (analyzed, operation cancelled)
    /// or produced zero weight (warning toast with the scale model and, when given, the product). A
    /// positive weight is shown as the item quantity and returned, so zero always means no usable
    /// weight.
    /// </summary>
    private decimal ObterPesoBalancaTaskCompletionResult(TaskCompletionResult<decimal> tcs, string produtoDescricao = null)
    {
        try
        {
            HideLoader();

            if (tcs.IsCanceled) return decimal.Zero;

            if (tcs.IsFaulted)
            {
                AnalisarExcecao(tcs.Exception);

                CancelarOperacao();

                SetFocus();
                return decimal.Zero;
            }
            
            if (tcs.Result == decimal.Zero)
            {
                CancelarOperacao();
                
                string mensagem;
                if (string.IsNullOrEmpty(produtoDescricao))
                {
                    mensagem = $"Falha ao obter peso com a balança {AppConfig.Balanca.Modelo}.";
                }
                else
                {
                    mensagem = $"Falha ao obter peso com a balança {AppConfig.Balanca.Modelo} do produto '{produtoDescricao}'.";
                }

                ShowToastWarning(mensagem);
                return decimal.Zero;
            }

            var balancaPeso = tcs.Result;
            InformarMostrarQuantidadeNaTela(balancaPeso);
            return balancaPeso;
        }
        catch (Exception ex)  
        {
            CancelarOperacao();

            AnalisarExcecao(ex);

            SetFocus();
            return decimal.Zero;
        }
    }

    /// <summary>
    /// Optionally restores the item panel defaults first, then shows the scale message and runs
    /// ObterPesoBalancaTask on a worker. The callback receives the completion result, which can be
    /// passed to ObterPesoBalancaTaskCompletionResult.
    /// </summary>
    private void ObterPesoBalanca(bool isAtribuirValoresPadroesPanelItem, Action<TaskCompletionResult<decimal>> obterPesoBalancaTaskCompleded)
    {
        if (isAtribuirValoresPadroesPanelItem)
        {
            AtribuirValoresPadroesPanelItem();
        }
        
        MostrarMensagemNaTela("Balança acionada...");

        RunWorker<decimal>(ObterPesoBalancaTask, obterPesoBalancaTaskCompleded);
    }

    #endregion

    #endregion
}
#pragma warning restore 1591
