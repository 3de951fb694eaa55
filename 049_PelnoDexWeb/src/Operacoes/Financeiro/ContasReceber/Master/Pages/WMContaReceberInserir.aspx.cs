/*
 * Backs a master page for entering accounts receivable. The user picks a client, cost center,
 * payment method and bearer, types a value and a number of installments, and launches a preview.
 * The content page fills the installments grid through the GridParcelasFillData event. Installment
 * values can then be edited, and any change is spread over the later rows so the total stays the
 * same. Confirm runs the ConfirmarClick veto and then the UcOperacaoLiberacao supervisor check.
 * Once the releases are accepted, Inserir raises InserirPacelas and closes the page. The controls
 * are read afresh at each step, so launch, confirm and insert each see the current field values.
 */
using PelnoDex.Business;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Business.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages
{
    public partial class WMContaReceberInserir : WMGenericClass
    {
        #region Propriedades

        /// <summary>
        /// Read from the TabId query value.
        /// </summary>
        public string TabPanelId { get; set; }

        /// <summary>
        /// Read from the GridId query value.
        /// </summary>
        public string GridPanelId { get; set; }

        /// <summary>
        /// Decrypted from the Operacao query value. When it is not empty, Inserir loads that
        /// operation and marks the installments as not persisted.
        /// </summary>
        public String OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Decrypted cap on the launched value, checked in LancarParcelas. It is null when the
        /// query string has no ValorMaximo.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        /// <summary>
        /// Pre-selected client loaded from the Cliente query value. When it is set, the client
        /// field is filled and disabled.
        /// </summary>
        public ClienteVW Cliente { get; set; }

        /// <summary>
        /// Decrypted name of a parent button. When it is set, leaving the page hides the parent and
        /// clicks this button; when it is null, the parent control is destroyed instead.
        /// </summary>
        public String ParentButton { get; set; }

        /// <summary>
        /// Installments grid supplied by the content page. Page_Load dereferences it without a null
        /// check, so it must be assigned by the time PrepareControls returns.
        /// </summary>
        public UcGridUnpersistentBaseControl GridParcelas { get; set; }

        /// <summary>
        /// Field that shows and edits the selected installment's value. It must be assigned like
        /// GridParcelas.
        /// </summary>
        public PTextBox TxtValorParcela { get; set; }

        /// <summary>
        /// Button that applies TxtValorParcela to the selected installment. Page_Load wires it
        /// without a null check.
        /// </summary>
        public PButton BtnAlterar { get; set; }

        /// <summary>
        /// Optional button; its click is only wired when it is not null.
        /// </summary>
        public PButton BtnAlterarTodos { get; set; }

        /// <summary>
        /// True whenever the query string contains an IsRecebimento key, whatever its value. It
        /// moves the first focus to the cost center and relaxes the ValorMaximo check for Vale
        /// payments.
        /// </summary>
        public bool IsRecebimento { get; set; }
        /// <summary>
        /// Parsed from the IsRenegociada query value.
        /// </summary>
        public bool IsRenegociada { get; set; }

        /// <summary>
        /// Supervisor release control created in OnInit. It drives the confirm-then-insert flow.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        #endregion Propriedades

        #region Eventos

        /// <summary>
        /// Raised in Page_Load after the lookups are configured, so the content page can assign
        /// GridParcelas, TxtValorParcela and BtnAlterar and add its own settings.
        /// </summary>
        public event Action PrepareControls;

        /// <summary>
        /// Raised by Inserir with the values read from the form, so the content page can persist
        /// the installments.
        /// </summary>
        public event Action<ContasReceberParcelasEventArgs> InserirPacelas;

        /// <summary>
        /// Raised after a grid row is selected and its value has been copied into TxtValorParcela.
        /// </summary>
        public event Action<PelnoDexEntity> GridParcelasRowSelect;

        /// <summary>
        /// Raised by LancarParcelas once validation passes, so the content page fills the grid it
        /// has just cleared. The returned list is not used here.
        /// </summary>
        public event Func<ContasReceberParcelasEventArgs, List<DocumentoParcelaReceberVO>> GridParcelasFillData;

        /// <summary>
        /// Raised by LancarParcelas just before the grid is cleared. Its return value is not read.
        /// </summary>
        public event Func<bool> ValidateForm;

        /// <summary>
        /// Receives the installment whose value the user typed, after the remaining installments
        /// have been rebalanced and before the grid rows are refreshed.
        /// </summary>
        public event Action<PelnoDexEntity> AlterarParcelaClick;

        /// <summary>
        /// Called once per grid entity, before that entity's row is refreshed.
        /// </summary>
        public event Action<PelnoDexEntity> AlterarTodosParcelaClick;

        /// <summary>
        /// Confirm veto: returning false stops the release check and the insert. With no handler,
        /// confirming goes ahead.
        /// </summary>
        public event Func<List<PelnoDexEntity>, bool> ConfirmarClick;

        #endregion Eventos

        /// <summary>
        /// The release control is created here rather than in Page_Load so it sits in the control
        /// tree before postback data is loaded, and its three events are bound on every request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao() { ID = "OperacaoLiberacaoControl" };
            // Accepting the releases is what finally inserts the installments.
            OperacaoLiberacaoControl.LiberacaoAceita += Inserir;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;

            this.PanelTitulo.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Uses the panel title as the release request's note.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = this.PanelTitulo.Title;
        }

        /// <summary>
        /// All event subscriptions are redone on every request, postbacks included, because
        /// handlers attached in code do not survive between requests. Any exception is shown as an
        /// application error and stops the rest of the setup.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The hidden fields come from the markup of this page, so they are handed to the
            // release control on each load.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenPreFilters;

            try
            {
                this.SetControlsMaxLength();

                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection pars = this.Page.Request.QueryString;

                    this.TabPanelId = pars["TabId"];
                    this.GridPanelId = pars["GridId"];
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(pars["Operacao"]);

                    // Only the presence of the key matters here; a value of "false" still turns
                    // recebimento mode on.
                    if (pars["IsRecebimento"] != null)
                    {
                        this.IsRecebimento = true;
                    }

                    if (pars["ValorMaximo"] != null)
                    {
                        this.ValorMaximo = EncryptUtils.Decrypt(pars["ValorMaximo"]).ToDecimalPTBR();
                    }

                    if (pars["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(pars["ParentButton"]);
                        // With a parent button, Voltar hides the parent and clicks that button,
                        // which matches what Inserir does after a successful insert.
                        this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(this.ParentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl();
                    }

                    if (pars["Cliente"] != null)
                    {
                        this.Cliente = EntityUtils.GetEntityByKeys(new ClienteVW(), EncryptUtils.Decrypt(pars["Cliente"]));
                    }

                    if (pars["IsRenegociada"] != null)
                    {
                        // Unlike the other values, this one is read without decryption.
                        this.IsRenegociada = ((string)pars["IsRenegociada"]).ToBoolean();
                    }

                    if (pars["ValorPrePreenchido"] != null)
                    {
                        // Pre-filled only on the first load, so that a postback keeps whatever
                        // value the user has typed since.
                        if (!IsPostBack)
                        {
                            this.txtValor.SetTextValue(EncryptUtils.Decrypt(pars["ValorPrePreenchido"]).ToDecimalPTBR());
                        }
                    }
                }

                // The local instance only serves as the expression target for the column and
                // pre-filter lambdas; its values are never read.
                ClienteVW cliente = new ClienteVW();
                this.txtCliente.SetDataColumn(() => cliente);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                this.txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // When the user preference limits clients by route, the lookup is filtered to the
                // user's route. If the user has no route, no filter is added.
                if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

                    if (rota != null)
                    {
                        this.txtCliente.AddPreFilter(() => cliente.Rota.Id, rota.Id);
                    }
                }

                // Same idea as the route filter, for region. Both filters can apply at once.
                if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

                    if (regiao != null)
                    {
                        this.txtCliente.AddPreFilter(() => cliente.Regiao.Id, regiao.Id);
                    }
                }

                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                this.TxtFormaPagamento.SetDataColumn(() => formaPagamento);
                // These columns must be loaded because TxtFormaPagamento_SearchComplete and
                // txtFormaPagamento_Blur read the formula, spacing, count, UsaMaxParcelas and grace
                // days from the entity.
                this.TxtFormaPagamento.ExpressionList = ExpressionList.New(() => formaPagamento.Id,
                                                                            () => formaPagamento.Descricao,
                                                                            () => formaPagamento.Formula,
                                                                            () => formaPagamento.DiasEntreParcelas,
                                                                            () => formaPagamento.QuantidadeParcelas,
                                                                            () => formaPagamento.Mensal,
                                                                            () => formaPagamento.UsaMaxParcelas,
                                                                            () => formaPagamento.Carencia);
                this.TxtFormaPagamento.DefaultTextControl = this.txtFormaPagamentoDescricao;
                // Inactive payment methods are excluded from the lookup.
                this.TxtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);
                this.TxtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                this.TxtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.TxtFormaPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                this.TxtFormaPagamento.DirectEvents.Blur.Event += txtFormaPagamento_Blur;

                this.TxtFormaPagamento.IsConsultaMaximized = true;

                // After a search, TxtFormaPagamento_SearchComplete proposes the first due date.
                this.TxtFormaPagamento.AddSearchComplete(formaPagamento, TxtFormaPagamento_SearchComplete, PanelTitulo);

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                this.txtCentroCusto.SetDataColumn(() => centroCusto);
                this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroPortadorVO portador = new FinanceiroPortadorVO();
                this.txtPortador.SetDataColumn(() => portador);
                this.txtPortador.DefaultTextControl = this.txtPortadorDescricao;
                this.txtPortador.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
                this.txtPortador.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtPortador.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                DocumentoParcelaReceberVO contaParcela = new DocumentoParcelaReceberVO();
                this.txtReferencia.SetDataColumn(() => contaParcela.Referencia);
                this.TxtObservacao.SetDataColumn(() => contaParcela.Observacoes);

                // A client fixed by the query string cannot be changed on this page.
                if (this.Cliente != null)
                {
                    this.txtCliente.SetTextValue(this.Cliente);
                    this.txtCliente.Disabled = true;
                }

                // Raised before the grid and the alter buttons are wired below, so handlers can
                // still assign them.
                if (PrepareControls != null)
                {
                    PrepareControls();
                }

                this.BtnLancar.DirectClick += btnLancar_Click;

                PButton btnConfirmar = new PButton();
                btnConfirmar.ID = "btnConfirmar";
                btnConfirmar.Text = "Confirmar";
                btnConfirmar.IconCls = "css-class-btnConfirmar";
                btnConfirmar.DirectClick += btnConfirmar_Click;

                // This local button shadows the page's btnVoltar field. It goes into the grid
                // toolbar and only hides the installments window, while the field's button leaves
                // the page.
                PButton btnVoltar = new PButton();
                btnVoltar.ID = "btnVoltar";
                btnVoltar.Text = "Voltar";
                btnVoltar.IconCls = "css-class-btnVoltar";
                btnVoltar.IsBlockScreen = false;
                btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideWindowScript(this.Window.ClientID);


                // Hiding the installments window, by any path, discards pending release requests.
                this.Window.DirectEvents.Hide.Event += Window_BeforeClose;

                this.BtnAlterar.DirectEvents.Click.Event += btnAlterar_Click;

                if (this.BtnAlterarTodos != null)
                {
                    this.BtnAlterarTodos.DirectEvents.Click.Event += btnAlterarTodos_Click;
                }

                this.GridParcelas.EntityGridUnpersistent.RowSelect += GridParcelas_RowSelect;
                ((RowSelectionModel)this.GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel.Primary).Listeners.RowSelect.Handler += ExtHelper.BlockScreen();
                ((RowSelectionModel)this.GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel.Primary).DirectEvents.RowSelect.Complete += ExtHelper.UnblockScreen();
                // The grid shows every installment at once, without pages.
                this.GridParcelas.EntityGridUnpersistent.HidePagination();

                this.GridParcelas.EntityGridUnpersistent.ToolBarItems.Add(btnConfirmar);
                this.GridParcelas.EntityGridUnpersistent.ToolBarItems.Add(btnVoltar);

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                bool dataEmissao = PreferenciaEmpresaFinanceiroBusiness.IsContasReceberEscolherDataEmissao(empresa);

                // The date field stays hidden unless the company preference lets the user choose
                // the issue date; it starts at the current date and time.
                if (!IsPostBack)
                {
                    if (dataEmissao)
                    {
                        this.txtDataEmissao.Hidden = false;
                        this.txtDataEmissao.SetTextValue(DateTime.Now);
                    }

                    // In recebimento mode, focus starts on the cost center field.
                    if (this.IsRecebimento)
                    {
                        ControlUtils.Call(ExtHelper.SetFocusSelect(this.txtCentroCusto));
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Proposes the first due date by generating the installments for the chosen method, with
        /// value 0 from the current date, and keeping only the first one's due date. Errors,
        /// including an empty installment list from First, are shown as application errors.
        /// </summary>
        private void TxtFormaPagamento_SearchComplete(IEntity obj)
        {
            try
            {
                FinanceiroFormaPagamentoVO formaPagamento = (FinanceiroFormaPagamentoVO)obj;

                int? quantidadeParcelas = this.txtParcelas.GetIntegerValue();

                // A typed 0 is passed as null so that it does not force a count of zero
                // installments.
                if (quantidadeParcelas == 0)
                {
                    quantidadeParcelas = null;
                }

                ClienteVO cliente = new ClienteVO();

                cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => cliente.DiaVencimento));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                int? diaVencimentoCliente = cliente != null ? (int?)cliente.DiaVencimento : null;

                // The client's own due day is only used when the company preference asks for it;
                // otherwise null is passed.
                if (!PreferenciaEmpresaFinanceiroBusiness.IsConsiderarDiaVencimentoCliente(empresa))
                    diaVencimentoCliente = null;


                List<ParcelaGeneric> parcelas = FinanceiroBusiness.GetParcelasGeneric(formaPagamento, 0, DateTime.Now, quantidadeParcelas, null, diaVencimentoCliente);

                this.txtDataPrimeiroVencimento.SetTextValue(parcelas.First().Vencimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Inserts extra components into the title panel at index 6, so they land among its
        /// existing content controls.
        /// </summary>
        public void AddExtentControls(Component component)
        {
            this.PanelTitulo.ContentControls.AddAt(6, component);
        }

        /// <summary>
        /// Copies the selected installment's capital value into TxtValorParcela and focuses it,
        /// ready for btnAlterar_Click.
        /// </summary>
        protected void GridParcelas_RowSelect(object sender, DirectEventArgs e)
        {
            DocumentoParcelaReceberImpl parcela = GridParcelas.GetSelectedEntity<DocumentoParcelaReceberImpl>();

            this.TxtValorParcela.SetTextValue(parcela.DocumentoParcelaReceber.ValorCapitalTotal, false);

            ControlUtils.Call(ExtHelper.SetFocus(this.TxtValorParcela));

            if (GridParcelasRowSelect != null)
            {
                GridParcelasRowSelect(parcela);
            }
        }

        /// <summary>
        /// Sets the selected installment to the typed value and spreads what remains of the total
        /// evenly over the later installments, rounded down to cents. Any rounding leftover goes to
        /// the last row. Example: 4 installments of 25 (total 100), installment 1 set to 20; the
        /// debit is 80, and 80/3 rounded down is 26.66 for installments 2 to 4. That leaves 0.02,
        /// which is added to installment 4, giving 26.68.
        /// </summary>
        private void btnAlterar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Grid row ids are installment numbers, which is why they are compared with
                // Parcela.FormatInteger() below.
                string id = GridParcelas.GetSelectedId;

                decimal valor = this.TxtValorParcela.GetDecimalValue();

                List<DocumentoParcelaReceberImpl> parcelas = GridParcelas.GetEntityList<DocumentoParcelaReceberImpl>();

                // Total of the current installments; every edit must keep it unchanged.
                decimal valorTotal = parcelas.Sum(parcela => parcela.DocumentoParcelaReceber.ValorCapitalTotal);

                decimal valorTotalPreiviewAnteriores = parcelas.Where(x => x.DocumentoParcelaReceber.Parcela < id.ToInteger()).Sum(parcela => parcela.DocumentoParcelaReceber.ValorCapitalTotal);

                valorTotalPreiviewAnteriores += valor;

                // Earlier installments plus the new value may not exceed the total. Example: 3
                // installments of 100, installment 2 set to 250: 100 + 250 = 350 > 300, so the
                // edit is rejected.
                if (valorTotalPreiviewAnteriores > valorTotal)
                {
                    throw new Exception("O valor da parcela não pode exceder o total do montande lançado.");
                }

                Dictionary<string, DocumentoParcelaReceberImpl> parcelasAlteradas = new Dictionary<string, DocumentoParcelaReceberImpl>();

                decimal debit = 0;
                decimal credit = 0;
                decimal restante = 0;
                decimal restanteIteracao = 0;
                int? parcelaAlterada = null;

                int i = 0;

                // The loop relies on the grid list being ordered by installment number: credit
                // holds the sum of the rows already visited, and rows after the edited one are
                // overwritten.
                foreach (DocumentoParcelaReceberImpl parcela in parcelas)
                {
                    i++;

                    if (parcela.DocumentoParcelaReceber.Parcela.FormatInteger() == id)
                    {
                        parcela.DocumentoParcelaReceber.ValorCapitalTotal = valor;

                        parcelaAlterada = parcela.DocumentoParcelaReceber.Parcela;

                        // The amount left for the later installments: the total minus the earlier
                        // installments and the new value. The check above keeps it at zero or
                        // more.
                        debit = valorTotal - credit - valor;

                        restanteIteracao = debit;

                        if (debit >= 0)
                        {
                            // When the edited row is the last one, nothing is split here; restante
                            // stays 0 and the whole debit is added back to that row below.
                            // Example: 3 installments of 100, installment 3 set to 50: the debit
                            // is 50, so installment 3 ends at 100 again.
                            if ((parcelas.Count - i) > 0)
                            {
                                restante = MathUtils.RoundDown(debit / (parcelas.Count - i), 2);

                                // A split that rounds down to 0.00 or less would leave later
                                // installments empty, so it is rejected.
                                if (restante <= 0)
                                {
                                    throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                                }
                            }
                        }

                        parcelasAlteradas.AddOverride(parcela.DocumentoParcelaReceber.Parcela.FormatInteger(), parcela);
                    }

                    // Until the edited row is found, parcelaAlterada is null, and a lifted
                    // comparison with null is false, so earlier rows keep their values.
                    if (parcela.DocumentoParcelaReceber.Parcela > parcelaAlterada)
                    {
                        parcela.DocumentoParcelaReceber.ValorCapitalTotal = restante;

                        restanteIteracao -= parcela.DocumentoParcelaReceber.ValorCapitalTotal;

                        parcelasAlteradas.AddOverride(parcela.DocumentoParcelaReceber.Parcela.FormatInteger(), parcela);
                    }

                    credit += parcela.DocumentoParcelaReceber.ValorCapitalTotal;
                }

                // Puts the rounding difference, or a debit that was not split, on the last
                // installment so the total matches again.
                if (restanteIteracao != 0)
                {
                    DocumentoParcelaReceberImpl ultima = parcelas.Last();

                    ultima.DocumentoParcelaReceber.ValorCapitalTotal += restanteIteracao;

                    if (ultima.DocumentoParcelaReceber.ValorCapitalTotal <= 0)
                    {
                        throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                    }

                    parcelasAlteradas.AddOverride(ultima.DocumentoParcelaReceber.Parcela.FormatInteger(), ultima);
                }

                if (AlterarParcelaClick != null)
                {
                    // The edited row is always in the dictionary, since the matching branch adds
                    // it.
                    AlterarParcelaClick(parcelasAlteradas[id]);
                }

                foreach (var item in parcelasAlteradas)
                {
                    GridParcelas.EntityGridUnpersistent.UpdateGrid(item.Value.DocumentoParcelaReceber.Parcela.FormatInteger(), item.Value);
                }

                ControlUtils.Call(ExtHelper.SelectById(GridParcelas.EntityGridUnpersistent.RowSelModel, id));
                ControlUtils.Call(ExtHelper.SetFocus(this.TxtValorParcela));
            }
            catch (Exception ex)
            {
                // On a failed edit, TxtValorParcela is refocused before the message is shown.
                ControlUtils.Call(ExtHelper.SetFocus(this.TxtValorParcela));
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Lets the content page change every installment through AlterarTodosParcelaClick and
        /// refreshes each row by its grid key. Without a handler, nothing changes.
        /// </summary>
        private void btnAlterarTodos_Click(object sender, DirectEventArgs e)
        {
            Dictionary<string, PelnoDexEntity> parcelas = GridParcelas.GetEntityDictionary();

            if (AlterarTodosParcelaClick != null)
            {
                foreach (KeyValuePair<string, PelnoDexEntity> pair in parcelas)
                {
                    AlterarTodosParcelaClick(pair.Value);

                    string id = pair.Key;

                    GridParcelas.EntityGridUnpersistent.UpdateGrid(id, pair.Value);
                }
            }
        }

        private void Window_BeforeClose(object sender, Ext.Net.DirectEventArgs e)
        {
            OperacaoLiberacaoControl.ClearOperacaoLiberacao();
        }

        /// <summary>
        /// A method that uses a maximum installment count leaves the count editable; any other
        /// method fixes the count to its own QuantidadeParcelas and makes the field read-only.
        /// </summary>
        private void txtFormaPagamento_Blur(object sender, DirectEventArgs e)
        {
            PEntitySearchField consultaDefault = (PEntitySearchField)sender;

            FinanceiroFormaPagamentoVO f = consultaDefault.GetEntity<FinanceiroFormaPagamentoVO>();

            if (f != null)
            {
                if (f.UsaMaxParcelas)
                {
                    this.txtParcelas.ReadOnly = false;
                }
                else
                {
                    this.txtParcelas.ReadOnly = true;
                    this.txtParcelas.Text = (f.QuantidadeParcelas).FormatInteger();
                }
            }
        }

        /// <summary>
        /// Quando confirma os lançamentos
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // The ConfirmarClick veto runs first. If it passes, the release control raises
            // VerificarLiberacoes, and once the releases are accepted it raises LiberacaoAceita,
            // which is bound to Inserir.
            List<PelnoDexEntity> parcelas = GridParcelas.GetEntityList<PelnoDexEntity>();

            bool ok = true;

            if (ConfirmarClick != null)
            {
                ok = ConfirmarClick(parcelas);
            }

            if (!ok)
            {
                return;
            }

            OperacaoLiberacaoControl.OnVerificarLiberacoes();
        }

        /// <summary>
        /// Launching only builds a preview of the installments in the window; nothing is persisted
        /// until confirm and release.
        /// </summary>
        protected void btnLancar_Click(object sender, DirectEventArgs e)
        {
            LancarParcelas();
        }

        /// <summary>
        /// Validates the form in this order: client, cost center, payment method, maximum count,
        /// zero count, value, value cap, minimum per installment. The first failure shows a
        /// message, focuses the field and returns. It then clears the grid, raises
        /// GridParcelasFillData with the form values and shows the window.
        /// </summary>
        protected void LancarParcelas()
        {
            try
            {
                ClienteVW cliente = new ClienteVW();

                cliente = txtCliente.GetEntity<ClienteVW>(ExpressionList.New(() => cliente.Id,
                                                                             () => cliente.Pessoa.NomeRazao,
                                                                             () => cliente.DiaVencimento,
                                                                             () => cliente.DiasTolerancia));

                FinanceiroFormaPagamentoVO formaPagamento = this.TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
                decimal valor = this.txtValor.GetDecimalValue();

                // An empty count becomes -1, so the zero-count and minimum-per-installment checks
                // below only act on a count the user actually typed.
                int quantidadeParcelas = this.txtParcelas.IsEmpty ? -1 : this.txtParcelas.GetIntegerValue();

                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                FinanceiroPortadorVO portador = this.txtPortador.GetEntity<FinanceiroPortadorVO>();
                DateTime? primeiroVencimento = this.txtDataPrimeiroVencimento.GetDateTime();

                // The issue date is the current time unless the company lets the user choose it,
                // in which case the field's value is used, possibly null.
                DateTime? dataEmissao = DateTime.Now;

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                bool dataEmissaoVisivel = PreferenciaEmpresaFinanceiroBusiness.IsContasReceberEscolherDataEmissao(empresa);

                if (dataEmissaoVisivel)
                {
                    dataEmissao = this.txtDataEmissao.GetDateTime();
                }

                if (cliente == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar um cliente.");

                    this.txtCliente.Focus();

                    return;
                }

                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar um centro de custo.");

                    this.txtCentroCusto.Focus();

                    return;
                }

                if (formaPagamento == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma forma de pagamento.");

                    this.TxtFormaPagamento.Focus();

                    return;
                }

                if (formaPagamento.UsaMaxParcelas)
                {
                    // The typed count may not exceed the method's count. Example: a method with 6
                    // installments rejects 8.
                    int qtdParcelasInserir = this.txtParcelas.GetIntegerValue();

                    if (qtdParcelasInserir > formaPagamento.QuantidadeParcelas)
                    {
                        ControlUtils.ShowMessageBox(string.Format("Você não pode adicionar mais que {0} parcelas!", formaPagamento.QuantidadeParcelas));

                        this.txtParcelas.Focus();

                        return;
                    }
                }

                // A count of 0 is accepted only when the payment method has a formula.
                if (quantidadeParcelas == 0 && formaPagamento.Formula.IsEmpty())
                {
                    ControlUtils.ShowMessageBox("A quantidade de parcelas deve ser maior que zero.");

                    this.txtValor.Focus();

                    return;
                }

                if (valor <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maio que zero.");

                    this.txtValor.Focus();

                    return;
                }

                // The maximum applies always, except in recebimento mode with a Vale payment
                // method.
                if ((this.IsRecebimento && (formaPagamento.MeioPagamento.Id != ((int)MeioPagamentoEnum.Vale))) || !this.IsRecebimento)
                {
                    if (ValorMaximo.HasValue && valor > ValorMaximo)
                    {
                        ControlUtils.ShowMessageBox(string.Format("O valor não pode ser maior que {0}.", ValorMaximo));

                        this.txtValor.Focus();

                        return;
                    }
                }

                // Example: value 100 in 4 installments gives 25 each, which is rejected when the
                // minimum per installment is 30.
                if (formaPagamento.ValorMinimoParcela > 0 && quantidadeParcelas > 0)
                {
                    decimal parcela = valor / quantidadeParcelas;

                    if (parcela < formaPagamento.ValorMinimoParcela)
                    {
                        ControlUtils.ShowMessageBox(string.Format("O valor mínimo por parcela é de {0}!", formaPagamento.ValorMinimoParcela.FormatDecimal()));

                        this.txtValor.Focus();

                        return;
                    }
                }

                // An exception thrown by a ValidateForm handler falls into the catch below, so it
                // is shown and the grid is not cleared.
                if (ValidateForm != null)
                {
                    ValidateForm();
                }

                // The previous preview is discarded before the content page fills the grid again.
                GridParcelas.ClearData();

                ContasReceberParcelasEventArgs arg = new ContasReceberParcelasEventArgs();

                arg.FormaPagamento = formaPagamento;
                arg.Portador = portador;

                arg.Cliente = cliente;

                arg.Empresa = PageUtils.GetEmpresaLogada(this.Page);
                arg.Usuario = PageUtils.GetUsuarioLogado(this.Page);

                arg.CentroCusto = centroCusto;
                arg.Valor = valor;
                arg.QuantidadeParcelas = quantidadeParcelas;
                arg.DataEmissao = dataEmissao;
                arg.PrimeiroVencimento = primeiroVencimento;

                arg.Referencia = this.txtReferencia.Text;
                arg.Observacao = this.TxtObservacao.Text;

                if (GridParcelasFillData != null)
                {
                    GridParcelasFillData(arg);
                }

                Window.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Called by the release control during the confirm step. It queues a supervisor release
        /// when the client is blocked, and another when the client's available limit is below the
        /// typed value. Both can be queued at once.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            ClienteVW cliente = this.txtCliente.GetEntity<ClienteVW>();

            decimal valor = this.txtValor.GetDecimalValue();

            if (ClienteOperacaoBusiness.IsBloqueado(cliente))
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.BloqueioCliente(cliente));
            }

            if (ClienteOperacaoBusiness.GetLimiteDisponivel(cliente) < valor)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.LimiteCliente(cliente, valor));
            }
        }

        /// <summary>
        /// Rebuilds the arguments from the current fields rather than from the launch step, so any
        /// edits made since then are what gets inserted. Value, issue date and first due date are
        /// not set here. After the handler runs, it closes the window and leaves the page the same
        /// way the Voltar button does.
        /// </summary>
        protected void Inserir()
        {
            try
            {
                ContasReceberParcelasEventArgs arg = new ContasReceberParcelasEventArgs();

                arg.FormaPagamento = this.TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
                arg.Portador = this.txtPortador.GetEntity<FinanceiroPortadorVO>();

                arg.Cliente = this.txtCliente.GetEntity<ClienteVW>();

                arg.Empresa = PageUtils.GetEmpresaLogada(this.Page);
                arg.Usuario = PageUtils.GetUsuarioLogado(this.Page);

                arg.CentroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                arg.QuantidadeParcelas = this.txtParcelas.GetIntegerValue();
                arg.Referencia = this.txtReferencia.Text;
                arg.Observacao = this.TxtObservacao.Text;

                // Without an operation key, the installments are flagged for persistence; with
                // one, they are attached to that operation instead.
                arg.Persisted = true;

                if (!string.IsNullOrEmpty(OperacaoPrimaryKey))
                {
                    arg.Operacao = new OperacaoVO();
                    arg.Operacao = EntityUtils.GetEntityByKeys(arg.Operacao, OperacaoPrimaryKey);

                    arg.Persisted = false;
                }

                if (InserirPacelas != null)
                {
                    InserirPacelas(arg);
                }

                Window.Hide();

                if (this.ParentButton != null)
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl());
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(this.ParentButton));
                }
                else
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl());
                }
            }
            catch (Exception ex)
            {
                // If the handler throws, the window stays open and the message is shown.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        #region mtodos

        /// <summary>
        /// Atribui os valores dos MaxLenghts dos campos da Parcela, Liberao, e da contas a receber.
        /// </summary>
        public void SetControlsMaxLength()
        {
            // Field lengths come from the column sizes mapped on the installment entity, so typed
            // text cannot exceed what the columns hold.
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();

            this.TxtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Observacoes).StringMaxSize;
            this.txtParcelas.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Parcela).StringMaxSize;
            this.txtReferencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Referencia).StringMaxSize;

            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorCapitalTotal).StringMaxSize;
        }

        /// <summary>
        /// Typed access to the master page; the direct cast throws InvalidCastException if the
        /// master is not a WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion mtodos
    }
}
