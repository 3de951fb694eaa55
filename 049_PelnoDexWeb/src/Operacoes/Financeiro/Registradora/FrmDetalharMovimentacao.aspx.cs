/*
 * Shows a single register movement in read-only form. When opened in edit mode, it lets the user
 * change the cost center, the document number and the observation, and saves those changes only
 * after a supervisor release. Each request reads the tab, grid, operation type and key from the
 * query string. It rebuilds the lookup fields and toolbar buttons, and loads the record only on
 * the first request. Confirmar clears the release control, which calls VerificarLiberacoes; that
 * compares the stored record with the form through VerificarAlteracao. When the control raises
 * LiberacaoAceita, EditarConfirmarLiberacaoAceita writes the record inside a transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using PelnoDex.Web.Gui.Master.Pages;
using TriggerClickMode = Ext.Net.TriggerClickMode;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmDetalharMovimentacao : WPGenerica
    {
        #region Propriedades
        /// <summary>
        /// Filled from the "TabId" query value on every request that carries a query string.
        /// </summary>
        public string TabPanelId { get; set; }

        /// <summary>
        /// Filled from the "GridId" query value on every request that carries a query string.
        /// </summary>
        public string GridPanelId { get; set; }

        /// <summary>
        /// Key of the movement, taken from "EntityPrimaryKey". It selects the record on the first
        /// load, in VerificarAlteracao and in the save.
        /// </summary>
        public string PrimaryKey { get; set; }

        /// <summary>
        /// Casts the base master page, so it throws InvalidCastException if the page runs under a
        /// master of another type.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// Parsed from the "Operacao" query value. Editar re-enables the editable fields and adds
        /// the Confirmar button; any other value leaves the page read-only.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        /// <summary>
        /// Built in OnInit and wired in Page_Load. It collects the required releases and raises the
        /// events that drive verification and saving.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        #endregion

        #region Eventos

        /// <summary>
        /// The release control is created and added to the tree during Init so that it exists
        /// before postback data and its events are processed on every request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Fixed text placed on each release this page requests, so supervisors see which
            // operation they are approving.
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;

            this.PainelPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Called back by the release control when it builds a release record; it only sets the
        /// observation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Editar Movimentação Registradora";
        }

        /// <summary>
        /// Event handlers and hidden fields are attached on every request, postbacks included.
        /// Delegates are not kept between requests, so the release events would not reach this page
        /// without this wiring.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            OperacaoLiberacaoControl.LiberacaoAceita += EditarConfirmarLiberacaoAceita;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            try
            {
                // Runs before the query string check, so the length limits apply even when no key
                // is supplied.
                this.SetControlsMaxLength();


                // Without a query string nothing is loaded and no toolbar buttons are added.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection values = Page.Request.QueryString;
                    TabPanelId = values["TabId"];
                    GridPanelId = values["GridId"];
                    // Enum.Parse throws ArgumentNullException when "Operacao" is missing and
                    // ArgumentException when its value is not an enum name; the catch below
                    // rethrows it.
                    OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), values["Operacao"]);
                    PrimaryKey = Convert.ToString(values["EntityPrimaryKey"]);

                    RegistradoraAberturaVO registradoraAbertura = new RegistradoraAberturaVO();

                    // The lookup fields are configured outside the IsPostBack check because their
                    // trigger and special key direct events must be registered again on each
                    // postback.
                    this.txtRegistradoraAbertura.SetDataColumn(() => registradoraAbertura);
                    this.txtRegistradoraAbertura.DefaultTextControl = txtRegistradoraAberturaDescricao;
                    this.txtRegistradoraAbertura.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                    this.txtRegistradoraAbertura.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtRegistradoraAbertura.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();

                    this.txtCentroCusto.SetDataColumn(() => centroCusto);
                    this.txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                    this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    // The record is read only on the first request; on postbacks the controls keep
                    // the values the user sees or edited.
                    if (!IsPostBack)
                    {
                        RegistradoraMovimentacaoVW movimentacao = new RegistradoraMovimentacaoVW();

                        // Loads only the listed columns for the row matching PrimaryKey.
                        // CentroCusto brings just its Id, which is why the entity is filled
                        // further down.
                        movimentacao = movimentacao.GetEntityByCriteria(
                            ExpressionList.New(
                                () => movimentacao.Id,
                                () => movimentacao.Operacao.Data,
                                () => movimentacao.Operacao.Hora,
                                () => movimentacao.Operacao.Usuario.Id,
                                () => movimentacao.Operacao.Usuario.Nome,
                                () => movimentacao.RegistradoraAbertura.DataEncerramento,
                                () => movimentacao.CentroCusto.Id,
                                () => movimentacao.NumeroDocumento,
                                () => movimentacao.Observacao,
                                () => movimentacao.RegistradoraAbertura.Id,
                                () => movimentacao.RegistradoraAbertura.Registradora.Id,
                                () => movimentacao.RegistradoraAbertura.Registradora.Descricao,
                                () => movimentacao.RegistradoraAbertura.DataAbertura,
                                () => movimentacao.Data,
                                () => movimentacao.Hora,                               
                                () => movimentacao.Credito,
                                () => movimentacao.Debito
                            ),
                            DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey)
                        );

                        // Everything is disabled first and then selectively re-enabled, so a field
                        // newly added to the panel stays read-only unless it is released here.
                        this.pnlDetalhar.HabilitaTodosOsCamposNoContainer(false);

                        // The cost center is always editable in edit mode. The document number and
                        // the observation stay editable only while the opening has no
                        // DataEncerramento; once it is closed, only the cost center can change.
                        if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                        {
                            this.txtCentroCusto.Disabled = false;
                            this.txtNumeroDocumento.Disabled = movimentacao.RegistradoraAbertura.DataEncerramento.HasValue;
                            this.txtObservacao.Disabled = movimentacao.RegistradoraAbertura.DataEncerramento.HasValue;
                        }

                        this.txtId.SetValue(movimentacao.Id);
                        // The label joins the generating operation's date, time and user name,
                        // separated by " - ".
                        this.lblOperacaoGeradora.Text = string.Format("{0:dd/MM/yyyy} {1:hh\\:mm} - {2}", movimentacao.Operacao.Data, movimentacao.Operacao.Hora, movimentacao.Operacao.Usuario.Nome);
                        this.txtRegistradoraAbertura.Text = movimentacao.RegistradoraAbertura.Id.FormatInteger();
                        this.txtRegistradoraAberturaDescricao.Text = movimentacao.RegistradoraAbertura.DefaultText;

                        // Only CentroCusto.Id was selected above, so the entity is filled before
                        // its Descricao is shown.
                        movimentacao.CentroCusto = EntityUtils.FillEntity(movimentacao.CentroCusto);
                        this.txtCentroCusto.Text = movimentacao.CentroCusto.Id.FormatInteger();
                        this.txtCentroCustoDescricao.Text = movimentacao.CentroCusto.Descricao;

                        this.txtData.SetTextValue(movimentacao.Data);
                        this.txtHora.SetTextValue(movimentacao.Hora, false);
                        this.txtCredito.SetTextValue(movimentacao.Credito, false);
                        this.txtDebito.SetTextValue(movimentacao.Debito, false);
                        this.txtNumeroDocumento.SetTextValue(movimentacao.NumeroDocumento, false);
                        this.txtObservacao.SetTextValue(movimentacao.Observacao);
                    }

                    // The Confirmar button is recreated on every request outside the IsPostBack
                    // check, because a dynamically added control must exist again for its Click
                    // direct event to be dispatched.
                    if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        PButton btnConfirmar = new PButton
                        {
                            ID = "btnConfirmar",
                            Text = "Confirmar",
                            IconCls = "css-class-btnConfirmar"
                        };

                        btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;
                        this.toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    PButton btnVoltar = new PButton
                        {
                            ID = "btnVoltar",
                            Text = "Voltar",
                            IconCls = "css-class-btnVoltar"
                        };

                    // Voltar runs client script that destroys the parent container, closing the
                    // tab without a server round trip.
                    string removeTabScript = ControlUtils.GetDestroyParentControl("");
                    btnVoltar.Listeners.Click.Handler += removeTabScript;
                    this.toolbarDetalhar.Items.Add(btnVoltar);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears any releases gathered by a previous attempt and then asks the control to verify
        /// again, which ends up calling VerificarLiberacoes. Errors appear as a notification
        /// instead of failing the request.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Reloads the stored record from the concrete table chosen by the view's TipoMovimentacao
        /// and compares it field by field with the form. It returns true at the first difference
        /// and false when nothing differs. The opening is handed back by ref for the release
        /// request.
        /// </summary>
        private bool VerificarAlteracao(ref RegistradoraAberturaVO registradoraAbertura)
        {// Recupera movimentação    
            RegistradoraMovimentacaoVW registradoraMovimentacaoVW = new RegistradoraMovimentacaoVW();
            registradoraMovimentacaoVW.SetPrimaryKey(this.PrimaryKey);

            FinanceiroCentroCustoVO centroCustoAuditar;
            DateTime dataAuditar;
            decimal creditoAuditar;
            decimal debitoAuditar;
            string numeroDocumentoAuditar;
            string observacaoAuditar;

            // Especie reads the species table; every other movement type is read as a document
            // movement.
            if (registradoraMovimentacaoVW.TipoMovimentacao == RegistradoraTipoMovimentacaoEnum.Especie)
            {
                RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();

                List<Expression<Func<object>>> colunas = ExpressionList.NewList(
                    () => registradoraMovimentacaoEspecie.Id,
                    () => registradoraMovimentacaoEspecie.RegistradoraAbertura.Registradora.Id,
                    () => registradoraMovimentacaoEspecie.RegistradoraAbertura.Registradora.Descricao,
                    () => registradoraMovimentacaoEspecie.CentroCusto.Id,
                    () => registradoraMovimentacaoEspecie.Data,
                    () => registradoraMovimentacaoEspecie.Credito,
                    () => registradoraMovimentacaoEspecie.Debito,
                    () => registradoraMovimentacaoEspecie.NumeroDocumento,
                    () => registradoraMovimentacaoEspecie.Observacao
                );

                // The Id copied from the view is the key used by NewFromKeys in the query below.
                registradoraMovimentacaoEspecie.Id = registradoraMovimentacaoVW.Id;

                registradoraMovimentacaoEspecie = registradoraMovimentacaoEspecie.GetEntityByCriteria(
                    colunas,
                    DetachedCriteria.NewFromKeys(registradoraMovimentacaoEspecie, registradoraMovimentacaoEspecie.PrimaryKey)
                );

                centroCustoAuditar = registradoraMovimentacaoEspecie.CentroCusto;
                dataAuditar = registradoraMovimentacaoEspecie.Data;
                creditoAuditar = registradoraMovimentacaoEspecie.Credito;
                debitoAuditar = registradoraMovimentacaoEspecie.Debito;
                numeroDocumentoAuditar = registradoraMovimentacaoEspecie.NumeroDocumento;
                observacaoAuditar = registradoraMovimentacaoEspecie.Observacao;

                registradoraAbertura = registradoraMovimentacaoEspecie.RegistradoraAbertura;
            }
            else
            {
                RegistradoraMovimentacaoDocumentoVO movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();

                List<Expression<Func<object>>> colunas = ExpressionList.NewList(
                    () => movimentacaoDocumento.Id,
                    () => movimentacaoDocumento.RegistradoraAbertura.Registradora.Id,
                    () => movimentacaoDocumento.RegistradoraAbertura.Registradora.Descricao,
                    () => movimentacaoDocumento.CentroCusto.Id,
                    () => movimentacaoDocumento.Data,
                    () => movimentacaoDocumento.Credito,
                    () => movimentacaoDocumento.Debito,
                    () => movimentacaoDocumento.NumeroDocumento,
                    () => movimentacaoDocumento.Observacao

                );

                movimentacaoDocumento.Id = registradoraMovimentacaoVW.Id;

                movimentacaoDocumento = movimentacaoDocumento.GetEntityByCriteria(
                    colunas,
                    DetachedCriteria.NewFromKeys(movimentacaoDocumento, movimentacaoDocumento.PrimaryKey)
                );

                centroCustoAuditar = movimentacaoDocumento.CentroCusto;
                dataAuditar = movimentacaoDocumento.Data;
                creditoAuditar = movimentacaoDocumento.Credito;
                debitoAuditar = movimentacaoDocumento.Debito;
                numeroDocumentoAuditar = movimentacaoDocumento.NumeroDocumento;
                observacaoAuditar = movimentacaoDocumento.Observacao;

                registradoraAbertura = movimentacaoDocumento.RegistradoraAbertura;
            }

            // The cost center is compared by Id only when both the stored value and the lookup
            // yield an entity. A cleared lookup is therefore not seen as a change here, but it is
            // rejected when saving.
            if (centroCustoAuditar != null && this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>() != null)
            {
                if (centroCustoAuditar.Id.ToString() != this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>().Id.ToString())
                    return true;
            }

            // The date is compared only when the field has text; an empty date field never counts
            // as a change.
            if (!StringUtils.IsEmpty(this.txtData.Text))
            {
                if (dataAuditar != this.txtData.Text.ToDateTime())
                    return true;
            }

            // Credit and debit are compared as exact decimals; for example, 10.00 stored against
            // 10 typed are equal, so no release is needed.
            if (creditoAuditar != this.txtCredito.GetDecimalValue())
            {
                return true;
            }

            if (debitoAuditar != this.txtDebito.GetDecimalValue())
            {
                return true;
            }

            // A null or empty stored document number becomes "" so that it matches an empty text
            // box. For example, stored null against "" is not a change.
            string numeroDocumentoChanged = StringUtils.IsEmpty(numeroDocumentoAuditar) ? "" : numeroDocumentoAuditar;

            if (numeroDocumentoChanged != this.txtNumeroDocumento.Text)
            {
                return true;
            }

            // Same normalisation as the document number, applied to the observation.
            var observacaoChanged = StringUtils.IsEmpty(observacaoAuditar) ? "" : observacaoAuditar;

            if (observacaoChanged != this.txtObservacao.Text)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks for a supervisor release only when VerificarAlteracao finds a difference. The
        /// opening it returns is passed to the business rule that builds the release.
        /// </summary>
        private void VerificarLiberacoes()
        {
            RegistradoraAberturaVO registradoraAbertura = null;

            if (this.VerificarAlteracao(ref registradoraAbertura))
            {
                OperacaoLiberacaoControl.AddLiberacao(
                    SupervisorOperacaoLiberacaoBusiness.ConfirmarEditarMovimentacaoRegistradora(PrimaryKey, registradoraAbertura));
            }
        }

        /// <summary>
        /// Runs after the release is accepted. It requires a cost center, then updates the concrete
        /// record inside one transaction. Any failure, including the missing cost center, is shown
        /// as an application error message.
        /// </summary>
        private void EditarConfirmarLiberacaoAceita()
        {
            try
            {

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();

                // Only the cost center Id is fetched, which is all the foreign key update needs.
                centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(ExpressionList.New(() => centroCusto.Id));

                // When the lookup yields no entity the save is refused before any transaction is
                // opened.
                if (centroCusto == null)
                {
                    throw new Exception("Centro de custo não pode ser vazio.");
                }

                // The using block disposes the entity manager whether the commit succeeds or the
                // rollback path rethrows.
                using (IEntityManager db = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        db.BeginTransaction();

                        RegistradoraMovimentacaoVW registradoraMovimentacaoVW = new RegistradoraMovimentacaoVW();
                        registradoraMovimentacaoVW.SetPrimaryKey(this.PrimaryKey);

                        if (registradoraMovimentacaoVW.TipoMovimentacao == RegistradoraTipoMovimentacaoEnum.Especie)
                        {
                            RegistradoraMovimentacaoEspecieVO movimentacaoEspecie = new RegistradoraMovimentacaoEspecieVO();


                            // The same column list drives the save. The audit columns are appended
                            // after loading, so Save writes exactly CentroCusto, NumeroDocumento,
                            // Observacao, UsuarioAlteracao and DataHoraAlteracao.
                            List<Expression<Func<object>>> colunas = ExpressionList.NewList(
                                () => movimentacaoEspecie.CentroCusto,
                                () => movimentacaoEspecie.NumeroDocumento,
                                () => movimentacaoEspecie.Observacao
                            );

                            movimentacaoEspecie.Id = registradoraMovimentacaoVW.Id;

                            // The read goes through db, so it joins the transaction opened above.
                            movimentacaoEspecie = db.GetEntityByCriteria(
                                movimentacaoEspecie,
                                colunas,
                                DetachedCriteria.NewFromKeys(movimentacaoEspecie,
                                                             movimentacaoEspecie.PrimaryKey)
                            );

                            movimentacaoEspecie.CentroCusto = centroCusto;
                            movimentacaoEspecie.NumeroDocumento = txtNumeroDocumento.Text;
                            movimentacaoEspecie.Observacao = txtObservacao.Text;
                            movimentacaoEspecie.UsuarioAlteracao = Page.GetUsuarioLogado();
                            // The alteration time is the web server's local clock.
                            movimentacaoEspecie.DataHoraAlteracao = DateTime.Now;

                            colunas.Add(() => movimentacaoEspecie.UsuarioAlteracao);
                            colunas.Add(() => movimentacaoEspecie.DataHoraAlteracao);

                            db.Save(movimentacaoEspecie, colunas.ToArray());

                        }
                        else
                        {
                            RegistradoraMovimentacaoDocumentoVO movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();


                            // These three columns plus the two audit columns added below are the
                            // only ones written for a document movement.
                            List<Expression<Func<object>>> colunas = ExpressionList.NewList(
                                () => movimentacaoDocumento.CentroCusto,
                                () => movimentacaoDocumento.NumeroDocumento,
                                () => movimentacaoDocumento.Observacao
                            );

                            movimentacaoDocumento.Id = registradoraMovimentacaoVW.Id;

                            // Here only the Id is read before the update, unlike the species
                            // branch, which reads the columns being replaced.
                            movimentacaoDocumento = db.GetEntityByCriteria(
                                movimentacaoDocumento,
                                ExpressionList.New(
                                    () => movimentacaoDocumento.Id
                                ),
                                DetachedCriteria.NewFromKeys(movimentacaoDocumento,
                                                             movimentacaoDocumento.PrimaryKey)
                            );

                            movimentacaoDocumento.CentroCusto = centroCusto;
                            movimentacaoDocumento.NumeroDocumento = txtNumeroDocumento.Text;
                            movimentacaoDocumento.Observacao = txtObservacao.Text;
                            movimentacaoDocumento.UsuarioAlteracao = Page.GetUsuarioLogado();
                            movimentacaoDocumento.DataHoraAlteracao = DateTime.Now;

                            colunas.Add(() => movimentacaoDocumento.UsuarioAlteracao);
                            colunas.Add(() => movimentacaoDocumento.DataHoraAlteracao);

                            db.Save(movimentacaoDocumento, colunas.ToArray());
                        }

                        // The commit happens before any UI call, so a failure in showing the
                        // message cannot undo the saved change.
                        db.CommitTransaction();

                        ControlUtils.ShowMessageBox("Edição realizada com sucesso.");

                        // Closes the parent container with the same script Voltar uses.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));

                    }
                    catch
                    {
                        // Undoes any partial write, then rethrows so that the outer catch shows
                        // the message.
                        db.RollbackTransaction();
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
        /// Limits each text box to the size declared on the matching column attribute of the view,
        /// so the user cannot type more than the column stores.
        /// </summary>
        public void SetControlsMaxLength()
        {
            RegistradoraMovimentacaoVW movimentacao = new RegistradoraMovimentacaoVW();

            this.txtHora.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Hora).StringMaxSize;
            this.txtCredito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtDebito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Debito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }
        #endregion
    }
}
