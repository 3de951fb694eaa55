/*
 * A web page that shows one treasury cash movement and, when opened as an edit, lets the user
 * change some of its fields. Its key and mode come from the query string. Page_Load sets up the
 * lookups and, on the first request, loads the record into fields that start disabled. Confirmar
 * has the release control verify releases: VerificarAlteracao compares the stored record with the
 * form, and VerificarLiberacoes asks for a supervisor release if anything differs. When that
 * release is accepted, EditarConfirmarLiberacaoAceita saves the chosen columns in a transaction.
 * Credit and debit can change only for manual entries, as IsInclusaoManual decides.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Web.Services.Lib;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Ext.Net;
using System.Collections.Specialized;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;

namespace PelnoDex.Web.Operacoes.Financeiro.Tesouraria
{
    public partial class FrmDetalharMovimentacao : WPGenerica
    {
        /// <summary>
        /// Read from the TabId query parameter on each load; after a successful save it identifies
        /// the tab that is closed.
        /// </summary>
        public string TabPanelId { get; set; }
        public string GridPanelId { get; set; }
        /// <summary>
        /// Taken from EntityPrimaryKey on every load, postbacks included. Every query on this page
        /// builds its criteria from it with DetachedCriteria.NewFromKeys, so handlers that run
        /// after Page_Load depend on it having been set there.
        /// </summary>
        public string PrimaryKey { get; set; }
        /// <summary>
        /// Parsed from the Operacao parameter with Enum.Parse, which throws if the value is missing
        /// or is not a member name. Only Editar enables fields and adds the Confirmar button.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipoEnum { get; set; }

        /// <summary>
        /// Created anew in OnInit on every request; it carries the supervisor release workflow for
        /// the edit.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// The release control is built and added to PainelPrincipal during Init, so it is in the
        /// control tree on every request before Page_Load wires its events and hidden fields.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //Instancia o controle de liberações
            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            //Ajusta o id do control
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            //Define ação do parametro do controle
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            //Adiciona o controle
            this.PainelPrincipal.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Sets the observation text for the release that the control is preparing; the control
        /// raises this through PreencherDadosLiberacao.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Editar Movimentação Tesouraria";
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Handlers are attached again on each load because they are not kept between requests;
            // the accept and verify events arrive during postbacks.
            base.Page_Load(sender, e);

            //Responsável por executar ações após o sucesso de uma liberação
            this.OperacaoLiberacaoControl.LiberacaoAceita += EditarConfirmarLiberacaoAceita;

            //Ação de confirmar
            this.OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;

            //Ajusta o Hidden da chave
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;

            //Ajusta o Hidden de filtros
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            try
            {
                // Runs before the query-string check, so the length limits apply even when no
                // parameters are passed.
                SetControlsMaxLength();

                // With an empty query string the lookups, field values and buttons are not set up
                // at all.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection queryString = Page.Request.QueryString;

                    TabPanelId = queryString["TabId"];
                    GridPanelId = queryString["GridId"];
                    OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), queryString["Operacao"]);
                    PrimaryKey = Convert.ToString(queryString["EntityPrimaryKey"]);

                    #region Consulta

                    #region Tesouraria

                    // The empty instance only serves the lambda expressions that name the entity
                    // and its columns.
                    FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                    this.txtTesouraria.SetDataColumn(() => tesouraria);
                    this.txtTesouraria.DefaultTextControl = this.txtTesourariaDescricao;
                    this.txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                    // The treasury search offers only records with Ativo true; the cost-centre
                    // lookup below has no such pre-filter.
                    this.txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                    // The trigger button and special keys both open the search page given in
                    // ConsultaUrl.
                    this.txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    #endregion

                    #region Centro de custo

                    FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                    this.txtCentroCusto.SetDataColumn(() => centroCusto);
                    this.txtCentroCusto.DefaultTextControl = this.txtCentroCustoDescricao;
                    this.txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                    this.txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    this.txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    #endregion

                    #endregion

                    #region Preenche os campos

                    // Values are loaded only on the first request; on postbacks the fields keep
                    // what the client sent, which is what VerificarAlteracao and the save read.
                    if (!IsPostBack)
                    {
                        TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
                        // Only the listed columns are fetched. The payment and receipt operation
                        // ids are included because IsInclusaoManual reads them.
                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                            ExpressionList.New(
                                () => movimentacao.Id,
                                () => movimentacao.Operacao.Data,
                                () => movimentacao.Operacao.Hora,
                                () => movimentacao.Operacao.Usuario.Id,
                                () => movimentacao.Operacao.Usuario.Nome,
                                () => movimentacao.Tesouraria.Id,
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
                            DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

                        //Desabilita todos os campos de uma vez, de acordo com o containerId
                        ControlUtils.HabilitaTodosOsCamposNoContainer(this.pnlDetalhar, false);

                        // In edit mode some fields are re-enabled after the blanket disable;
                        // txtHora and txtId stay read-only.
                        if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                        {
                            // Credit and debit are editable only for a manual entry. For a
                            // movement tied to a payment or receipt operation they stay locked.
                            bool isInclusaoManual = IsInclusaoManual(movimentacao);
                            if (isInclusaoManual)
                            {
                                this.txtDebito.Disabled = false;
                                this.txtCredito.Disabled = false;
                            }
                            else
                            {
                                this.txtDebito.Disabled = true;
                                this.txtCredito.Disabled = true;
                            }
                            this.txtData.Disabled = false;
                            this.txtCentroCusto.Disabled = false;
                            this.txtNumeroDocumento.Disabled = false;
                            this.txtObservacao.Disabled = false;

                            // The treasury field unlocks only when the user preference for the
                            // logged company and user allows it; otherwise it stays disabled even
                            // in edit mode.
                            UsuarioVO usuarioLogado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                            if (PreferenciaUsuarioFinanceiroBusiness.IsEditarTesourariaNaMovimentacao(PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                            {
                                this.txtTesouraria.Disabled = false;
                            }
                        }

                        this.txtId.SetValue(movimentacao.Id);
                        // Shows the generating operation as day/month/year, then hours and minutes
                        // (the colon is escaped in the format), then the user's name.
                        this.lblOperacaoGeradora.Text = string.Format("{0:dd/MM/yyyy} {1:hh\\:mm} - {2}", movimentacao.Operacao.Data, movimentacao.Operacao.Hora, movimentacao.Operacao.Usuario.Nome);

                        // The query fetched only the treasury Id, and FillEntity supplies the
                        // Descricao shown next to it; the cost centre below is handled the same
                        // way.
                        movimentacao.Tesouraria = EntityUtils.FillEntity(movimentacao.Tesouraria);
                        this.txtTesouraria.Text = FormaterUtils.FormatInteger(movimentacao.Tesouraria.Id);
                        this.txtTesourariaDescricao.Text = movimentacao.Tesouraria.Descricao;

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

                    #endregion

                    #region Botões

                    // The buttons are built in code on every load, postbacks included, and
                    // Confirmar exists only in edit mode.
                    if (OperacaoTipoEnum == OperacaoTipoEnum.Editar)
                    {
                        PButton btnConfirmar = new PButton();
                        btnConfirmar.ID = "btnConfirmar";
                        btnConfirmar.Text = "Confirmar";
                        btnConfirmar.IconCls = "css-class-btnConfirmar";
                        btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);
                        this.toolbarDetalhar.Items.Add(btnConfirmar);
                    }

                    PButton btnVoltar = new PButton();
                    btnVoltar.ID = "btnVoltar";
                    btnVoltar.Text = "Voltar";
                    btnVoltar.IconCls = "css-class-btnVoltar";
                    // Voltar runs a client-side handler that closes the parent control, with no
                    // server round trip.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                    this.toolbarDetalhar.Items.Add(btnVoltar);

                    #endregion
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears any releases collected earlier, then raises the control's verify event. That
        /// event reaches VerificarLiberacoes, which may add a release. Errors are shown as a
        /// notification.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                //Limpa o control
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();

                //Executa o evento que o control pedia para executar antes de pedir as liberações
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Reloads the stored values and returns true at the first field that differs from the
        /// form, false if none differs.
        /// </summary>
        private bool VerificarAlteracao()
        {
            //Consulta os valores da movimentação antes de editar
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
            movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                ExpressionList.New(
                    () => movimentacao.Id,
                    () => movimentacao.Tesouraria.Id,
                    () => movimentacao.CentroCusto.Id,
                    () => movimentacao.Data,
                    () => movimentacao.NumeroDocumento,
                    () => movimentacao.Credito,
                    () => movimentacao.Debito,
                    () => movimentacao.Observacao
                ),
                DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

            //Tesouraria
            if (movimentacao.Tesouraria != null && this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>() != null)
            {
                // Ids are compared as strings. The check runs only when both the stored and the
                // chosen treasury are non-null, so clearing the field does not count as a change
                // here. Cost centre works the same way.
                if (movimentacao.Tesouraria.Id.ToString() != this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>().Id.ToString())
                {
                    return true;
                }
            }
            //CentroCusto
            if (movimentacao.CentroCusto != null && this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>() != null)
            {
                if (movimentacao.CentroCusto.Id.ToString() != this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>().Id.ToString())
                {
                    return true;
                }
            }
            //Data
            if (!StringUtils.IsEmpty(this.txtData.Text))
            {
                if (movimentacao.Data != ConvertibleUtils.ToDateTime(this.txtData.Text))
                {
                    return true;
                }
            }
            //Valor Crédito
            if (movimentacao.Credito != this.txtCredito.GetDecimalValue())
            {
                return true;
            }
            //Valor Débito
            if (movimentacao.Debito != this.txtDebito.GetDecimalValue())
            {
                return true;
            }
            //Numero do documento
            string numeroDocumento = StringUtils.IsEmpty(movimentacao.NumeroDocumento) ? "" : movimentacao.NumeroDocumento;
            if (numeroDocumento != this.txtNumeroDocumento.Text)
            {
                return true;
            }
            //Observação
            string observacao = StringUtils.IsEmpty(movimentacao.Observacao) ? "" : movimentacao.Observacao;
            if (observacao != this.txtObservacao.Text)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handler for the control's verify event. A release item is added only when
        /// VerificarAlteracao finds a change.
        /// </summary>
        private void VerificarLiberacoes()
        {
            if (VerificarAlteracao())
            {
                //Consulta os valores da movimentação antes de editar
                TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
                // Loads only the Id and the treasury Id and description, which the business method
                // uses to build the release item.
                movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                    ExpressionList.New(
                        () => movimentacao.Id,
                        () => movimentacao.Tesouraria.Id,
                        () => movimentacao.Tesouraria.Descricao
                    ),
                    DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

                SupervisorOperacaoLiberacaoItemVO liberacao = SupervisorOperacaoLiberacaoBusiness.ConfirmarEditarMovimentacaoTesouraria(movimentacao);
                this.OperacaoLiberacaoControl.AddLiberacao(liberacao);
            }
        }

        /// <summary>
        /// Runs after the release control accepts the release. It validates the lookups, writes the
        /// edit in one transaction, then reports success and closes the tab.
        /// </summary>
        private void EditarConfirmarLiberacaoAceita()
        {
            try
            {
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                // An empty cost centre stops the save before any transaction starts; the outer
                // catch shows the message.
                if (centroCusto == null)
                {
                    throw new Exception("O centro de custo não pode ser vazio.");
                }
                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                // The lookup entity is read with only its Id column.
                tesouraria = this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>(
                ExpressionList.New(
                () => tesouraria.Id
                ));

                if (tesouraria == null)
                {
                    throw new Exception("A tesouraria não pode ser vazia.");
                }
                UsuarioVO usuarioLogado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);

                // Any failure inside the transaction rolls it back and rethrows to the outer
                // catch, which shows the message and leaves the tab open.
                using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
                        // The same list serves twice: first as the columns to load for the record,
                        // then as the columns passed to Save. Anything added to it later is
                        // written too.
                        List<System.Linq.Expressions.Expression<Func<object>>> columnsToUpdate = ExpressionList.NewList(
                            () => movimentacao.Id,
                            () => movimentacao.Tesouraria,
                            () => movimentacao.CentroCusto,
                            () => movimentacao.Data,
                            () => movimentacao.NumeroDocumento,
                            () => movimentacao.Observacao
                            );
                        // Reads the payment and receipt ids separately because they are not in
                        // columnsToUpdate. IsInclusaoManual needs them to decide whether credit
                        // and debit may be written.
                        TesourariaMovimentacaoEspecieVO movimentacaoOrigem = new TesourariaMovimentacaoEspecieVO();
                        movimentacaoOrigem = EntityUtils.GetEntityByCriteria(movimentacaoOrigem,
                            ExpressionList.New(
                                () => movimentacaoOrigem.Id,
                                () => movimentacaoOrigem.OperacaoPagamento.Id,
                                () => movimentacaoOrigem.OperacaoRecebimento.Id
                            ),
                            DetachedCriteria.NewFromKeys(movimentacaoOrigem, PrimaryKey));
                        bool isInclusaoManual = IsInclusaoManual(movimentacaoOrigem);
                        if (isInclusaoManual)
                        {
                            // For non-manual movements credit and debit stay out of the list, so
                            // Save does not write them even though the form holds values.
                            columnsToUpdate.Add(() => movimentacao.Credito);
                            columnsToUpdate.Add(() => movimentacao.Debito);
                        }

                        movimentacao = EntityUtils.GetEntityByCriteria(movimentacao,
                            columnsToUpdate,
                            DetachedCriteria.NewFromKeys(movimentacao, PrimaryKey));

                        if (isInclusaoManual)
                        {
                            movimentacao.Credito = this.txtCredito.GetDecimalValue();
                            movimentacao.Debito = this.txtDebito.GetDecimalValue();
                        }

                        if (PreferenciaUsuarioFinanceiroBusiness.IsEditarTesourariaNaMovimentacao(PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                        {
                            // The casts to object make this a reference comparison. The lookup
                            // returns its own instance, so a loaded treasury counts as different
                            // unless it is that very object.
                            if ((object)movimentacao.Tesouraria != (object)tesouraria)
                            {
                                movimentacao.Tesouraria = tesouraria;
                                columnsToUpdate.Add(() => movimentacao.Tesouraria);
                            }
                        }

                        // The date comes from the date box's DateTime value, not from its text.
                        movimentacao.Data = ConvertibleUtils.ToDateTime(this.txtData.GetDateTime());

                        movimentacao.CentroCusto = centroCusto;
                        movimentacao.NumeroDocumento = this.txtNumeroDocumento.Text;
                        movimentacao.Observacao = this.txtObservacao.Text;
                        movimentacao.UsuarioAlteracao = usuarioLogado;
                        // Audit fields use the server's local time and the logged user. They are
                        // added to the column list below so Save writes them.
                        movimentacao.DataHoraAlteracao = DateTime.Now;

                        columnsToUpdate.Add(() => movimentacao.UsuarioAlteracao);
                        columnsToUpdate.Add(() => movimentacao.DataHoraAlteracao);

                        // Only the columns in the list are saved, so fields left out keep their
                        // stored values.
                        entityManager.Save(movimentacao, columnsToUpdate.ToArray());

                        entityManager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Edição realizada com sucesso.");
                        // Closes the tab that opened this page, using the id read from TabId.
                        ControlUtils.Call(PelnoDex.Web.Gui.Controls.CadastroUtils.GetCloseTabPanelScript(this.Page, TabPanelId, true));
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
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
        /// Ajusta o tamanho máximo dos campos de texto de acordo com os atributos da entidade.
        /// </summary>
        public void SetControlsMaxLength()
        {
            // Each limit comes from the StringMaxSize of the entity's column attribute, so
            // changing a column's declared length changes the matching field's limit.
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
            this.txtHora.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Hora).StringMaxSize;
            this.txtCredito.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtDebito.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Debito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }

        /// <summary>
        /// Retorna true se a movimentacao for uma inclusao manual
        /// </summary>
        /// <param name="movimentacao"></param>
        /// <returns></returns>
        private bool IsInclusaoManual(TesourariaMovimentacaoEspecieVO movimentacao)
        {
            // Manual means neither a payment nor a receipt operation is linked. Example:
            // OperacaoPagamento set gives false; both null gives true. Callers load both operation
            // ids first, since only these references are checked.
            if (movimentacao.OperacaoPagamento == null && movimentacao.OperacaoRecebimento == null)
            {
                return true;
            }
            return false;
        }
    }
}
