/*
 * Shows the payment entries recorded against one operation, the totals per payment method, and
 * opens a child page for a chosen payment method inside a card panel. Page_Load reads the
 * operation key, expected total and flags from the query string, wires every event handler, then
 * LoadValores computes the launched, confirmed, remaining and change amounts and
 * ValidateNovoFaturamento enables or disables the payment buttons. Button clicks and grid commands
 * route through LoadPageFaturamento, which builds the query string for the child page from the
 * current remaining amount. The grid lists entries filtered to this operation and company, and its
 * row commands confirm or delete an entry inside a transaction. Because totals and handlers are
 * rebuilt on every request, this order must hold.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.FaturamentoReceber;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    /// <summary>
    /// Page that lists and launches receivable payment entries for a single operation; all state
    /// lives in properties refilled from the query string and the database on each request.
    /// </summary>
    public class FrmOperacaoFaturamentoReceber : WPGenerica
    {
        /// <summary>
        /// Command names sent back by the grid's image commands; GridConsultaFrmLoad registers the
        /// icons with these exact strings and GridConsulta_Command switches on them, so both sides
        /// must change together.
        /// </summary>
        public const string COMMAND_EXCLUIR = "excluir";
        public const string COMMAND_CONFIRMAR = "confirmar";

        /// <summary>
        /// Query string keys shared with the child payment pages. OPERACAO_TIPO,
        /// TIPO_OPERACAO_FINANCEIRA and the Is* flags travel as plain text, while the others are
        /// passed through EncryptUtils.
        /// </summary>
        public const string FATURAMENTO_KEYS = "FaturamentoKeys";
        public const string PESSOA_KEYS = "Pessoa";
        public const string OPERACAO_KEYS = "Operacao";
        public const string VALOR_TOTAL_KEYS = "ValorTotal";
        public const string CLIENTE_KEYS = "Cliente";
        public const string PARENT_BUTTON_KEYS = "ParentButton";
        public const string OPERACAO_TIPO = "OperacaoTipo";
        public const string TIPO_OPERACAO_FINANCEIRA = "TipoOperacaoFinanceira";
        public const string TIPOS_FATURAMENTO = "Tipo";
        public const string IS_GERAR_FINANCEIRO = "IsGerarFinanceiro";
        public const string IS_DEVOLUCAO = "IsDevolucao";
        public const string IS_FORNECEDOR = "IsFornecedor";

        /// <summary>
        /// Child pages loaded into pnlFaturarMeioPagamento, one per payment method button and per
        /// FaturamentoTipoEnum case handled in ConfirmarFaturamento.
        /// </summary>
        public const string DINHEIRO_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberDinheiro.aspx";
        public const string DUPLICATA_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberDuplicata.aspx";
        public const string BOLETO_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberBoleto.aspx";
        public const string CHEQUE_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberCheque.aspx";
        public const string CARTAO_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberCartao.aspx";
        public const string CREDITO_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberCredito.aspx";
        public const string VALE_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberVale.aspx";
        public const string PIX_URL = "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceberPix.aspx";

        protected Ext.Net.Viewport Viewport1;
        protected PPanel pnlMeioPagamento;
        protected Ext.Net.Toolbar toolbarGerar;
        protected PButton btnGerarFinanceiro;
        protected PButton btnDinheiro;
        protected PButton btnDuplicata;
        protected PButton btnBoleto;
        protected PButton btnCheque;
        protected PButton btnCartao;
        protected PButton btnCredito;
        protected PButton btnVale;
        protected PButton btnPix;
        protected PButton btnMostrarResumo;
        protected PPanel pnlAcoes;
        protected PPanel pnlCard;
        protected PPanel pnlResumoFaturamento;
        protected PHidden HiddenPreFilters;
        protected Ext.Net.BorderLayout borderLayout1;
        protected UcGridPanel GridConsulta;
        protected PPanel panelInfos;
        protected PPanel panelSubtotal;
        protected PLabel lblSubtotal;
        protected PPanel panelFormas;
        protected PLabel PLabel1;
        protected PLabel lblDinheiro;
        protected PLabel PLabel3;
        protected PLabel lblDuplicata;
        protected PLabel PLabel2;
        protected PLabel lblCartao;
        protected PLabel PLabel4;
        protected PLabel lblCheque;
        protected PLabel PLabel5;
        protected PLabel lblBoleto;
        protected PLabel PLabel8;
        protected PLabel lblCredito;
        protected PLabel PLabel9;
        protected PLabel lblVale;
        protected PLabel PLabel10;
        protected PLabel lblPix;
        protected PPanel panelValorLancado;
        protected PLabel PLabel7;
        protected PLabel lblValorAConfirmar;
        protected PLabel PLabel6;
        protected PLabel lblValorConfirmado;
        protected PPanel pnlRestanteTroco;
        protected PLabel lblRestanteTrocoTitle;
        protected PLabel lblRestanteTroco;
        protected PPanel pnlFaturarMeioPagamento;

        /// <summary>
        /// Flags read from the query string in Page_Load and forwarded to the child pages by
        /// LoadPageFaturamento; IsDevolucao also filters the grid and every total in LoadValores.
        /// </summary>
        protected bool IsDevolucao { get; set; }
        protected bool IsFornecedor { get; set; }
        protected bool IsGerarFinanceiro { get; set; }

        protected string PessoaPrimaryKey { get; set; }
        protected string OperacaoPrimaryKey { get; set; }
        protected string PreVendaPrimaryKey { get; set; }

        protected bool IsConfirmar { get; set; }

        protected OperacaoVO Operacao { get; set; }
        protected OperacaoTipoEnum OperacaoTipo { get; set; }
        protected TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }

        /// <summary>
        /// ValorTotal is the expected amount from the query string; LoadValores sets ValorLancado
        /// to the sum of all launched entries except change and ValorRestante to ValorTotal minus
        /// ValorLancado, which goes negative when more than the total was launched.
        /// </summary>
        protected decimal ValorTotal { get; set; }
        protected decimal ValorRestante { get; set; }
        protected decimal ValorLancado { get; set; }

        /// <summary>
        /// Rebuilds the child-page parameters each time it is read, using the current ValorRestante
        /// as the child's total and the client id of btnMostrarResumo so the loaded page has a way
        /// to reach the button that returns to the summary. Read it only after LoadValores,
        /// otherwise ValorRestante is still zero.
        /// </summary>
        protected QueryStringArray QueryStringArray
        {
            get
            {
                return QueryStringArray.New(
                    QueryString.New(OPERACAO_KEYS, EncryptUtils.Encrypt(OperacaoPrimaryKey)),
                    QueryString.New(VALOR_TOTAL_KEYS, EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante))),
                    QueryString.New(PARENT_BUTTON_KEYS, EncryptUtils.Encrypt(btnMostrarResumo.ClientID))
                );
            }
        }

        /// <summary>
        /// Runs on every request, including direct events, so handlers are attached here each time;
        /// ASP.NET does not keep event subscriptions between requests, and a direct event whose
        /// handler was not re-attached would not be handled.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {


            try
            {
                base.Page_Load(sender, e);

                var request = Page.Request.QueryString;

                // The operation key is required: LoadValores loads the operation from it, and any
                // failure here lands in the outer catch.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(request[OPERACAO_KEYS]);

                // The total arrives encrypted and formatted with a Brazilian decimal separator,
                // hence the PT-BR conversion; when absent ValorTotal stays zero and
                // ValidateNovoFaturamento will lock the payment buttons.
                if (request[VALOR_TOTAL_KEYS] != null)
                    ValorTotal = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(request[VALOR_TOTAL_KEYS]));

                if (request[PESSOA_KEYS] != null)
                    PessoaPrimaryKey = EncryptUtils.Decrypt(request[PESSOA_KEYS]);

                // Defaults to Editar when no mode is given; only Detalhar changes behaviour, by
                // hiding the payment panel and the grid's action column.
                OperacaoTipo = OperacaoTipoEnum.Editar;
                if (Request.QueryString[OPERACAO_TIPO] != null)
                    OperacaoTipo = EnumUtils.FromString<OperacaoTipoEnum>(Request.QueryString[OPERACAO_TIPO]);

                TipoOperacaoFinanceira = default(TipoOperacaoFinanceiraEnum);
                if (Request.QueryString[TIPO_OPERACAO_FINANCEIRA] != null)
                    TipoOperacaoFinanceira = EnumUtils.FromString<TipoOperacaoFinanceiraEnum>(Request.QueryString[TIPO_OPERACAO_FINANCEIRA]);

                if (request[IS_DEVOLUCAO] != null)
                    IsDevolucao = ConvertibleUtils.ToBoolean(request[IS_DEVOLUCAO]);

                if (request[IS_FORNECEDOR] != null)
                    IsFornecedor = ConvertibleUtils.ToBoolean(request[IS_FORNECEDOR]);

                // Only the presence of the parameter matters, its value is not read. The
                // confirmation text is evaluated in the browser in Raw mode and its result is sent
                // as the Confirmacao parameter checked by BtnGerarFinanceiro_Click.
                if (request[IS_GERAR_FINANCEIRO] != null)
                {
                    IsGerarFinanceiro = true;
                    toolbarGerar.Hidden = false;
                    btnGerarFinanceiro.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnGerarFinanceiro_Click);
                    btnGerarFinanceiro.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", "confirmar('Deseja realmente gerar o financeiro para esta operação?')", ParameterMode.Raw));
                }


                // When a list of allowed types is given, every payment button is hidden first and
                // only those whose FormaterUtils.FormatString value equals a segment of the
                // decrypted, pipe-separated list are shown again. Segments matching no type are
                // ignored; without the parameter the buttons keep their markup visibility.
                if (Request.QueryString[TIPOS_FATURAMENTO] != null)
                {
                    btnDinheiro.Hidden = true;
                    btnDuplicata.Hidden = true;
                    btnCartao.Hidden = true;
                    btnCheque.Hidden = true;
                    btnBoleto.Hidden = true;
                    btnCredito.Hidden = true;
                    btnVale.Hidden = true;
                    btnPix.Hidden = true;


                    var tipos = EncryptUtils.Decrypt(Request.QueryString[TIPOS_FATURAMENTO]).Split('|');

                    foreach (var tipo in tipos)
                    {
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Dinheiro))
                            btnDinheiro.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Duplicata))
                            btnDuplicata.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Cartao))
                            btnCartao.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Cheque))
                            btnCheque.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Boleto))
                            btnBoleto.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Credito))
                            btnCredito.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Vale))
                            btnVale.Hidden = false;
                        if (tipo == FormaterUtils.FormatString(FaturamentoTipoEnum.Pix))
                            btnPix.Hidden = false;
                    }
                }

                GridConsulta.PrepareGrid += new ConsultaEventHandler(GridConsultaFrmLoad);
                GridConsulta.PrepareGridFilters += new Action(GridConsulta_PrepareGridFilters);
                // The grid sends the row's primaryKey and the clicked command name as raw client
                // expressions; GridConsulta_Command reads them back from ExtraParams under these
                // same names.
                GridConsulta.DirectEvents.Command.Event += GridConsulta_Command;
                GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
                GridConsulta.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("command", "command", ParameterMode.Raw));
                GridConsulta.HiddenPreFilters = HiddenPreFilters;
                GridConsulta.HidePagination(); //evitar que o criteria seja passado duplicado

                btnDinheiro.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnDinheiro_Click);
                btnDuplicata.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnDuplicata_Click);
                btnCartao.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnCartao_Click);
                btnCheque.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnCheque_Click);
                btnBoleto.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnBoleto_Click);
                btnCredito.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnCredito_Click);
                btnVale.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnVale_Click);
                btnPix.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnPix_Click);

                btnMostrarResumo.DirectClick += new ComponentDirectEvent.DirectEventHandler(BtnMostrarResumo_Click);

                // Totals must be computed before validation, because ValidateNovoFaturamento
                // compares ValorLancado with ValorTotal.
                LoadValores();
                // A zero or fully reached total throws after disabling the buttons; the exception
                // is swallowed here so the page still renders with the buttons locked instead of
                // reaching the outer error handler.
                try
                {
                    ValidateNovoFaturamento();
                }
                catch { }

                // The panel is hidden only on the first load; postbacks keep whatever state the
                // controls already hold.
                if (!IsPostBack)
                {
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        ShowButtons(false);
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading shows the message and then runs the script from
                // ControlUtils.GetDestroyParentControl.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Generates the financial records for the whole operation through the business layer,
        /// using the key, person, total and flags read in Page_Load.
        /// </summary>
        private void BtnGerarFinanceiro_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Anything other than the string "true" means the user dismissed the browser
                // confirmation, so nothing happens.
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                // Guards against the click being processed when the page was not opened with the
                // generate-financial parameter.
                if (IsGerarFinanceiro == false)
                    throw new Exception("A geração de financeiro não está habilitada para esta tela.");

                OperacaoFaturamentoReceberBusiness.GerarFaturamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page),
                    OperacaoPrimaryKey, PessoaPrimaryKey, ValorTotal, TipoOperacaoFinanceira, IsDevolucao, IsFornecedor);

                ControlUtils.ShowNotification("Financeiro gerado com sucesso.");
                GridConsulta.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Pre-filters restrict the grid to entries of the loaded operation, of its company, and of
        /// the same return/non-return kind as this page; Operacao must already be loaded by
        /// LoadValores.
        /// </summary>
        private void GridConsulta_PrepareGridFilters()
        {
            var operacaoFaturamentoReceber = new OperacaoFaturamentoReceberVO();
            GridConsulta.AddPreFilter(() => operacaoFaturamentoReceber.Operacao.Empresa.Id, Operacao.Empresa.Id, true);
            GridConsulta.AddPreFilter(() => operacaoFaturamentoReceber.Operacao.Id, Operacao.Id, true);
            GridConsulta.AddPreFilter(() => operacaoFaturamentoReceber.IsDevolucao, IsDevolucao, true);
        }

        /// <summary>
        /// Returns from a child payment page: card 0 is the summary, the child content is discarded
        /// and the grid reloads to show entries the child page may have added.
        /// </summary>
        private void BtnMostrarResumo_Click(object sender, DirectEventArgs e)
        {
            pnlCard.ActiveIndex = 0;
            pnlFaturarMeioPagamento.ClearContent();
            GridConsulta.Reload();
        }

        /// <summary>
        /// Loads the operation and asks the business layer for per-method totals, first over all
        /// launched entries and then over confirmed ones only, filling the summary labels.
        /// </summary>
        private void LoadValores()
        {
            Operacao = new OperacaoVO();
            Operacao = EntityUtils.GetEntityByCriteria(Operacao, ExpressionList.New(() => Operacao), DetachedCriteria.NewFromKeys(Operacao, OperacaoPrimaryKey));

            decimal dinheiro = OperacaoFaturamentoReceberBusiness.GetTotalLancadoDinheiro(Operacao, IsDevolucao);
            decimal duplicata = OperacaoFaturamentoReceberBusiness.GetTotalLancadoDuplicata(Operacao, IsDevolucao);
            decimal cartao = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCartao(Operacao, IsDevolucao);
            decimal cheque = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCheque(Operacao, IsDevolucao);
            decimal boleto = OperacaoFaturamentoReceberBusiness.GetTotalLancadoBoleto(Operacao, IsDevolucao);
            decimal credito = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCredito(Operacao, IsDevolucao);
            decimal vale = OperacaoFaturamentoReceberBusiness.GetTotalLancadoVale(Operacao, IsDevolucao);
            decimal pix = OperacaoFaturamentoReceberBusiness.GetTotalLancadoPix(Operacao, IsDevolucao);
            decimal troco = OperacaoFaturamentoReceberBusiness.GetTotalLancadoTroco(Operacao, IsDevolucao);

            // Change is deliberately left out of the launched sum. Example: total 100, cash 60 and
            // Pix 30 give ValorLancado 90 and ValorRestante 10.
            ValorLancado = dinheiro + duplicata + cartao + cheque + boleto + credito + vale + pix;
            ValorRestante = ValorTotal - ValorLancado;

            lblDinheiro.Text = FormaterUtils.FormatDecimal(dinheiro);
            lblDuplicata.Text = FormaterUtils.FormatDecimal(duplicata);
            lblCartao.Text = FormaterUtils.FormatDecimal(cartao);
            lblCheque.Text = FormaterUtils.FormatDecimal(cheque);
            lblBoleto.Text = FormaterUtils.FormatDecimal(boleto);
            lblCredito.Text = FormaterUtils.FormatDecimal(credito);
            lblVale.Text = FormaterUtils.FormatDecimal(vale);
            lblPix.Text = FormaterUtils.FormatDecimal(pix);

            lblSubtotal.Text = FormaterUtils.FormatDecimal(ValorTotal);
            lblValorAConfirmar.Text = FormaterUtils.FormatDecimal(ValorLancado);

            // Chooses between showing change and showing the remaining amount. With total 100,
            // cash 120 and change 20, ValorRestante is -20 and 20 > -20, so "Troco" 20 is shown in
            // blue; with the earlier example, change 0 is not above 10, so "Restante" 10 is shown
            // in red.
            if (troco > ValorRestante)
            {
                lblRestanteTroco.Text = FormaterUtils.FormatDecimal(troco);
                lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Blue;";
                pnlRestanteTroco.Title = "Troco";
                lblRestanteTrocoTitle.Text = "Troco";
            }
            else
            {
                lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorRestante);
                lblRestanteTroco.StyleSpec = "font-weight: bold; font-size: 14px; color: Red;";
                pnlRestanteTroco.Title = "Restante";
                lblRestanteTrocoTitle.Text = "Restante";
            }


            decimal dinheiroConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoDinheiro(Operacao, IsDevolucao, true);
            decimal duplicataConfirmada = OperacaoFaturamentoReceberBusiness.GetTotalLancadoDuplicata(Operacao, IsDevolucao, true);
            decimal cartaoConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCartao(Operacao, IsDevolucao, true);
            decimal chequeConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCheque(Operacao, IsDevolucao, true);
            decimal boletoConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoBoleto(Operacao, IsDevolucao, true);
            decimal creditoConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoCredito(Operacao, IsDevolucao, true);
            decimal valeConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoVale(Operacao, IsDevolucao, true);
            decimal pixConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoPix(Operacao, IsDevolucao, true);
            decimal trocoConfirmado = OperacaoFaturamentoReceberBusiness.GetTotalLancadoTroco(Operacao, IsDevolucao, true);


            // Confirmed total uses the same methods as ValorLancado and likewise excludes change.
            decimal valorConfirmado = dinheiroConfirmado + duplicataConfirmada + cartaoConfirmado + chequeConfirmado + boletoConfirmado + creditoConfirmado + valeConfirmado + pixConfirmado;

            lblValorConfirmado.Text = FormaterUtils.FormatDecimal(valorConfirmado);
            // Overwrites the value set above: the label ends up showing only the launched amount
            // still awaiting confirmation, e.g. 90 launched and 60 confirmed shows 30.
            lblValorAConfirmar.Text = FormaterUtils.FormatDecimal(ValorLancado - valorConfirmado);

            // When PreVendaPrimaryKey is set, the remaining-or-change label switches to confirmed
            // figures: confirmed change, or the total minus the confirmed amount, while the choice
            // between the two still uses the unconfirmed troco and ValorRestante.
            if (PreVendaPrimaryKey != null)
            {
                 if (troco > ValorRestante)
                 {
                       lblRestanteTroco.Text = FormaterUtils.FormatDecimal(trocoConfirmado);
                 }
                 else
                       lblRestanteTroco.Text = FormaterUtils.FormatDecimal(ValorTotal - valorConfirmado); //desta forma pegamos o valor certo devido ao valor ser controlado pelo valor de recebimento
            }

        }

        /// <summary>
        /// Uses &gt;= so an overpaid operation also counts as fully launched.
        /// </summary>
        private bool IsValorTotalLancado()
        {
            return ValorLancado >= ValorTotal;
        }

        /// <summary>
        /// Enables the payment buttons and focuses the cash button when a new entry is allowed;
        /// otherwise it disables them and rethrows, so callers such as LoadPageFaturamento stop
        /// with the message.
        /// </summary>
        private void ValidateNovoFaturamento()
        {
            try
            {
                // Only exactly zero is rejected here, which is also the value left when the query
                // string carried no total.
                if (ValorTotal == 0)
                    throw new Exception("O valor total deve ser maior que zero.");

                if (IsValorTotalLancado())
                    throw new Exception("O valor total já foi atingido.");

                BloquearNovoFaturamento(false);
                btnDinheiro.Focus();
            }
            catch
            {
                BloquearNovoFaturamento(true);
                throw;
            }
        }

        /// <summary>
        /// Toggles only the disabled state of the eight method buttons; visibility chosen in
        /// Page_Load from the allowed types is untouched.
        /// </summary>
        private void BloquearNovoFaturamento(bool value)
        {
            btnDinheiro.Disabled = value;
            btnDuplicata.Disabled = value;
            btnCartao.Disabled = value;
            btnCheque.Disabled = value;
            btnBoleto.Disabled = value;
            btnCredito.Disabled = value;
            btnVale.Disabled = value;
            btnPix.Disabled = value;
        }

        /// <summary>
        /// Hides or shows the whole payment-method panel, which holds the method buttons.
        /// </summary>
        private void ShowButtons(bool value)
        {
            pnlMeioPagamento.Hidden = !value;
        }

        /// <summary>
        /// Each method button opens its own child page; errors, including the validation failure
        /// when the total is already reached, are shown in a message box.
        /// </summary>
        private void BtnDinheiro_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(DINHEIRO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnDuplicata_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(DUPLICATA_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnCartao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CARTAO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnCheque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CHEQUE_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnBoleto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(BOLETO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnCredito_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(CREDITO_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnVale_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(VALE_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void BtnPix_Click(object sender, DirectEventArgs e)
        {
            try
            {
                LoadPageFaturamento(PIX_URL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Validates a new entry unless confirmar is true, then switches the card panel to the
        /// child page and loads the URL. Without a given array it uses the property, so the child
        /// receives the current remaining amount as its total.
        /// </summary>
        private void LoadPageFaturamento(string url, bool confirmar = false, QueryStringArray queryStringArray = null)
        {
            if (!confirmar)
                ValidateNovoFaturamento();

            queryStringArray = queryStringArray ?? QueryStringArray;

            // Flags are added as plain "true" values, matching how Page_Load reads them on the
            // child page, so generate-financial and return modes carry over.
            if (IsGerarFinanceiro)
                queryStringArray.Add( QueryString.New(IS_GERAR_FINANCEIRO, "true") );

            if(IsDevolucao)
                queryStringArray.Add(QueryString.New(IS_DEVOLUCAO, "true"));

            // Card index 1 holds the child page; BtnMostrarResumo_Click switches back to index 0.
            pnlCard.ActiveIndex = 1;
            ControlUtils.LoadPage(pnlFaturarMeioPagamento, url, queryStringArray ?? QueryStringArray);
        }

        /// <summary>
        /// Handles a grid row command inside one entity-manager transaction: loads the entry by the
        /// key sent from the browser, checks that it belongs to this page's operation and company,
        /// then confirms or deletes it.
        /// </summary>
        private void GridConsulta_Command(object sender, DirectEventArgs e)
        {
            try
            {
                var primaryKey = e.ExtraParams["primaryKey"];
                var command = e.ExtraParams["command"];

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        var operacaoFaturamento = new OperacaoFaturamentoReceberVO();
                        operacaoFaturamento = EntityUtils.GetEntityByCriteria(em, operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento), DetachedCriteria.NewFromKeys(operacaoFaturamento, primaryKey));

                        // The key comes from the client, so the entry is matched against the
                        // loaded operation and company before any command runs.
                        if (!PertenceOperacaoAtual(operacaoFaturamento))
                            throw new Exception("Faturamento não pertence a esta operação.");

                        // Any command name other than the two constants does nothing and the
                        // transaction is simply committed.
                        switch (command)
                        {
                            case COMMAND_CONFIRMAR:
                                ConfirmarFaturamento(operacaoFaturamento);
                                break;

                            case COMMAND_EXCLUIR:
                                ExcluirFaturamento(em, operacaoFaturamento);
                                break;
                        }

                        em.CommitTransaction();
                        GridConsulta.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }

                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// True only when both the entry and the page's operation, with their companies, are
        /// present and both the operation Id and company Id match. object.Equals compares the Ids
        /// by value, so a missing link returns false instead of throwing.
        /// </summary>
        private bool PertenceOperacaoAtual(OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            return operacaoFaturamentoReceber != null
                && operacaoFaturamentoReceber.Operacao != null
                && operacaoFaturamentoReceber.Operacao.Empresa != null
                && Operacao != null
                && Operacao.Empresa != null
                && object.Equals(operacaoFaturamentoReceber.Operacao.Id, Operacao.Id)
                && object.Equals(operacaoFaturamentoReceber.Operacao.Empresa.Id, Operacao.Empresa.Id);
        }

        /// <summary>
        /// Opens the child page of the entry's payment type with the entry key added, so the child
        /// works on that existing entry. Types not listed do nothing.
        /// </summary>
        private void ConfirmarFaturamento(OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            QueryStringArray queryStringArray;

            switch (operacaoFaturamentoReceber.Tipo)
            {
                case FaturamentoTipoEnum.Dinheiro:
                    // Cash and credit entries can be opened only while unconfirmed. The child's
                    // total is the remaining amount plus this entry's own value, since that value
                    // is already counted in ValorLancado: total 100, this entry 40 and another 30
                    // leave 30, so 70 is passed.
                    if (!operacaoFaturamentoReceber.IsConfirmado)
                    {
                        queryStringArray = QueryStringArray;
                        queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante + operacaoFaturamentoReceber.ValorFatura));
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                        LoadPageFaturamento(DINHEIRO_URL, IsConfirmar, queryStringArray);
                    }
                    else
                        throw new Exception("Faturamento já está confirmado.");
                    break;

                case FaturamentoTipoEnum.Credito:
                    if (!operacaoFaturamentoReceber.IsConfirmado)
                    {
                        queryStringArray = QueryStringArray;
                        queryStringArray[VALOR_TOTAL_KEYS] = EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante + operacaoFaturamentoReceber.ValorFatura));
                        queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                        LoadPageFaturamento(CREDITO_URL, IsConfirmar, queryStringArray);
                    }
                    else
                        throw new Exception("Faturamento já está confirmado.");
                    break;

                // The remaining types go to their child page whatever their confirmation state,
                // with ValorRestante left unchanged as the total.
                case FaturamentoTipoEnum.Duplicata:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(DUPLICATA_URL, IsConfirmar, queryStringArray);
                    break;

                case FaturamentoTipoEnum.Boleto:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(BOLETO_URL, IsConfirmar, queryStringArray);
                    break;

                case FaturamentoTipoEnum.Cheque:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(CHEQUE_URL, IsConfirmar, queryStringArray);
                    break;

                case FaturamentoTipoEnum.Cartao:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(CARTAO_URL, IsConfirmar, queryStringArray);
                    break;

                case FaturamentoTipoEnum.Vale:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(VALE_URL, IsConfirmar, queryStringArray);
                    break;

                case FaturamentoTipoEnum.Pix:
                    queryStringArray = QueryStringArray;
                    queryStringArray = queryStringArray.Appended(QueryString.New(FATURAMENTO_KEYS, EncryptUtils.Encrypt(operacaoFaturamentoReceber.PrimaryKey)));
                    LoadPageFaturamento(PIX_URL, IsConfirmar, queryStringArray);
                    break;
            }
        }

        /// <summary>
        /// Deletes an unconfirmed entry using the caller's entity manager, so both deletes share
        /// GridConsulta_Command's transaction and are rolled back together on failure.
        /// </summary>
        private void ExcluirFaturamento(Veltatec.Data.Framework.Manager.IEntityManager em, OperacaoFaturamentoReceberVO operacaoFaturamentoReceber)
        {
            try
            {
                if (operacaoFaturamentoReceber.IsConfirmado)
                    throw new Exception("Apenas faturamentos não confirmados podem ser excluídos.");

                // Parcels are deleted first, matched by entry, operation and company, so no parcel
                // is left pointing at the removed entry.
                var operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                em.Delete(operacaoFaturamentoParcela, DetachedCriteria.New(
                    () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamentoReceber.Id,
                    () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamentoReceber.Operacao.Id,
                    () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamentoReceber.Operacao.Empresa.Id
                    ));

                em.Delete(operacaoFaturamentoReceber);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Configures the grid columns each time it is prepared: confirmation status icon, payment
        /// method, installment count and value, plus action icons when the page is not in detail
        /// mode.
        /// </summary>
        private void GridConsultaFrmLoad(ConsultaEventArgs args)
        {
            var operacaoFaturamentoReceber = new OperacaoFaturamentoReceberVO();
            args.GridPanel.SearchConfig.Title = "Faturas";
            args.GridPanel.HasPagination = false;

            // Status column: the ConditionalRenderer casts the value to bool and picks between the
            // green and red circle images.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => operacaoFaturamentoReceber.IsConfirmado, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() }, new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }, x => (bool)x)
            });

            // Bound to the whole entity so the renderer can read the method description and the
            // supplier flag, appending " Fornecedor" for supplier entries.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => operacaoFaturamentoReceber, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
            {
                Header = "Meio Pagamento",
                Width = 20,
                Renderer = new DelegateTextRenderer(x=> { 
                    OperacaoFaturamentoReceberVO faturamento = (OperacaoFaturamentoReceberVO)x;
							string tipo = faturamento.FormaPagamento.MeioPagamento.Descricao;
							if(faturamento.IsFornecedor)
									tipo += " Fornecedor";
						return tipo;
					})
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => operacaoFaturamentoReceber.QtdParcelas, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
            {
                Header = "Parcelas",
                Width = 100,
                Fixed = true,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => operacaoFaturamentoReceber.ValorFatura, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
            {
                Header = "Valor",
                Width = 300,
                Fixed = true,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            // In detail mode no actions are offered; the confirm icon is added only when
            // IsConfirmar is set, while the delete icon is always present otherwise.
            if (OperacaoTipo != OperacaoTipoEnum.Detalhar)
            {
                var col = ControlUtils.AddImageCommandColumn(args.GridPanel, "Ações", "acoes", 65, false, Alignment.Right);

                if (IsConfirmar)
                    ControlUtils.AddImageCommand(col, "css-class-icon-GreenCheck", COMMAND_CONFIRMAR);

                ControlUtils.AddImageCommand(col, "css-class-btnCancelar", COMMAND_EXCLUIR);
            }

            // Adds the description and supplier flag to the query, because the payment method
            // column is bound to the entity itself and its renderer reads these two properties.
            args.GridPanel.SearchConfig.ExtraExpressions.AddRange(ExpressionList.New(() => operacaoFaturamentoReceber.FormaPagamento.MeioPagamento.Descricao, () => operacaoFaturamentoReceber.IsFornecedor));

            args.GridPanel.SearchConfig.EntityInstance = operacaoFaturamentoReceber;
            args.GridPanel.EntityType = operacaoFaturamentoReceber.GetType();
        }

        /// <summary>
        /// Typed access to the master page; the cast throws if the page runs under a master of
        /// another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
