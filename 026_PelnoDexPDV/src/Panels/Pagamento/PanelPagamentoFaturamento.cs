/*
 * Shows a sale's pre-registered payment entries in a master grid, with the selected entry's
 * installments in a detail grid, and turns those entries into payment requests for the parent
 * payment menu. LimparCarregarFaturamentos clears the panel and, for an open sale with a pre-sale
 * id, LoadData fetches the entries, maps each entry's primary key to its installments, binds the
 * master grid, shows the total and sets the buttons. Selecting a master row reads that map to fill
 * the detail grid. Confirming (button, F12 or Enter) validates the entries, orders them by payment
 * means and hands one argument per entry to OnConfirmaFaturamento. Deleting (button, F6 or Delete)
 * asks the user, may require a supervisor, deletes through the business layer, clears the grids
 * and raises OnExcluiFaturamento.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Sistema;


namespace PelnoDex.PDV.Panels.Pagamento;


public partial class PanelPagamentoFaturamento : PanelGenerico
{

    #region Properties

    /// <summary>
    /// Receives the ordered list built by ConfirmarFaturamentos; if nothing is attached, confirming
    /// still validates and may open selection dialogs, but the list goes nowhere.
    /// </summary>
    [Browsable(false)]
    public Action<IList<PanelMenuPagamento.AtendimentoFaturamentoArgs>> OnConfirmaFaturamento { get; set; }

    /// <summary>
    /// Raised only after the entries were deleted and the grids cleared.
    /// </summary>
    public Action OnExcluiFaturamento { get; set; }

    /// <summary>
    /// Reads the master grid's bound list; ContemFaturamento checks DataSource for null before
    /// using this.
    /// </summary>
    [Browsable(false)]
    public IList<AtendimentoFaturamentoTempVO> Faturamentos => dataGridMaster.GetDataSource<AtendimentoFaturamentoTempVO>();

    #endregion

    /// <summary>
    /// Maps each entry's primary key to its installment list; null until LoadData finds entries,
    /// and the selection handler leaves the detail grid empty while it is null. A repeated key
    /// makes Dictionary.Add throw, which LoadData wraps in its own exception.
    /// </summary>
    private Dictionary<string, IList<AtendimentoFaturamentoParcelaTempVO>> atendimentoFaturamentoParcelaDict;

    private readonly PanelMenuPagamento parent;

    public PanelPagamentoFaturamento(PanelMenuPagamento parent)
    {
        // Must run first, because InitComponent configures the designer's grids and buttons.
        InitializeComponent();

        this.InitComponent();
        this.parent = parent;
    }

    private void InitComponent()
    {
        // Both buttons stay disabled until HabilitaBotoes sees loaded entries.
        btnConfirmar.Enabled = false;
        btnExcluir.Enabled = false;

        this.dataGridMaster.ConfigurePagamentoFaturamento();
        this.dataGridDetail.ConfigurePagamentoFaturamentoParcela();

        this.atendimentoFaturamentoParcelaDict = null;

        this.dataGridMaster.DataSource = null;
        this.dataGridDetail.DataSource = null;

        this.btnConfirmar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);
        this.btnExcluir.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);

        this.lblTotalFaturamento.SetLargeFontSize(FontStyle.Bold);
        this.lblTotalFaturamento.ForeColor = Tema.FontFeaturedColor;
    }

    private void DataGridMaster_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            Cursor = Cursors.WaitCursor;
            // Clearing first means the detail grid is left empty, not stale, whenever the early
            // return below is taken or the lookup throws.
            this.dataGridDetail.DataSource = null;

            if (this.dataGridMaster.SelectedRows.Count <= 0 || this.atendimentoFaturamentoParcelaDict == null)
            {
                return;
            }

            AtendimentoFaturamentoTempVO currentFaturamento = ((PDataGridView)sender).GetCurrentDataRow<AtendimentoFaturamentoTempVO>();
            // The key comes from the same ManagedEntity.PrimaryKey that LoadData used, so every
            // bound row has an entry in the map.
            this.dataGridDetail.DataSource = this.atendimentoFaturamentoParcelaDict[((ManagedEntity)currentFaturamento).PrimaryKey];
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Word used in labels and messages: "Faturamento" for pre-sales and gourmet delivery,
    /// "Pagamento" otherwise; callers append "s" or lower-case it.
    /// </summary>
    private string GetInfo(VendaVO venda)
    {
        if (VendaBusiness.IsPreVenda(venda))
        {
            return "Faturamento";
        }

        if (VendaBusiness.IsAtendimentoGourmetDelivery(venda))
        {
            return "Faturamento";
        }

        return "Pagamento";
    }

    private void LoadData(VendaVO venda)
    {
        try
        {
            // pré-venda
            if (VendaBusiness.IsPreVenda(venda) && !AppConfig.PreVenda.IsUsarFaturamento)
            {
                // With faturamento turned off for pre-sales, the stored entries are deleted and
                // the method returns without touching grids, label or buttons.
                PreVendaBusiness.ExcluirPreVendaFaturamentos(venda);

                return;
            }

            // Resets map, grids and label to zero before fetching, so the previous sale's data is
            // not shown while loading or after an empty result.
            this.atendimentoFaturamentoParcelaDict = null;

            this.dataGridDetail.DataSource = null;
            this.dataGridMaster.DataSource = null;

            lblTotalFaturamento.Text = GetInfo(venda) + "s: " + FormaterUtils.FormatCurrency(0m);

            IList<AtendimentoFaturamentoTempVO> faturamentos;

            // Gourmet sales read their entries from the gourmet business; every other type reads
            // them as pre-sale entries.
            if (venda.Tipo == VendaTipoEnum.AtendimentoGourmet)
            {
                faturamentos = AtendimentoGourmetBusiness.GetAtendimentoFaturamentos(venda, null);
            }
            else
            {
                faturamentos = PreVendaBusiness.GetPreVendaFaturamentos(venda, null);
            }

            // One entity manager serves all installment queries and is disposed after the loop.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // With no entries the map and master grid stay null, so ContemFaturamento is false
                // and HabilitaBotoes disables both buttons.
                if (faturamentos.Count > 0)
                {
                    this.atendimentoFaturamentoParcelaDict = new Dictionary<string, IList<AtendimentoFaturamentoParcelaTempVO>>();

                    foreach (var faturamento in faturamentos)
                    {
                        var atendimentoFaturamentoParcelas = AtendimentoBusiness.GetAtendimentoFaturamentoParcelas(em, faturamento);
                        this.atendimentoFaturamentoParcelaDict.Add(((ManagedEntity)faturamento).PrimaryKey, atendimentoFaturamentoParcelas);
                    }

                    // Bound only after the map is complete, because binding can raise
                    // SelectionChanged, which looks rows up in the map.
                    this.dataGridMaster.DataSource = faturamentos;
                }
            }

            // Example: entries of 30.00 and 20.00 give a total of 50.00, shown after
            // "Faturamentos: " for a pre-sale.
            var total = faturamentos.Sum(x => x.Valor);
            lblTotalFaturamento.Text = GetInfo(venda) + "s: " + FormaterUtils.FormatCurrency(total);

            HabilitaBotoes(venda);
        }
        catch (Exception ex)
        {
            // Any failure is rethrown with the label word in the message and the original
            // exception kept as inner exception.
            throw new InvalidOperationException("Falha ao carregar tela de " + GetInfo(venda) + ":" + NewLine(1) + ex.Message, ex);
        }
    }

    private void ClearData(VendaVO venda)
    {
        // When nothing is loaded, the button states are left as they are.
        if (!ContemFaturamento())
        {
            return;
        }

        this.atendimentoFaturamentoParcelaDict = null;

        this.dataGridDetail.DataSource = null;
        this.dataGridMaster.DataSource = null;

        HabilitaBotoes(venda);
    }

    internal void LimparCarregarFaturamentos(VendaVO venda)
    {
        this.ClearData(venda);

        // Entries are reloaded only for a sale with a pre-sale id that is still open; otherwise
        // the panel just stays cleared.
        if (venda.PreVendaId.HasValue && venda.Estado == VendaEstadoEnum.EmAberto)
        {
            LoadData(venda);
        }
    }

    internal bool ContemFaturamento() => this.dataGridMaster.DataSource != null && this.Faturamentos.Count > 0;

    /// <summary>
    /// Throws when no sale is loaded globally; confirm and delete call this and let their callers
    /// report the error.
    /// </summary>
    private VendaVO GetVenda() => Global.Venda ?? throw new InvalidOperationException("Venda inválida ou não carregada.");

    internal void SetFocus()
    {
        // Called after errors and cancelled dialogs to give keyboard focus back to this panel.
        this.Focus();
        ControlUtils.SendTab(this);
    }

    /// <summary>
    /// Each handled key sets SuppressKeyPress and returns, so only one action runs per keystroke.
    /// F6 and F12 need the matching button enabled; Delete and Enter also need the master grid to
    /// have focus. Escape returns to the PDV tab. Exceptions from ConfirmarFaturamentos are
    /// reported here, then focus is restored.
    /// </summary>
    public void DoKeyDown(KeyEventArgs e)
    {
        try
        {
            // esc
            if (e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                this.FrmMain.AtivarAbaPdv(true);

                return;
            }

            // F6
            if (e.KeyCode == Keys.F6 && this.btnExcluir.Enabled)
            {
                e.SuppressKeyPress = true;
                this.btnExcluir.PerformClick();

                return;
            }

            // Delete
            if (e.KeyCode == Keys.Delete && this.btnExcluir.Enabled && this.dataGridMaster.Focused)
            {
                e.SuppressKeyPress = true;
                this.btnExcluir.PerformClick();

                return;
            }

            // F12
            if (e.KeyCode == Keys.F12 && this.btnConfirmar.Enabled)
            {
                e.SuppressKeyPress = true;
                this.ConfirmarFaturamentos();

                return;
            }

            // Enter
            if (e.KeyCode == Keys.Enter && this.btnConfirmar.Enabled && this.dataGridMaster.Focused)
            {
                e.SuppressKeyPress = true;
                this.ConfirmarFaturamentos();

                return;
            }
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);

            SetFocus();
        }
    }

    private decimal GetServicosValorTotal(decimal atendimenotValorTotal, bool isEntrega) => AtendimentoMesaHelper.GetServicosValorTotal(atendimenotValorTotal, isEntrega);

    /// <summary>
    /// Throws on invalid data instead of showing messages; BtnConfirmar_Click and DoKeyDown catch
    /// and report.
    /// </summary>
    private void ConfirmarFaturamentos()
    {
        var faturamentos = this.dataGridMaster.GetDataSource<AtendimentoFaturamentoTempVO>();

        if (faturamentos == null || faturamentos.Count == 0)
        {
            return;
        }

        var venda = GetVenda();
        var info = GetInfo(venda);

        var tipo = AtendimentoBusiness.GetAtendimentoTipoByVenda(venda);

        // Every entry needs a payment form, since the grouping below reads
        // FormaPagamento.MeioPagamento from each one.
        var naoPossuiFormaPagamento = faturamentos.FirstOrDefault(faturamento => faturamento.FormaPagamento == null);

        if (naoPossuiFormaPagamento != null)
        {
            throw new InvalidOperationException(info + " no valor de '" + FormaterUtils.FormatCurrency(naoPossuiFormaPagamento.Valor) + "' não contém uma forma de pagamento válida." + NewLine(2) + "Favor verificar no Sistema Gestor.");
        }

        // The attendance is taken from the first entry only.
        var atendimento = faturamentos.FirstOrDefault()?.Atendimento;

        if (atendimento == null)
        {
            throw new InvalidOperationException(GetInvalidMessage(tipo));
        }

        var atendimentoFaturamentosDin = faturamentos.Where(f => f.FormaPagamento.MeioPagamento.Dinheiro).ToArray();
        var atendimentoFaturamentosCartaoTef = faturamentos.Where(f => f.FormaPagamento.MeioPagamento.Cartao || f.FormaPagamento.MeioPagamento.TEF).ToArray();
        var atendimentoFaturamentosPix = faturamentos.Where(f => f.FormaPagamento.MeioPagamento.Pix).ToArray();

        var faturamentoValorTotal = faturamentos.Sum(x => x.Valor);
        var vendaValor = VendaBusiness.GetPrecoTotalLiquidoItensComFrete(venda);
        var isEntrega = AtendimentoGourmetBusiness.IsEntrega(atendimento);
        var servicosValorTotal = GetServicosValorTotal(vendaValor, isEntrega);

        // The entries may not exceed the limit from GetValorTotal; for example, if it returns
        // 110.00 and the entries sum to 120.00, confirmation stops here with an error.
        var valorMinPagamento = AtendimentoGourmetBusiness.GetValorTotal(vendaValor, servicosValorTotal);

        if (faturamentoValorTotal > valorMinPagamento)
        {
            throw new InvalidOperationException($"{EnumUtils.Description(tipo)} '{atendimento.Id}' com valor de {FormaterUtils.FormatCurrency(valorMinPagamento)} está inferior ao valor total ({FormaterUtils.FormatCurrency(faturamentoValorTotal)}) do(s) {info.ToLower()}(s).");
        }

        // outros
        var atendimentoFaturamentosOutros = faturamentos.Where(f => !f.FormaPagamento.MeioPagamento.Dinheiro && !f.FormaPagamento.MeioPagamento.Cartao && !f.FormaPagamento.MeioPagamento.TEF && !f.FormaPagamento.MeioPagamento.Pix).OrderBy(f => f.Id).ToList();

        // relação de faturamentos
        faturamentos = [];

        // Rebuilds the list as cash, then Pix, then other means sorted by Id, then card or TEF
        // last; this order decides which entry is last in the cash check further down.
        foreach (var f in atendimentoFaturamentosDin)
        {
            faturamentos.Add(f);
        }

        foreach (var f in atendimentoFaturamentosPix)
        {
            faturamentos.Add(f);
        }

        foreach (var f in atendimentoFaturamentosOutros)
        {
            faturamentos.Add(f);
        }

        foreach (var pe in atendimentoFaturamentosCartaoTef)
        {
            faturamentos.Add(pe);
        }

        // For gourmet sales no payment form is created for any entry; only the means and values
        // are passed on.
        var pagamentoTef = venda.Tipo == VendaTipoEnum.AtendimentoGourmet;

        // Menu Pagamento
        var atendimentoFaturamentoArgsArray = new List<PanelMenuPagamento.AtendimentoFaturamentoArgs>();

        for (var i = 0; i < faturamentos.Count; i++)
        {
            AtendimentoFaturamentoTempVO faturamento = faturamentos[i];
            // Entries already queued in the parent are skipped, so confirming twice does not queue
            // the same entry again.
            if (this.parent.ContemAtendimentoFaturamentoArgsQueue(faturamento))
            {
                continue;
            }

            var efetuaPagamentoBusiness = new EfetuaPagamentoBusinessArgs
            {
                AtendimentoFaturamento = faturamento,
                ValorPagamento = faturamento.Valor,
                QuantidadeParcelas = faturamento.QuantidadeParcelas,
                FormaPagamento = faturamento.FormaPagamento,
                Cliente = faturamento.Atendimento.Cliente
            };

            FrmPagamento frmPagamento = null;

            var arg = faturamento.FormaPagamento;
            var bmp = arg.MeioPagamento;
            // Card or TEF becomes Tef only if TEF is enabled and the user picks it in the dialog;
            // otherwise it is Cartao. Cancelling the dialog throws OperationCanceledException,
            // ending the whole confirmation before OnConfirmaFaturamento is raised.
            if (bmp.Cartao || bmp.TEF)
            {
                if (AppConfig.Tef.IsHabilita && ShowSelecionaMeioPagamentoCartao(venda))
                {
                    efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Tef;

                    if (!pagamentoTef)
                    {
                        frmPagamento = new FrmPagamentoTef(faturamento);
                    }
                }
                else
                {
                    efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Cartao;

                    if (!pagamentoTef)
                    {
                        frmPagamento = new FrmPagamentoCartao(faturamento);
                    }
                }
            }
            else if (bmp.Pix)
            {
                // Pix uses the TEF path only when CliSiTef is enabled and the user picks it;
                // otherwise it stays Pix.
                if (AppConfig.Tef.IsHabilitaCliSiTef && ShowSelecionaMeioPagamentoPix(venda))
                {
                    efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Tef;

                    if (!pagamentoTef)
                    {
                        frmPagamento = new FrmPagamentoTef(faturamento); // tef
                    }
                }
                else
                {
                    efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Pix;

                    if (!pagamentoTef)
                    {
                        frmPagamento = new FrmPagamentoPix(faturamento);
                    }
                }
            }
            else if (bmp.Prazo)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Prazo;

                if (!pagamentoTef)
                {
                    frmPagamento = new FrmPagamentoPrazo(faturamento);
                }
            }
            else if (bmp.Cheque)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Cheque;

                if (!pagamentoTef)
                {
                    frmPagamento = new FrmPagamentoCheque(faturamento);
                }
            }
            else if (bmp.Vale)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Vale;

                // Vale entries never get a form; the entry's ValeControle is passed along as
                // IdOrigemControle.
                efetuaPagamentoBusiness.IdOrigemControle = faturamento.ValeControle;
            }
            else if (bmp.Boleto)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Boleto;

                if (!pagamentoTef)
                {
                    // Boleto uses the same form as Prazo.
                    frmPagamento = new FrmPagamentoPrazo(faturamento);
                }
            }
            else if (bmp.Credito)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Credito;

                if (!pagamentoTef)
                {
                    frmPagamento = new FrmPagamentoCredito(faturamento);
                }
            }
            else if (bmp.Troca)
            {
                // Troca entries never get a form.
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Troca;
            }
            else if (bmp.Dinheiro)
            {
                efetuaPagamentoBusiness.MeioPagamentoEnum = MenuPagamentoItemEnum.Dinheiro;

                // Only the last entry in the list gets a cash form. Example: with two cash entries
                // and nothing else, only the second gets it; with cash followed by card, no cash
                // form is created.
                if (!pagamentoTef && i + 1 == faturamentos.Count)
                {
                    frmPagamento = new FrmPagamentoDinheiro(false);
                }
            }

            // A payment means matching none of the branches is still queued, with the default enum
            // value and no form.
            atendimentoFaturamentoArgsArray.Add(new PanelMenuPagamento.AtendimentoFaturamentoArgs(efetuaPagamentoBusiness, frmPagamento));
        }

        this.OnConfirmaFaturamento?.Invoke(atendimentoFaturamentoArgsArray);
    }

    /// <summary>
    /// MesaComanda takes the feminine "inválida"; every other type takes "inválido".
    /// </summary>
    private string GetInvalidMessage(PreVendaTipoEnum tipo)
    {
        switch (tipo)
        {
            case PreVendaTipoEnum.MesaComanda:
            {
                return EnumUtils.Description(tipo) + " inválida.";
            }
            default:
            {
                return EnumUtils.Description(tipo) + " inválido.";
            }
        }
    }

    /// <summary>
    /// Outside pre-sales and gourmet delivery it returns false with no dialog, so card goes
    /// straight to Cartao. Cancelling throws; otherwise it is true only when the user chose Tef.
    /// </summary>
    private bool ShowSelecionaMeioPagamentoCartao(VendaVO venda)
    {
        var isPreVenda = VendaBusiness.IsPreVenda(venda);
        var isPreVendaGourmetDelivery = VendaBusiness.IsAtendimentoGourmetDelivery(venda);

        if (!isPreVenda && !isPreVendaGourmetDelivery)
        {
            return false;
        }

        if (!FrmSelecionaMeioPagamentoCartao.SelecionarMeioPagamento(
                out var menuPagamentoItemEnum
            ))
        {
            throw new OperationCanceledException();
        }

        return menuPagamentoItemEnum == MenuPagamentoItemEnum.Tef;
    }

    /// <summary>
    /// Same rules as the card selector, using the Pix selection dialog.
    /// </summary>
    private bool ShowSelecionaMeioPagamentoPix(VendaVO venda)
    {
        var isPreVenda = VendaBusiness.IsPreVenda(venda);
        var isPreVendaGourmetDelivery = VendaBusiness.IsAtendimentoGourmetDelivery(venda);

        if (!isPreVenda && !isPreVendaGourmetDelivery)
        {
            return false;
        }

        if (!FrmSelecionaMeioPagamentoPix.SelecionarMeioPagamento(
                out var menuPagamentoItemEnum
            ))
        {
            throw new OperationCanceledException();
        }

        return menuPagamentoItemEnum == MenuPagamentoItemEnum.Tef;
    }

    /// <summary>
    /// Reports validation errors and cancellations from ConfirmarFaturamentos, then restores focus.
    /// </summary>
    private void BtnConfirmar_Click(object sender, EventArgs e)
    {
        try
        {
            this.ConfirmarFaturamentos();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);

            SetFocus();
        }
    }

    private void BtnExcluir_Click(object sender, EventArgs e)
    {
        try
        {
            var faturamentos = this.dataGridMaster.GetDataSource<AtendimentoFaturamentoTempVO>();

            if (faturamentos == null || faturamentos.Count == 0)
            {
                return;
            }

            var venda = GetVenda();
            var info = GetInfo(venda);

            // A single Troca entry blocks deleting all entries.
            var contemTroca = faturamentos.Any(x => x.FormaPagamento.MeioPagamento.Troca);

            if (contemTroca)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Não é permitido exclusão de " + info.ToLower() + " (Troca).");
                SetFocus();

                return;
            }

            var tipo = EnumUtils.Description(venda.Tipo);

            var textoPergunta = "Deseja excluir todos os " + info.ToLower() + "s (" + tipo + ")?";

            // Deletion always applies to all entries of the sale, never only the selected row.
            var result = PMessageBox.Show(this.FrmMain, textoPergunta, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result != DialogResult.Yes)
            {
                SetFocus();

                return;
            }

            // When configured, a supervisor must authenticate; failing or cancelling aborts before
            // anything changes.
            if (AppConfig.PreVenda.IsRequerSenhaSupervisorAoAlterarFaturamento)
            {
                // alterar prevenda
                if (!FrmAutenticaPessoa.AutenticarSupervisor(tipo, "Exclusão de " + info + " (" + tipo + ")", SupervisorCredencialEnum.DadosAlterarPrevenda))
                {
                    SetFocus();

                    return;
                }
            }

            // seta prevenda alterada
            VendaBusiness.AtribuirPreVendaAlterada(venda);

            // exclui faturamentos
            AtendimentoBusiness.ExcluirAtendimentoFaturamentos(venda);

            // limpa dados
            ClearData(venda);

            this.OnExcluiFaturamento?.Invoke();
        }
        catch (Exception ex)
        {
            AnalisarExcecao(ex);
        }
    }

    /// <summary>
    /// Confirm is enabled whenever entries are loaded. Delete depends on the sale type: pre-sales
    /// follow configuration, gourmet delivery always allows it, and plain gourmet or other types
    /// never do. The delete button is hidden whenever it is disabled.
    /// </summary>
    private void HabilitaBotoes(VendaVO venda)
    {
        var faturamentos = this.dataGridMaster.GetDataSource<AtendimentoFaturamentoTempVO>();
        bool contemFaturamento = faturamentos != null ? faturamentos.Count > 0 : false;

        bool podeExcluirFaturamento = false;

        if (contemFaturamento)
        {
            if (VendaBusiness.IsPreVenda(venda))
            {
                podeExcluirFaturamento = AppConfig.PreVenda.IsPermiteAlterarFaturamento;
            }
            else if (VendaBusiness.IsAtendimentoGourmetDelivery(venda))
            {
                podeExcluirFaturamento = true;
            }
            else if (VendaBusiness.IsAtendimentoGourmet(venda))
            {
                podeExcluirFaturamento = false;
            }
        }

        this.btnConfirmar.Enabled = contemFaturamento;
        this.btnExcluir.Enabled = podeExcluirFaturamento;
        this.btnExcluir.Visible = this.btnExcluir.Enabled;
    }
}
