/*
 * Shows one stored credit movement, looked up by the primary key in the query string, either
 * read-only or with three editable fields, depending on the requested operation. Page_Load reads
 * the query parameters and wires the person and cost-center lookup fields. On the first request it
 * also loads the record and fills the form, and on every request it builds the toolbar. The
 * Confirmar handler reloads the stored record with only the editable columns, copies the form
 * values and the audit stamp over them, and saves just those columns in one transaction. The
 * properties set in Page_Load are what the click handler later reads.
 */
using System;
using System.Web.UI;

using PelnoDex.Web.Gui.Web.Pages;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.Credito {
    public partial class FrmDetalharMovimentacao : WPGenerica {

        /// <summary>
        /// Comes from the "TabId" parameter; after a successful save it names the tab that the
        /// close script shuts.
        /// </summary>
        protected string TabPanelId { get; set; }

        protected string GridPanelId { get; set; }        

        /// <summary>
        /// Key string passed to DetachedCriteria.NewFromKeys, both when the form is filled and when
        /// the record is reloaded for saving.
        /// </summary>
        protected String PrimaryKey { get; set; }

        /// <summary>
        /// Only the Editar value changes behavior: it enables three fields, adds the Confirmar
        /// button and moves the initial focus.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        protected override void Page_Load(object sender, EventArgs e) {

            base.Page_Load(sender, e);

            try {
                // Runs before the query-string check, so the length limits apply even when no
                // parameters are given.
                SetControlsMaxLength();

                // Every step below, including toolbar creation, depends on the query string; a
                // request without parameters gets no Voltar or Confirmar button.
                if (Page.Request.QueryString.Count > 0) {

                    var queryStrings = Page.Request.QueryString;
                    TabPanelId = queryStrings["TabId"];
                    GridPanelId = queryStrings["GridId"];
                    // Enum.Parse throws if "Operacao" is missing or names no member, and the
                    // exception leaves Page_Load.
                    OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), queryStrings["Operacao"]);
                    PrimaryKey = Convert.ToString(queryStrings["EntityPrimaryKey"]);

                    //-- Filtro do campo de pessoa
                    PessoaVO pessoa = new PessoaVO();
                    txtPessoa.SetDataColumn(() => pessoa);
                    txtPessoa.DefaultTextControl = txtPessoaDescricao;
                    txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                    // These subscriptions are made again on every request, postbacks included,
                    // because server-side event wiring does not survive between requests.
                    this.txtPessoa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    this.txtPessoa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


                    //-- Filtro do campo de centro de custo
                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                    txtCentroCusto.SetDataColumn(() => centroCusto);
                    txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                    txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    this.txtCentroCusto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                    this.txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
                
                    this.txtObservacao.IgnoreBlurInitValue = true;


                    // Database values are written into the fields only on the first request, so on
                    // a postback the user's typed edits are not overwritten before the click
                    // handler reads them.
                    if (!Page.IsPostBack) {

                        CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
                        // Only the listed columns are fetched, so Pessoa and CentroCusto come back
                        // carrying just their Id; FillEntity below loads the rest before their
                        // descriptions are shown.
                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                            ExpressionList.New(
                                () => movimentacao.Id,
                                () => movimentacao.Pessoa.Id,
                                () => movimentacao.CentroCusto.Id,
                                () => movimentacao.Data,
                                () => movimentacao.Hora,
                                () => movimentacao.Credito,
                                () => movimentacao.Debito,
                                () => movimentacao.NumeroDocumento,
                                () => movimentacao.Observacao),
                                DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

                        // Disables everything first and then re-enables the editable fields;
                        // reversing the order would leave every field disabled.
                        ControlUtils.HabilitaTodosOsCamposNoContainer(pnlDetalhar, false);
                        if (OperacaoTipoEnum == OperacaoTipoEnum.Editar) {
                            txtCentroCusto.Disabled = false;
                            txtNumeroDocumento.Disabled = false;
                            txtObservacao.Disabled = false;
                        }

                        //=================== Id =================
                        this.txtId.SetValue(movimentacao.Id);

                        //============= Pessoa =============
                        movimentacao.Pessoa = EntityUtils.FillEntity(movimentacao.Pessoa);
                        // The code goes in the lookup field and the name in its paired description
                        // control (DefaultTextControl, set above).
                        this.txtPessoa.Text = FormaterUtils.FormatInteger(movimentacao.Pessoa.Id);
                        this.txtPessoaDescricao.Text = movimentacao.Pessoa.NomeRazao;

                        //======== Centro de Custo =========
                        movimentacao.CentroCusto = EntityUtils.FillEntity(movimentacao.CentroCusto);
                        this.txtCentroCusto.Text = FormaterUtils.FormatInteger(movimentacao.CentroCusto.Id);
                        this.txtCentroCustoDescricao.Text = movimentacao.CentroCusto.Descricao;

                        //=============================================
                        this.txtData.SetTextValue(movimentacao.Data);
                        this.txtHora.SetTextValue(movimentacao.Hora);
                        this.txtCredito.SetTextValue(movimentacao.Credito);
                        this.txtDebito.SetTextValue(movimentacao.Debito);
                        this.txtNumeroDocumento.SetTextValue(movimentacao.NumeroDocumento);
                        this.txtObservacao.SetTextValue(movimentacao.Observacao);
                    }

                    // The button is recreated with the same ID on every request, including
                    // postbacks, so that the server-side click event can be routed to
                    // btnConfirmar_Click.
                    if (OperacaoTipoEnum == OperacaoTipoEnum.Editar) {
                        // Criando toolbar dos botões de edição de operações
                        PButton btnConfirmar = new PButton();
                        btnConfirmar.ID = "btnConfirmar";
                        btnConfirmar.Text = "Confirmar";
                        btnConfirmar.IconCls = "css-class-btnConfirmar";
                        btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);
                        toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    PButton btnVoltar = new PButton();
                    btnVoltar.ID = "btnVoltar";
                    btnVoltar.Text = "Voltar";
                    btnVoltar.IconCls = "css-class-btnVoltar";
                    // Voltar uses only a client-side handler, so pressing it makes no server round
                    // trip.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    toolbarDetalhar.Items.Add(btnVoltar);

                    if (OperacaoTipoEnum == OperacaoTipoEnum.Editar) {
                        txtCentroCusto.Focus();
                    }
                    else {
                        btnVoltar.Focus();
                    }
                }
            }
            catch {
                throw;
            }
        }

        private void btnConfirmar_Click(object sender, DirectEventArgs e) {

            try {

                // A null result means no cost center was resolved. The check runs before the
                // entity manager is created, so no transaction is opened for that case.
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (centroCusto == null) {
                    throw new Exception("O centro de custo não pode ser vazio.");
                }

                // Disposing the manager ends its scope; failures inside the inner try roll back
                // before being rethrown.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                    try {

                        manager.BeginTransaction();

                        //------------------------------
                        // Carregando entidade do operação com os valores atuais gravados na base de dados
                        //------------------------------
                        CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();
                        // This one list is first the set of columns to fetch and later, with the
                        // audit fields added, the exact set of columns to save. Date, time,
                        // credit, debit and person are never written from this page.
                        var propertiesFilled = ExpressionList.NewList(
                                                () => movimentacao.CentroCusto,
                                                () => movimentacao.NumeroDocumento,
                                                () => movimentacao.Observacao
                                                );
                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                            propertiesFilled,
                            DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

                        // The form values replace the freshly loaded values, so whatever the user
                        // left in the three fields is what gets stored, including empty text.
                        movimentacao.CentroCusto = centroCusto;
                        movimentacao.NumeroDocumento = this.txtNumeroDocumento.Text;
                        movimentacao.Observacao = this.txtObservacao.Text;

                        movimentacao.UsuarioAlteracao = PageUtils.GetUsuarioLogado(Page);
                        // Server local time, not UTC.
                        movimentacao.DataHoraAlteracao = DateTime.Now;
                        propertiesFilled.Add(() => movimentacao.UsuarioAlteracao);
                        propertiesFilled.Add(() => movimentacao.DataHoraAlteracao);

                        //------------------------------
                        // Salvando respectivos valores gravados na entidade
                        //------------------------------
                        manager.Save(movimentacao, propertiesFilled.ToArray());
                        // Commit happens only after Save returns; the success notice and the tab
                        // close follow the commit, so they appear only when the data was stored.
                        manager.CommitTransaction();

                        ControlUtils.ShowNotification("Edição realizada com sucesso.");
                        ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(Page, TabPanelId, true));
                    }
                    catch {
                        // Rolls back and rethrows, so the outer catch still reports the error.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex) {
                // Every failure ends here as a message to the user, including the empty
                // cost-center check and any save or commit error; the tab stays open for
                // correction.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region " Métodos Públicos "

        /// <summary>
        /// Reads each limit from the column attribute on the entity property, so a change to a
        /// mapped column size reaches these fields without editing the page.
        /// </summary>
        public void SetControlsMaxLength() {
            CreditoMovimentacaoVO movimentacao = new CreditoMovimentacaoVO();

            txtHora.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Hora).StringMaxSize;
            txtCredito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            txtDebito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Debito).StringMaxSize;
            txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
        }

        #endregion

        /// <summary>
        /// Hides the base Master with a typed one; the cast throws InvalidCastException if the page
        /// runs under a master of another type.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
