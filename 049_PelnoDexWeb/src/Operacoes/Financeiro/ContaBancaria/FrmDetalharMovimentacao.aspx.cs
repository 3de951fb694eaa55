/*
 * Shows one bank-account cash movement, found by the query-string key, and lets the user edit it
 * when the requested operation is Editar. On the first request Page_Load fills the form from the
 * stored record. On every request it wires the release control's events and rebuilds the toolbar.
 * Confirmar asks the release control to check releases; VerificarLiberacoes is subscribed for that
 * check and asks for a supervisor release only when VerificarAlteracao finds a difference from the
 * stored record. When the release is accepted, EditarConfirmarLiberacaoAceita writes the edited
 * columns in one transaction. Credit and debit can be edited and saved only for movements that
 * ContaBancariaBusiness.IsInclusaoManual reports as manual entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using Veltatec.Data.Utils;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using Ext.Net;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmDetalharMovimentacao : Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Read from the "TabId" query parameter; after a successful save it names the tab that the
        /// close script shuts.
        /// </summary>
        public String TabPanelId { get; set; }
        public String GridPanelId { get; set; }
        /// <summary>
        /// Read from "EntityPrimaryKey"; every load of the movement builds its criteria from this
        /// key with DetachedCriteria.NewFromKeys.
        /// </summary>
        public String PrimaryKey { get; set; }
        /// <summary>
        /// Parsed from "Operacao". Only Editar re-enables fields and adds the Confirmar button; any
        /// other value leaves the form read-only.
        /// </summary>
        public Gui.Enumeradores.OperacaoTipoEnum OperacaoTipoEnum { get; set; }
        /// <summary>
        /// Built in code in OnInit rather than declared in the markup, so it exists before
        /// Page_Load attaches its handlers.
        /// </summary>
        protected Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Creates the release control under a fixed ID on every request. The ID has to stay the
        /// same between requests so that postback events reach the same control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            OperacaoLiberacaoControl = new Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Fills the note text of each release request that this page raises.
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            this.PainelPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Editar Movimentação Conta Bancária";
        }

        /// <summary>
        /// Event subscriptions, lookup setup and toolbar buttons are all rebuilt on each request
        /// because delegates and dynamically added controls do not survive between requests. Only
        /// the copying of record values into the form is limited to the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            
            // Re-subscribed on every request; without this, an accepted release or a verification
            // on postback would reach no handler on this page.
            OperacaoLiberacaoControl.LiberacaoAceita += EditarConfirmarLiberacaoAceita;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;

            // The release control uses this page's own hidden fields for its keys and its grid
            // pre-filters.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;
            
            // Runs before the values are filled so that the limits from the entity's column
            // attributes are already in force.
            SetControlsMaxLength();

            try
            {
                // With no query string, nothing is set up and no buttons are added. A missing or
                // unknown "Operacao" makes Enum.Parse throw, and the catch below handles it.
                if (Page.Request.QueryString.Count > 0)
                {
                    System.Collections.Specialized.NameValueCollection parameters = Page.Request.QueryString;
                    this.TabPanelId = parameters["TabId"];
                    this.GridPanelId = parameters["GridId"];
                    this.OperacaoTipoEnum = (Gui.Enumeradores.OperacaoTipoEnum)Enum.Parse(typeof(Gui.Enumeradores.OperacaoTipoEnum), parameters["Operacao"]);
                    this.PrimaryKey = Convert.ToString(parameters["EntityPrimaryKey"]);

                    // The empty VO serves only to give the lookup its entity type. The pre-filter
                    // limits the lookup to active accounts; the cost-centre lookup below has no
                    // such filter.
                    FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                    this.txtContaBancaria.SetDataColumn(() => contaBancaria, null);
                    this.txtContaBancaria.DefaultTextControl = this.txtContaBancariaDescricao;
                    this.txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                    this.txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                    this.txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                    
                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                    this.txtCentroCusto.SetDataColumn(() => centroCusto, null);
                    this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                    this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    // Values are copied into the controls only on the first request, so a postback
                    // does not overwrite what the user has typed.
                    if (!IsPostBack)
                    {
                        ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();
                        // Loads only the listed columns. The payment and receipt operation ids are
                        // the same fields that EditarConfirmarLiberacaoAceita loads before it
                        // calls IsInclusaoManual.
                        movimentacao = EntityUtils.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(movimentacao,
                            ExpressionList.New(
                                () => movimentacao.Id,
                                () => movimentacao.Operacao.Data,
                                () => movimentacao.Operacao.Hora,
                                () => movimentacao.Operacao.Usuario.Id,
                                () => movimentacao.Operacao.Usuario.Nome,
                                () => movimentacao.ContaBancaria.Id,
                                () => movimentacao.CentroCusto.Id,
                                () => movimentacao.Data,
                                () => movimentacao.Hora,
                                () => movimentacao.Credito,
                                () => movimentacao.Debito,
                                () => movimentacao.NumeroDocumento,
                                () => movimentacao.Observacao,
                                () => movimentacao.OperacaoPagamento.Id,
                                () => movimentacao.OperacaoRecebimento.Id
                            ),
                            DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, this.PrimaryKey)
                        );

                        // Disables every field first; edit mode then re-enables a chosen set. Id,
                        // bank account and time stay locked in every mode.
                        ControlUtils.HabilitaTodosOsCamposNoContainer(this.pnlDetalhar, false);
                        if (this.OperacaoTipoEnum == Gui.Enumeradores.OperacaoTipoEnum.Editar)
                        {
                            // Credit and debit become editable only for manual entries, which
                            // matches the save step, where only manual entries get those columns
                            // written.
                            Boolean inclusaoManual = ContaBancariaBusiness.IsInclusaoManual(movimentacao);

                            if (inclusaoManual)
                            {
                                txtCredito.Disabled = false;
                                txtDebito.Disabled = false;
                            }
                            else
                            {
                                txtCredito.Disabled = true;
                                txtDebito.Disabled = true;
                            }
                            txtData.Disabled = false;
                            txtCentroCusto.Disabled = false;
                            txtNumeroDocumento.Disabled = false;
                            txtObservacao.Disabled = false;
                        }

                        this.txtId.SetValue(movimentacao.Id);
                        // The label shows the generating operation's date as day/month/year, then
                        // its time with an escaped colon, then the name of the user who made it.
                        this.lblOperacaoGeradora.Text = String.Format(
                            "{0:dd/MM/yyyy} {1:hh\\:mm} - {2}", 
                            movimentacao.Operacao.Data, 
                            movimentacao.Operacao.Hora, 
                            movimentacao.Operacao.Usuario.Nome);
                        // Only the account Id was fetched, so the full entity is filled here to
                        // obtain its description.
                        movimentacao.ContaBancaria = EntityUtils.FillEntity(movimentacao.ContaBancaria);
                        this.txtContaBancaria.Text = FormaterUtils.FormatInteger(movimentacao.ContaBancaria.Id);
                        this.txtContaBancariaDescricao.Text = movimentacao.ContaBancaria.Descricao;
                        movimentacao.CentroCusto = EntityUtils.FillEntity(movimentacao.CentroCusto);
                        this.txtCentroCusto.Text = FormaterUtils.FormatInteger(movimentacao.CentroCusto.Id);
                        this.txtCentroCustoDescricao.Text = movimentacao.CentroCusto.Descricao;
                        this.txtData.SetTextValue(movimentacao.Data);
                        this.txtHora.SetTextValue(movimentacao.Hora, false);
                        this.txtCredito.SetTextValue(movimentacao.Credito, false);
                        this.txtDebito.SetTextValue(movimentacao.Debito, false);
                        this.txtNumeroDocumento.SetTextValue(movimentacao.NumeroDocumento, false);
                        this.txtObservacao.SetTextValue(movimentacao.Observacao);
                    }

                    // Added outside the IsPostBack block so that the button, and its server click
                    // handler, exist again when the click postback comes in.
                    if (this.OperacaoTipoEnum == Gui.Enumeradores.OperacaoTipoEnum.Editar)
                    {
                        PButton btnConfirmar = new PButton();
                        btnConfirmar.ID = "btnConfirmar";
                        btnConfirmar.Text = "Confirmar";
                        btnConfirmar.IconCls = "css-class-btnConfirmar";
                        btnConfirmar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);
                        this.toolbarDetalhar.Items.Add(btnConfirmar);
                    }
                    
                    // Voltar works only in the browser: its client handler destroys the parent
                    // container and makes no server call.
                    PButton btnVoltar = new PButton();
                    btnVoltar.ID = "btnVoltar";
                    btnVoltar.Text = "Voltar";
                    btnVoltar.IconCls = "css-class-btnVoltar";
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    this.toolbarDetalhar.Items.Add(btnVoltar);
                }
            }
            catch (Exception ex)
            {
                // Any exception during setup is shown to the user, and the hosting container is
                // then closed.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Clears any earlier release requests before a new check, so a repeated click does not
        /// pile up requests. Nothing is saved here; saving waits for LiberacaoAceita.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch(Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Reloads the stored values and returns true at the first field that differs from the
        /// form. The bank account is loaded but never compared, and the time is not loaded. If
        /// nothing differs, no release is requested.
        /// </summary>
        private Boolean VerificarAlteracao()
        {
            ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            movimentacao = EntityUtils.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(movimentacao,
                ExpressionList.New(
                    () => movimentacao.Id,
                    () => movimentacao.ContaBancaria.Id,
                    () => movimentacao.CentroCusto.Id,
                    () => movimentacao.Data,
                    () => movimentacao.Credito,
                    () => movimentacao.Debito,
                    () => movimentacao.NumeroDocumento,
                    () => movimentacao.Observacao
                ),
                DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, this.PrimaryKey)
            );

            // The cost centre counts only when both the stored one and the selected one exist, so
            // clearing the lookup alone does not count as a change. Ids are compared as strings.
            if (movimentacao.CentroCusto != null && this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>() != null)
            {
                if (movimentacao.CentroCusto.Id.ToString() != this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>().Id.ToString())
                {
                    return true;
                }
            }

            // An empty date box is not treated as a change. A filled one is parsed and compared
            // with the stored date.
            if (!StringUtils.IsEmpty(this.txtData.Text))
            {
                if (movimentacao.Data != ConvertibleUtils.ToDateTime(this.txtData.Text))
                {
                    return true;
                }
            }

            // Credit and debit are compared even when their fields are locked, so any difference
            // between the form and the stored amounts forces a release.
            if (movimentacao.Credito != this.txtCredito.GetDecimalValue())
            {
                return true;
            }

            if (movimentacao.Debito != this.txtDebito.GetDecimalValue())
            {
                return true;
            }

            // A stored null is turned into "" before the compare. For example, a null document
            // number next to an empty text box compares "" with "" and counts as no change.
            string numeroDocumento = StringUtils.IsEmpty(movimentacao.NumeroDocumento) ? "" : movimentacao.NumeroDocumento;
            if (numeroDocumento != this.txtNumeroDocumento.Text)
            {
                return true;
            }

            string observacao = StringUtils.IsEmpty(movimentacao.Observacao) ? "" : movimentacao.Observacao;
            if (observacao != this.txtObservacao.Text)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises a release request only when the form differs from the record. The request is
        /// built from the movement's id and its bank account's id and description.
        /// </summary>
        private void VerificarLiberacoes()
        {
            if (this.VerificarAlteracao())
            {
                ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();
                movimentacao = EntityUtils.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(movimentacao,
                    ExpressionList.New(
                        () => movimentacao.Id,
                        () => movimentacao.ContaBancaria.Id,
                        () => movimentacao.ContaBancaria.Descricao
                    ),
                    DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, this.PrimaryKey)
                );

                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ConfirmarEditarMovimentacaoContaBancaria(movimentacao));
            }
        }

        /// <summary>
        /// Runs after the supervisor accepts. Every failure, including the cost-centre check, ends
        /// up in the outer catch and is shown as an application error.
        /// </summary>
        private void EditarConfirmarLiberacaoAceita()
        {
            try
            {
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                if (centroCusto == null)
                {
                    // Thrown before any entity manager is opened, so nothing needs to be rolled
                    // back.
                    throw new Exception("Centro de custo não pode ser vazio.");
                }

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();

                        // The same list says which columns to load and which columns to save.
                        // Columns not in it, such as the bank account and the time, are left as
                        // they are.
                        List<Expression<Func<Object>>> fieldList = ExpressionList.NewList(
                            () => movimentacao.Id,
                            () => movimentacao.CentroCusto,
                            () => movimentacao.Data,
                            () => movimentacao.NumeroDocumento,
                            () => movimentacao.Observacao
                        );

                        // Reloads the origin ids so that the manual-entry check is made again at
                        // save time instead of relying on how the form was set up.
                        ContaBancariaMovimentacaoEspecieVO movimentacaoOrigem = new ContaBancariaMovimentacaoEspecieVO();
                        movimentacaoOrigem = EntityUtils.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(movimentacaoOrigem,
                            ExpressionList.New(
                                () => movimentacaoOrigem.Id,
                                () => movimentacaoOrigem.OperacaoPagamento.Id,
                                () => movimentacaoOrigem.OperacaoRecebimento.Id
                            ),
                            DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacaoOrigem, this.PrimaryKey)
                        );

                        Boolean inclusaoManual = ContaBancariaBusiness.IsInclusaoManual(movimentacaoOrigem);
                        if (inclusaoManual)
                        {
                            // Credit and debit are loaded and written only for manual entries. For
                            // other movements the stored amounts stay untouched even if the posted
                            // form holds other values.
                            fieldList.Add(() => movimentacao.Credito);
                            fieldList.Add(() => movimentacao.Debito);
                        }

                        movimentacao = EntityUtils.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(movimentacao, fieldList, 
                            DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, this.PrimaryKey));

                        if (inclusaoManual)
                        {
                            movimentacao.Credito = this.txtCredito.GetDecimalValue();
                            movimentacao.Debito = this.txtDebito.GetDecimalValue();
                        }

                        movimentacao.Data = ConvertibleUtils.ToDateTime(this.txtData.GetDateTime());
                        movimentacao.CentroCusto = centroCusto;
                        movimentacao.NumeroDocumento = this.txtNumeroDocumento.Text;
                        movimentacao.Observacao = this.txtObservacao.Text;

                        // The audit fields go into the list only after the load, because they are
                        // written but never read.
                        movimentacao.UsuarioAlteracao = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                        movimentacao.DataHoraAlteracao = DateTime.Now;
                        fieldList.Add(() => movimentacao.UsuarioAlteracao);
                        fieldList.Add(() => movimentacao.DataHoraAlteracao);

                        // Only the columns in the list are saved, and the commit comes before the
                        // success message and the tab-close script.
                        manager.Save(movimentacao, fieldList.ToArray());
                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Edição realizada com sucesso.");

                        ControlUtils.Call(CadastroUtils.GetCloseTabPanelScript(this.Page, this.TabPanelId, true));
                    }
                    catch
                    {
                        // Any failure inside the transaction rolls back, and the rethrow passes it
                        // to the outer catch. The using block then disposes the manager.
                        manager.RollbackTransaction();
                        throw;
                    }
                    
                }
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Copies each column's StringMaxSize from the entity attributes to the matching text box,
        /// so input length follows the column definitions.
        /// </summary>
        public void SetControlsMaxLength()
        {
            ContaBancariaMovimentacaoEspecieVO movimentacao = new ContaBancariaMovimentacaoEspecieVO();
            this.txtHora.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Hora).StringMaxSize;
            this.txtCredito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtDebito.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Debito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }

        /// <summary>
        /// Hides the base Master with a typed cast. A master page of any other type makes this
        /// getter throw InvalidCastException.
        /// </summary>
        public new Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Web.Gui.Master.Pages.WMGenericBase)this.Page.Master; }
        }
    }
}
