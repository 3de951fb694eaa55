/*
 * Shows one receivable installment for viewing or editing and saves the edits after a supervisor
 * release. Page_Load reads the tab, grid, operation type and key from the query string on every
 * request, postbacks included. On the first request it loads the installment and fills the
 * read-only form. In Editar mode it unlocks the editable fields and adds a Confirmar button.
 * Confirmar asks the release control for approval, and its LiberacaoAceita event runs Confirmar,
 * which saves the installment and its payment method in one transaction. Content pages hook in
 * through FillForm, PrepareFormEditar and FillEntity.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages
{
    public class WMContaReceberDetalhar : WMGenericClass
    {
        #region Controles

        protected Viewport Viewport1;
        public PPanel panelPrincipal;
        protected Toolbar toolbarDetalhar;
        /// <summary>
        /// Hidden fields that Page_Load hands to the release control (its grid prefilters and
        /// release keys), so its state survives postbacks.
        /// </summary>
        protected PHidden hiddenLiberacaoPreFilters;
        protected PHidden hiddenLiberacaoKeys;
        protected BorderLayout BorderLayout1;
        public PPanel PanelTitulo;
        protected ColumnLayout ColumnLayout2;
        protected PPanel pnlEsquerda;
        public PLabel lblSituacao;
        protected PLabel lblOperacaoGeradora;
        protected PTextBox txtCodigo;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected CompositeField cpfCentroCusto;
        protected PEntitySearchField txtCentroCusto;
        protected PTextBox txtCentroCustoDescricao;
        protected CompositeField cpfFormaPagamento;
        protected PEntitySearchField txtFormaPagamento;
        protected PTextBox txtFormaPagamentoDescricao;
        protected CompositeField cpfPortador;
        protected PEntitySearchField txtPortador;
        protected PTextBox txtPortadorDescricao;
        protected PTextBox txtParcelas;
        protected PDateBox txtDataEmissao;
        public PDateBox TxtDataVencimento;
        protected PDateBox txtDataRecebimento;
        public PTextBox TxtValor;
        protected PTextBox txtDesconto;
        protected PTextBox txtJuros;
        protected PTextBox txtMulta;
        protected PTextBox txtValorLiquidado;
        protected PDynamicLabel valorRecebidoDynamic;
        protected PTextBox txtValorRestante;
        protected PDynamicLabel valorRestanteDynamic;
        protected PPanel PPanel2;
        protected ContentPlaceHolder contentDetalhar;
        protected PTextBox txtNumeroDocumento;
        protected PTextBox txtReferencia;
        protected PTextArea txtObservacao;
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenPreFilters;
        public PPanel pnlDireita;
        protected ContentPlaceHolder contentDireita;

        #endregion

        #region Propriedades WM

        /// <summary>
        /// Set from the "TabId" query parameter and passed to GetCloseTabPanelScript when the page
        /// closes itself after an error or a successful save.
        /// </summary>
        public string TabPanelId { get; set; }
        public string GridPanelId { get; set; }
        /// <summary>
        /// Key of the installment, re-read from "EntityPrimaryKey" on every request; Confirmar and
        /// VerificarLiberacoes rebuild the entity from it rather than keeping a loaded copy.
        /// </summary>
        public string PrimaryKey { get; set; }
        /// <summary>
        /// Parsed from the "Operacao" query parameter; only Editar changes behaviour here (unlocked
        /// fields, status check, Confirmar button).
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        /// <summary>
        /// Created in OnInit, so it exists in the control tree before postback data and events are
        /// processed.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        #endregion

        #region Eventos WM

        /// <summary>
        /// Raised with PrimaryKey on the first request. It is invoked without a null check, so a
        /// content page must subscribe before Page_Load runs.
        /// </summary>
        public event Action<string> FillForm;
        /// <summary>
        /// Raised inside Confirmar's transaction, after both saves and before commit, so work the
        /// content page does with the given manager commits or rolls back with them.
        /// </summary>
        public event Action<IEntityManager, string> FillEntity;
        /// <summary>
        /// Receives the loaded installment in Editar mode once the fields are unlocked, but before
        /// their text is filled in.
        /// </summary>
        public event Action<DocumentoParcelaReceberVO> PrepareFormEditar;

        #endregion

        #region  Métodos Override

        /// <summary>
        /// Builds the release control, gives it a fixed ID and adds it to panelPrincipal on every
        /// request. Dynamically added controls must be recreated before load on each request to
        /// keep their state and events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();

            #region Propriedades

            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";

            #endregion

            #region Eventos

            // Every release this control creates is stamped with the same observation text
            // describing an edit of a receivable installment.
            OperacaoLiberacaoControl.PreencherDadosLiberacao += operacaoLiberacao =>
            {
                operacaoLiberacao.Observacao = "Alteração Documento Parcela Receber";
            };

            #endregion

            this.panelPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Wires the release control, configures the lookup fields and toolbar on every request,
        /// and fills the form only on the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {

                this.SetControlsMaxLength();

                // Confirmar runs only when the release control raises LiberacaoAceita, not
                // directly from the button click.
                OperacaoLiberacaoControl.LiberacaoAceita += Confirmar;
                OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

                // With an empty query string nothing below runs: no fields are configured, nothing
                // is loaded and no buttons are added.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    var parameters = this.Page.Request.QueryString;

                    DocumentoParcelaReceberVO documentoParcela = null;

                    this.TabPanelId = parameters["TabId"];
                    this.GridPanelId = parameters["GridId"];
                    // Enum.Parse throws if "Operacao" is missing or names no member of
                    // OperacaoTipoEnum, and the catch below rethrows.
                    this.OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), parameters["Operacao"]);
                    this.PrimaryKey = Convert.ToString(parameters["EntityPrimaryKey"]);

                    #region PEntitySearcField

                    // Each lookup field is bound to its entity type through the lambda, linked to
                    // its description textbox and given a search page. Its trigger click and
                    // special key go to the shared consultation handlers. This runs on postbacks
                    // too, so GetEntity in Confirmar can resolve the fields.
                    ClienteVO cliente = new ClienteVO();
                    txtCliente.SetDataColumn(() => cliente);
                    txtCliente.DefaultTextControl = txtClienteDescricao;
                    txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                    txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                    txtCentroCusto.SetDataColumn(() => centroCusto);
                    txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                    txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    txtCentroCusto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                    txtFormaPagamento.SetDataColumn(() => formaPagamento);
                    txtFormaPagamento.DefaultTextControl = txtFormaPagamentoDescricao;

                    // Limits the payment-method lookup to records whose IsInativo is false.
                    txtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);

                    txtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                    txtFormaPagamento.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtFormaPagamento.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    FinanceiroPortadorVO portador = new FinanceiroPortadorVO();
                    txtPortador.SetDataColumn(() => portador);
                    txtPortador.DefaultTextControl = txtPortadorDescricao;
                    txtPortador.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
                    txtPortador.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    txtPortador.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                    #endregion

                    if (!this.IsPostBack)
                    {
                        this.FillForm(this.PrimaryKey);

                        documentoParcela = new DocumentoParcelaReceberVO();
                        // Loads the installment by PrimaryKey and lists the property paths the
                        // code below reads, including contract, client, payment method, receipt,
                        // cancellation and generating-operation data. A path read below but not
                        // listed here would not be requested.
                        documentoParcela = EntityUtils.GetEntityByCriteria(documentoParcela, ExpressionList.New(
                            () => documentoParcela.Id,
                            () => documentoParcela.CentroCusto.Id,
                            () => documentoParcela.CentroCusto.Descricao,
                            () => documentoParcela.Situacao.Id,
                            () => documentoParcela.Situacao.Descricao,
                            () => documentoParcela.Situacao.Liquidado,
                            () => documentoParcela.Parcela,
                            () => documentoParcela.DataEmissao,
                            () => documentoParcela.DataVencimento,
                            () => documentoParcela.ValorCapitalTotal,
                            () => documentoParcela.ValorTotalDesconto,
                            () => documentoParcela.ValorTotalJuros,
                            () => documentoParcela.ValorTotalMulta,
                            () => documentoParcela.ValorLiquidado,
                            () => documentoParcela.ValorRestante,
                            () => documentoParcela.NumeroDocumento,
                            () => documentoParcela.Referencia,
                            () => documentoParcela.Observacoes,
                            () => documentoParcela.DocumentoContratoReceber.QuantidadeParcelas,
                            () => documentoParcela.DocumentoContratoReceber.Cliente.Id,
                            () => documentoParcela.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                            () => documentoParcela.DocumentoContratoReceber.OperacaoRecebimento.FormaPagamento.Id,
                            () => documentoParcela.DocumentoContratoReceber.OperacaoRecebimento.FormaPagamento.Descricao,
                            () => documentoParcela.DocumentoRecebimento.Operacao.Id,
                            () => documentoParcela.DocumentoRecebimento.Operacao.Usuario.Nome,
                            () => documentoParcela.DataRecebimento,
                            () => documentoParcela.HoraRecebimento,
                            () => documentoParcela.DataCancelamento,
                            () => documentoParcela.HoraCancelamento,
                            () => documentoParcela.OperacaoCancelamento.Operacao.Usuario.Nome,
                            () => documentoParcela.CentroCusto,
                            () => documentoParcela.OperacaoGeradora.Data,
                            () => documentoParcela.OperacaoGeradora.Hora,
                            () => documentoParcela.OperacaoGeradora.Usuario.Nome,
                            () => documentoParcela.Portador.Id,
                            () => documentoParcela.Portador.Descricao
                        ), DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(documentoParcela, this.PrimaryKey));                        

                        // Locks every field in the title panel first. The Editar branch then
                        // re-enables only the eight fields the user may change, so reversing these
                        // steps would leave the form locked.
                        ControlUtils.HabilitaTodosOsCamposNoContainer(PanelTitulo, false);

                        if (this.OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                        {
                            // Editing is allowed only for installments whose situation is Aberto.
                            // Otherwise the error is shown, the tab is closed and the method
                            // returns before the fields are filled or any toolbar button is added.
                            if (documentoParcela.Situacao.Id != (int)DocumentoSituacaoEnum.Aberto)
                            {
                                ControlUtils.ShowApplicationError("Apenas parcelas abertas podem ser alteradas.");
                                ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(this.Page, this.TabPanelId));
                                return;
                            }

                            txtCentroCusto.Disabled = false;
                            txtFormaPagamento.Disabled = false;
                            txtPortador.Disabled = false;
                            TxtValor.Disabled = false;
                            txtNumeroDocumento.Disabled = false;
                            txtReferencia.Disabled = false;
                            txtObservacao.Disabled = false;
                            TxtDataVencimento.Disabled = false;

                            // Runs before the assignments below, so any Text it sets on these
                            // controls is overwritten by the loaded values.
                            if (this.PrepareFormEditar != null)
                                this.PrepareFormEditar(documentoParcela);
                        }

                        this.txtCodigo.Text = FormaterUtils.FormatInteger(documentoParcela.Id);
                        // Client and payment method are written straight into the textbox and its
                        // description. Cost center and portador go through
                        // SearchEntityWithoutSearch with the loaded entity instead.
                        this.txtCliente.Text = FormaterUtils.FormatInteger(((ClienteVO)documentoParcela.DocumentoContratoReceber.Cliente).Id);
                        this.txtClienteDescricao.Text = ((ClienteVO)documentoParcela.DocumentoContratoReceber.Cliente).Pessoa.NomeRazao;

                        txtCentroCusto.SearchEntityWithoutSearch<FinanceiroCentroCustoVO>(documentoParcela.CentroCusto);

                        this.txtFormaPagamento.Text = FormaterUtils.FormatInteger(documentoParcela.DocumentoContratoReceber.OperacaoRecebimento.FormaPagamento.Id);
                        this.txtFormaPagamentoDescricao.Text = documentoParcela.DocumentoContratoReceber.OperacaoRecebimento.FormaPagamento.Descricao;

                        txtPortador.SearchEntityWithoutSearch<FinanceiroPortadorVO>(documentoParcela.Portador);

                        // Shows the installment's position in the contract, e.g. Parcela 3 and
                        // QuantidadeParcelas 12 give "3 de 12".
                        this.txtParcelas.Text = string.Format("{0} de {1}",
                            FormaterUtils.FormatInteger(documentoParcela.Parcela),
                            FormaterUtils.FormatInteger(documentoParcela.DocumentoContratoReceber.QuantidadeParcelas));

                        this.TxtValor.Text = FormaterUtils.FormatNumber(documentoParcela.ValorCapitalTotal, 2, 0, true);
                        this.txtNumeroDocumento.Text = documentoParcela.NumeroDocumento;
                        this.txtReferencia.Text = documentoParcela.Referencia;
                        this.txtObservacao.Text = documentoParcela.Observacoes;
                        this.txtValorLiquidado.Text = FormaterUtils.FormatNumber(documentoParcela.ValorLiquidado, 2, 0, true);
                        this.txtValorRestante.Text = FormaterUtils.FormatNumber(documentoParcela.ValorRestante, 2, 0, true);
                        this.txtDesconto.Text = FormaterUtils.FormatNumber(documentoParcela.ValorTotalDesconto, 2, 0, true);
                        this.txtJuros.Text = FormaterUtils.FormatNumber(documentoParcela.ValorTotalJuros, 2, 0, true);
                        this.txtMulta.Text = FormaterUtils.FormatNumber(documentoParcela.ValorTotalMulta, 2, 0, true);

                        this.txtDataEmissao.Text = FormaterUtils.FormatDate(documentoParcela.DataEmissao);
                        this.TxtDataVencimento.Text = FormaterUtils.FormatDate(documentoParcela.DataVencimento);
                        this.txtDataRecebimento.Text = FormaterUtils.FormatDate(documentoParcela.DataRecebimento);

                        this.lblSituacao.Text = documentoParcela.Situacao.Descricao;
                        // Formats the generating operation as date, time and user name; the time
                        // uses hh\:mm with an escaped colon, e.g. "14:05".
                        this.lblOperacaoGeradora.Text = string.Format("{0:dd/MM/yyyy} {1:hh\\:mm} - {2}",
                            documentoParcela.OperacaoGeradora.Data,
                            documentoParcela.OperacaoGeradora.Hora,
                            documentoParcela.OperacaoGeradora.Usuario.Nome);

                        this.valorRecebidoDynamic.SetTextValue(documentoParcela.ValorLiquidado);
                        this.valorRestanteDynamic.SetTextValue(documentoParcela.ValorRestante);

                        // Colours the status label. Aberto is green. Cancelado is red, with
                        // cancellation date, time and user. Liquidado is green, with receipt date,
                        // time and user. Any other status is red. Cancelado is tested before the
                        // Liquidado flag, so a cancelled status shows as cancelled even if that
                        // flag is set.
                        if (documentoParcela.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto)
                        {
                            lblSituacao.RemoveClass("css-class-TextRed15px");
                            lblSituacao.AddClass("css-class-TextGreen15px ");
                        }
                        else if (documentoParcela.Situacao.Id == (int)DocumentoSituacaoEnum.Cancelado)
                        {
                            lblSituacao.RemoveClass("css-class-TextGreen15px");
                            lblSituacao.AddClass("css-class-TextRed15px");
                            lblSituacao.Text += string.Format(" - {0:dd/MM/yyyy} {1:hh\\:mm} - {2}",
                                                    documentoParcela.DataCancelamento,
                                                    documentoParcela.HoraCancelamento,
                                                    documentoParcela.OperacaoCancelamento?.Operacao.Usuario.Nome ?? "Sem Úsuario");
                        }
                        else if (documentoParcela.Situacao.Liquidado)
                        {
                            lblSituacao.RemoveClass("css-class-TextRed15px");
                            lblSituacao.AddClass("css-class-TextGreen15px ");
                            lblSituacao.Text += string.Format(" - {0:dd/MM/yyyy} {1:hh\\:mm} - {2}",
                                                    documentoParcela.DataRecebimento,
                                                    documentoParcela.HoraRecebimento,
                                                    documentoParcela.DocumentoRecebimento?.Operacao.Usuario.Nome ?? "Sem Úsuario");
                        }
                        else
                        {
                            lblSituacao.RemoveClass("css-class-TextGreen15px");
                            lblSituacao.AddClass("css-class-TextRed15px");
                        }

                    }

                    // Outside the IsPostBack block on purpose: the dynamically added button must
                    // be recreated with the same ID on each request so its Click DirectEvent
                    // reaches btnConfirmar_Click.
                    if (this.OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        PButton btnConfirmar = new PButton();
                        btnConfirmar.ID = "btnConfirmar";
                        btnConfirmar.Text = "Confirmar";
                        btnConfirmar.IconCls = "css-class-btnConfirmar";
                        btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);
                        toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    PButton btnVoltar = new PButton();
                    btnVoltar.ID = "btnVoltar";
                    btnVoltar.Text = "Voltar";
                    btnVoltar.IconCls = "css-class-btnVoltar";
                    // Voltar uses a client-side listener script instead of a server DirectEvent,
                    // so it causes no postback.
                    btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl(string.Empty);
                    toolbarDetalhar.Items.Add(btnVoltar);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Métodos WebForm

        /// <summary>
        /// Handler subscribed by btnConfirmar_Click. It builds an installment holding only its
        /// primary key and registers the release that the supervision business layer returns for
        /// altering a receivable document.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            try
            {
                DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
                documentoParcela.SetPrimaryKey(this.PrimaryKey);

                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.AlterarDocumentoReceber(documentoParcela));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Subscribes VerificarLiberacoes, clears any earlier release, then tells the control to
        /// verify. Clearing first keeps releases from an earlier attempt out of this one.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.OperacaoLiberacaoControl.VerificarLiberacoes += this.VerificarLiberacoes;
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Validates the form, then saves the installment and its payment method in one
        /// transaction. Any exception, from validation or from the save, ends in the outer catch
        /// and is shown as an application error.
        /// </summary>
        private void Confirmar()
        {
            try
            {
                // Portador may be null, since only cost center, document number and payment method
                // are checked below.
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                FinanceiroPortadorVO portador = this.txtPortador.GetEntity<FinanceiroPortadorVO>();

                var numeroDocumento = this.txtNumeroDocumento.Text;

                if (centroCusto == null)
                    throw new Exception("Centro de custo não pode ser vazio.");

                if (StringUtils.IsEmpty(numeroDocumento))
                    throw new Exception("O número do documento não pode ser vazio.");

                // The payment method is resolved with only its Id, which is enough to set the
                // reference saved below.
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                formaPagamento = this.txtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New
                    (
                        () => formaPagamento.Id
                    ));

                if (formaPagamento == null)
                    throw new Exception("É necessário selecionar uma forma de pagamento.");

                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                // Validation runs before the manager is created, so a rejected form opens no
                // transaction.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();

                        // Property list used twice: first to load the installment, then, extended
                        // with the audit fields, as the property set passed to Save. It includes
                        // OperacaoRecebimento.Id so that record can be saved afterwards.
                        var proprieties = ExpressionList.NewList
                        (
                            () => documentoParcela.Id,
                            () => documentoParcela.DocumentoContratoReceber.OperacaoRecebimento.Id,
                            () => documentoParcela.CentroCusto,
                            () => documentoParcela.Portador,
                            () => documentoParcela.DataVencimento,
                            () => documentoParcela.ValorCapitalTotal,
                            () => documentoParcela.ValorRestante,
                            () => documentoParcela.NumeroDocumento,
                            () => documentoParcela.Referencia,
                            () => documentoParcela.Observacoes
                        );

                        documentoParcela = EntityUtils.GetEntityByCriteria(documentoParcela, proprieties, DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(documentoParcela, this.PrimaryKey));
                        documentoParcela.CentroCusto = centroCusto;
                        documentoParcela.Portador = portador;
                        // The remaining value is reset to the new capital value, whatever was
                        // previously paid or due. For example, entering 150,00 sets both
                        // ValorCapitalTotal and ValorRestante to 150.00.
                        documentoParcela.ValorCapitalTotal = TxtValor.GetDecimalValue();
                        documentoParcela.ValorRestante = TxtValor.GetDecimalValue();
                        documentoParcela.NumeroDocumento = numeroDocumento;
                        documentoParcela.Referencia = this.txtReferencia.Text;
                        documentoParcela.Observacoes = this.txtObservacao.Text;
                        documentoParcela.DataVencimento = ConvertibleUtils.ToDateTime(this.TxtDataVencimento.Text);
                        documentoParcela.UsuarioUltimaAlteracao = usuario;
                        documentoParcela.DataUltimaAlteracao = DateTime.Now;
                        documentoParcela.HoraUltimaAlteracao = DateTime.Now.TimeOfDay;

                        // Audit fields are added only after the load, since they are written, not
                        // read.
                        proprieties.Add(() => documentoParcela.UsuarioUltimaAlteracao);
                        proprieties.Add(() => documentoParcela.DataUltimaAlteracao);
                        proprieties.Add(() => documentoParcela.HoraUltimaAlteracao);

                        manager.Save(documentoParcela, proprieties.ToArray());

                        // The payment method belongs to the contract's receipt operation, not to
                        // the installment, so that record is saved separately and only its
                        // FormaPagamento is passed to Save.
                        OperacaoRecebimentoVO operacaoRecebimento = documentoParcela.DocumentoContratoReceber.OperacaoRecebimento;
                        operacaoRecebimento.FormaPagamento = formaPagamento;

                        manager.Save(operacaoRecebimento, () => operacaoRecebimento.FormaPagamento);

                        if (this.FillEntity != null)
                            this.FillEntity(manager, this.PrimaryKey);

                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Edição realizada com sucesso.");
                        ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(this.Page, this.TabPanelId));
                    }
                    catch
                    {
                        // Rolls back both saves and any FillEntity work, then rethrows so the
                        // outer catch shows the message.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets each textbox's MaxLength from the StringMaxSize of the mapped column attribute. The
        /// new instance only gives the expressions a target. Called at the start of every
        /// Page_Load.
        /// </summary>
        public void SetControlsMaxLength()
        {
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();

            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Observacoes).StringMaxSize;
            this.txtParcelas.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Parcela).StringMaxSize;
            this.txtReferencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Referencia).StringMaxSize;
            this.TxtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorCapitalTotal).StringMaxSize;
            this.txtValorLiquidado.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorLiquidado).StringMaxSize;
            this.txtValorRestante.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorRestante).StringMaxSize;
        }

        #endregion

        /// <summary>
        /// Hides the inherited Master with one typed as WMGenericBase; the cast throws if the
        /// actual master page is of another type.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
    }
}
