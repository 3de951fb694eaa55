/*
 * Shows and edits one change request (SolicitacaoMudancaVO). Its encrypted key, its operation type
 * and the tab id arrive in the query string. Page_Load decodes them into page properties on every
 * request and wires the search fields. On the first request only, it loads the record into the
 * form, locks the form in Detalhar mode and saves IsModificada as false. btnConfirmar_Click reads
 * the form back and, in one transaction, saves the edited fields and notifies users. Two grids
 * list history and priority changes filtered by PrimaryKey, and the attachment button and history
 * menu open upload pages in a tab addressed through TabId.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Operacoes.Dev
{
    /// <summary>
    /// Each override below calls the WPGenerica base method first, so the base setup has run before
    /// this page adds its own.
    /// </summary>
    public class FrmSolicitacaoMudancaOperacao : WPGenerica
    {
        /// <summary>
        /// These fields are filled by ASP.NET from the markup controls with the same IDs, so
        /// renaming a field needs the markup changed too.
        /// </summary>
        protected Ext.Net.Viewport Viewport1;
        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PButton btnExibirAnexos;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected PPanel PPanel4;
        protected Ext.Net.ColumnLayout ColumnLayout1;
        protected PPanel formPanel;
        protected Ext.Net.CompositeField CompositeField4;
        protected PEntitySearchField txtProjeto;
        protected PTextBox txtProjetoDescricao;
        protected Ext.Net.CompositeField CompositeField5;
        protected PEntitySearchField txtPreSolicitacao;
        protected PTextBox txtPreSolicitacaoDescricao;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtUsuarioSolicitante;
        protected PTextBox txtUsuarioSolicitanteDescricao;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected PComboBox cmbTipo;
        protected PComboBox cmbPrioridade;
        protected PComboBox cmbEstado;
        protected PComboBox cmbModulo;
        protected PTextBox txtFuncao;
        protected PDateBox txtDataSolicitacao;
        protected PTimeBox txtHoraSolicitacao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtUsuarioFinalizacao;
        protected PTextBox txtUsuarioFinalizacaoDescricao;
        protected PDateBox txtDataFinalizacao;
        protected PTimeBox txtHoraFinalizacao;
        protected PTextArea txtObservacao;
        protected PTextArea txtObservacaoRelease;
        /// <summary>
        /// Each grid is paired in OnInit with the hidden field that holds its pre-filters.
        /// </summary>
        protected UcGridPanel gridSolicitacaoHistorico;
        protected PHidden gridSolicitacaoHistoricoHiddenPreFilters;
        protected Ext.Net.Menu gridSolicitacaoHistoricoContextMenu;
        protected Ext.Net.MenuItem menuAnexar;
        protected Ext.Net.MenuItem menuExibirAnexos;
        protected UcGridPanel gridSolicitacaoPrioridade;
        protected PHidden gridSolicitacaoPrioridadeHiddenPreFilters;

        /// <summary>
        /// TabId, PrimaryKey and OperacaoTipo are plain properties that Page_Load sets from the
        /// query string on every request. The grid callbacks and click handlers read them after
        /// that load has run.
        /// </summary>
        public string TabId { set; get; }
        public string PrimaryKey { set; get; }
        public OperacaoTipoEnum OperacaoTipo { set; get; }

        /// <summary>
        /// Wires both grids to their setup callbacks, and wires the attachment handlers only when
        /// the page was opened with a TabId.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // PrepareGrid defines the entity, order and columns, and PrepareGridFilters adds the
            // pre-filters that restrict rows to this request.
            this.gridSolicitacaoHistorico.PrepareGrid += new ConsultaEventHandler(this.gridSolicitacaoHistorico_PrepareGrid);
            this.gridSolicitacaoHistorico.PrepareGridFilters += new System.Action(this.gridSolicitacaoHistorico_PrepareGridFilters);
            this.gridSolicitacaoHistorico.HiddenPreFilters = this.gridSolicitacaoHistoricoHiddenPreFilters;
            this.gridSolicitacaoHistorico.HasPageId = false;

            this.gridSolicitacaoPrioridade.PrepareGrid += new ConsultaEventHandler(this.gridSolicitacaoPrioridade_PrepareGrid);
            this.gridSolicitacaoPrioridade.PrepareGridFilters += new System.Action(this.gridSolicitacaoPrioridade_PrepareGridFilters);
            this.gridSolicitacaoPrioridade.HiddenPreFilters = this.gridSolicitacaoPrioridadeHiddenPreFilters;
            this.gridSolicitacaoPrioridade.HasPageId = false;

            // The TabId property is not set until Page_Load, so Init reads the query string
            // directly. Without a TabId, only the "Exibir Arquivos" menu item is hidden, and no
            // button or menu handler is attached.
            if (this.Request.QueryString["TabId"] != null)
            {
                this.btnExibirAnexos.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnExibirAnexos_Click);
                this.menuAnexar.ID = "menuAnexar";
                this.menuAnexar.Text = "Anexar Arquivos";
                this.menuAnexar.IconCls = "css-class-icon-anexar";
                this.menuAnexar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuAnexar_DirectClick);

                this.menuExibirAnexos.ID = "menuExibirAnexos";
                this.menuExibirAnexos.Text = "Exibir Arquivos";
                this.menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                this.menuExibirAnexos.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuExibirAnexos_DirectClick);
            }
            else
                this.menuExibirAnexos.Visible = false;
        }

        /// <summary>
        /// Opens the upload-return page for the attachments of the request itself, in a tab of the
        /// parent referenced by TabId.
        /// </summary>
        private void btnExibirAnexos_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();
                // Only the operation Id and its company Id are loaded, which is all the URL needs.
                solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca,
                    ExpressionList.New(() => solicitacaoMudanca.Operacao.Id,
                                       () => solicitacaoMudanca.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.PrimaryKey));

                // The page is looked up in the page repository so that its Id can be passed as
                // PageId.
                PageVO pageVO = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                // The key and tag are encrypted before they go into the URL. The tag is the text
                // "solicitação de mudança " followed by FormatInteger of the request Id.
                var url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}"
                    , EncryptUtils.Encrypt((solicitacaoMudanca.Operacao as PelnoDexEntity).PrimaryKey)
                    , pageVO.Id
                    , EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(solicitacaoMudanca.Id)));

                ControlUtils.ShowTabCadOperacao(this.GetParentTabReference(), null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as btnExibirAnexos_Click, but for the history row selected in the grid
        /// rather than for the request.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = this.gridSolicitacaoHistorico.RowSelecionModel;

                // A SelectedIndex below zero means no row is selected. The handler stops here,
                // before GetSelectedEntity is called.
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                SolicitacaoMudancaHistoricoVO solicitacaoHistorico = new SolicitacaoMudancaHistoricoVO();

                // Reads only the request Id, the operation Id and the operation company Id of the
                // selected history row.
                solicitacaoHistorico = this.gridSolicitacaoHistorico.GetSelectedEntity<SolicitacaoMudancaHistoricoVO>(ExpressionList.New(
                    () => solicitacaoHistorico.Solicitacao.Id,
                    () => solicitacaoHistorico.Operacao.Id,
                    () => solicitacaoHistorico.Operacao.Empresa.Id));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // PreencherOperacao receives the logged company and user together with the history
                // row before the row's Operacao key is read. The tag then uses the history row's
                // Id, not the request Id.
                SolicitacaoMudancaBusiness.PreencherOperacao(empresa, usuario, solicitacaoHistorico);

                PageVO pageVO = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                var url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}"
                    , EncryptUtils.Encrypt((solicitacaoHistorico.Operacao as PelnoDexEntity).PrimaryKey)
                    , pageVO.Id
                    , EncryptUtils.Encrypt("solicitação de mudança " + FormaterUtils.FormatInteger(solicitacaoHistorico.Id)));

                ControlUtils.ShowTabCadOperacao(this.GetParentTabReference(), null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the plain upload page for the selected history row's operation. Unlike the display
        /// handlers, its URL carries only cOperacao, with no PageId or tag.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {

            try
            {
                var selectionModel = this.gridSolicitacaoHistorico.RowSelecionModel;

                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                SolicitacaoMudancaHistoricoVO solicitacaoHistorico = new SolicitacaoMudancaHistoricoVO();

                solicitacaoHistorico = this.gridSolicitacaoHistorico.GetSelectedEntity<SolicitacaoMudancaHistoricoVO>(ExpressionList.New(
                    () => solicitacaoHistorico.Solicitacao.Id,
                    () => solicitacaoHistorico.Operacao.Id,
                    () => solicitacaoHistorico.Operacao.Empresa.Id));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                SolicitacaoMudancaBusiness.PreencherOperacao(empresa, usuario, solicitacaoHistorico);

                var url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}"
                    , EncryptUtils.Encrypt((solicitacaoHistorico.Operacao as PelnoDexEntity).PrimaryKey));

                ControlUtils.ShowTabCadOperacao(this.GetParentTabReference(), null, "Anexar Arquivo", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs on every request. It decodes the query string, wires the search fields, and on the
        /// first request fills the form from the stored request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The base load runs first, before any query-string value is read.
                base.Page_Load(sender, e);
                this.TabId = Request.QueryString["TabId"];
                // PrimaryKey stays in its decrypted form, and the grids, buttons and menus all use
                // this value.
                this.PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                // The value is decrypted, turned into an integer and mapped onto OperacaoTipoEnum.
                // Detalhar later switches the form to read-only.
                this.OperacaoTipo = EnumUtils.GetEnumByValue<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]).ToInteger());
                // Appends the destroy-parent script to the Voltar client click handler, so the
                // button closes the hosting container.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // At first this instance only serves as the target of the SetDataColumn
                // expressions. On the first request it is replaced by the loaded record.
                SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();

                // Handlers attached in code must be attached again on every request for direct
                // events to reach them, so this wiring sits outside the IsPostBack check.
                this.txtProjeto.SetDataColumn(() => solicitacaoMudanca.Projeto);
                this.txtProjeto.DefaultTextControl = this.txtProjetoDescricao;
                this.txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";
                this.txtProjeto.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtProjeto.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtPreSolicitacao.SetDataColumn(() => solicitacaoMudanca.PreSolicitacao);
                this.txtPreSolicitacao.DefaultTextControl = this.txtPreSolicitacaoDescricao;
                this.txtPreSolicitacao.ConsultaUrl = "~/Consultas/Dev/FrmConsulta_PreSolicitacaoMudanca.aspx";
                this.txtPreSolicitacao.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtPreSolicitacao.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCliente.SetDataColumn(() => solicitacaoMudanca.Cliente);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                this.txtCliente.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCliente.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtUsuarioSolicitante.SetDataColumn(() => solicitacaoMudanca.UsuarioSolicitacao);
                this.txtUsuarioSolicitante.DefaultTextControl = this.txtUsuarioSolicitanteDescricao;
                this.txtUsuarioSolicitante.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                this.txtUsuarioSolicitante.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtUsuarioSolicitante.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtUsuarioFinalizacao.SetDataColumn(() => solicitacaoMudanca.UsuarioFinalizacao);
                this.txtUsuarioFinalizacao.DefaultTextControl = this.txtUsuarioFinalizacaoDescricao;
                this.txtUsuarioFinalizacao.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                this.txtUsuarioFinalizacao.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtUsuarioFinalizacao.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Filling the combos and loading the record happen only on the first request, so
                // values the user changes survive later direct events.
                if (!IsPostBack)
                {
                    this.txtObservacaoRelease.SetIsEnterTab(false);
                    this.cmbTipo.FillFromEnum<SolicitacaoMudancaTipoEnum>();
                    this.cmbEstado.FillFromEnum<SolicitacaoMudancaEstadoEnum>();
                    this.cmbPrioridade.FillFromEnum<SolicitacaoMudancaPrioridadeEnum>();

                    // "Outros" is added first with value "0", followed by one item per module. For
                    // example, a module with Id 5 gets the text FormatInteger(5) + " - " + its
                    // description, and FormatInteger(5) as its value.
                    this.cmbModulo.Items.Add(new Ext.Net.ListItem("Outros", "0"));

                    foreach (KeyValuePair<string, ModuloVO> modulo in Repository.Modulos)
                        this.cmbModulo.Items.Add(new Ext.Net.ListItem(FormaterUtils.FormatInteger(modulo.Value.Id) + " - " + modulo.Value.Descricao, FormaterUtils.FormatInteger(modulo.Value.Id)));

                    // Loads the whole request plus the listed fields of its related entities, so
                    // that the search fields can show descriptions.
                    solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca,
                        ExpressionList.New(
                            () => solicitacaoMudanca,
                            () => solicitacaoMudanca.PrimeiroAnexo,
                            () => solicitacaoMudanca.PreSolicitacao.Id,
                            () => solicitacaoMudanca.PreSolicitacao.Estado,
                            () => solicitacaoMudanca.PreSolicitacao.Observacao,
                            () => solicitacaoMudanca.Cliente.Id,
                            () => solicitacaoMudanca.Cliente.Pessoa.NomeRazao,
                            () => solicitacaoMudanca.Projeto.Id,
                            () => solicitacaoMudanca.Projeto.Nome,
                            () => solicitacaoMudanca.UsuarioSolicitacao.Id,
                            () => solicitacaoMudanca.UsuarioSolicitacao.Nome,
                            () => solicitacaoMudanca.UsuarioFinalizacao.Id,
                            () => solicitacaoMudanca.UsuarioFinalizacao.Nome,
                            () => solicitacaoMudanca.Modulo,
                            () => solicitacaoMudanca.Funcao,
                            () => solicitacaoMudanca.Observacao,
                            () => solicitacaoMudanca.ObservacaoRelease),
                        DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.PrimaryKey));

                    //viabiliza a tela para exibição de anexos caso tenha, se não oculta
                    if (solicitacaoMudanca.PrimeiroAnexo == null)
                        this.btnExibirAnexos.Visible = false;

                    // Reference fields are set through SearchEntity. The combos receive the
                    // integer value of each enum and fire their select handlers.
                    this.txtProjeto.SearchEntity(solicitacaoMudanca.Projeto);
                    this.txtPreSolicitacao.SearchEntity(solicitacaoMudanca.PreSolicitacao);
                    this.txtCliente.SearchEntity(solicitacaoMudanca.Cliente);
                    this.cmbTipo.SetValueAndFireSelect((int)solicitacaoMudanca.Tipo);
                    this.cmbPrioridade.SetValueAndFireSelect((int)solicitacaoMudanca.Prioridade);
                    this.cmbEstado.SetValueAndFireSelect((int)solicitacaoMudanca.Estado);
                    // The module is formatted the same way as the item values, so a stored Modulo
                    // of 0 selects "Outros".
                    this.cmbModulo.SetValueAndFireSelect(FormaterUtils.FormatInteger(solicitacaoMudanca.Modulo));
                    this.txtFuncao.SetTextValue(solicitacaoMudanca.Funcao);
                    this.txtUsuarioSolicitante.SearchEntity(solicitacaoMudanca.UsuarioSolicitacao);
                    this.txtDataSolicitacao.SetTextValue(solicitacaoMudanca.DataSolicitacao);
                    this.txtHoraSolicitacao.SelectedTime = solicitacaoMudanca.HoraSolicitacao;
                    this.txtUsuarioFinalizacao.SearchEntity(solicitacaoMudanca.UsuarioFinalizacao);
                    this.txtDataFinalizacao.SetTextValue(solicitacaoMudanca.DataFinalizacao);
                    this.txtHoraFinalizacao.Value = solicitacaoMudanca.HoraFinalizacao;
                    this.txtObservacao.SetTextValue(solicitacaoMudanca.Observacao);
                    this.txtObservacaoRelease.SetTextValue(solicitacaoMudanca.ObservacaoRelease);

                    this.txtProjeto.Focus();

                    // In Detalhar mode the confirm button is hidden and the listed controls are
                    // disabled. Pre-request, client, module and function are not in the list.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.btnConfirmar.Visible = false;
                        this.txtProjeto.Disabled = true;
                        this.cmbTipo.Disabled = true;
                        this.cmbPrioridade.Disabled = true;
                        this.cmbEstado.Disabled = true;
                        this.txtUsuarioSolicitante.Disabled = true;
                        this.txtDataSolicitacao.Disabled = true;
                        this.txtHoraSolicitacao.Disabled = true;
                        this.txtUsuarioFinalizacao.Disabled = true;
                        this.txtDataFinalizacao.Disabled = true;
                        this.txtHoraFinalizacao.Disabled = true;
                        this.txtObservacao.Disabled = true;
                        this.txtObservacaoRelease.Disabled = true;
                    }

                    // Only IsModificada is written, set to false, through SaveSingleOperation,
                    // outside any transaction. This happens every time the form first loads, in
                    // either mode.
                    solicitacaoMudanca.IsModificada = false;

                    EntityUtils.SaveSingleOperation(solicitacaoMudanca,
                        () => solicitacaoMudanca.IsModificada);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the form back into the stored request and saves it. Errors from validation or from
        /// the transaction reach the outer catch and are shown in a message box.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ProjetoVO projeto = new ProjetoVO();

                projeto = this.txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New(
                    () => projeto.Id));

                // A project is the only required field. The exception is thrown before any
                // transaction is opened, so there is nothing to roll back.
                if (projeto == null)
                {
                    this.txtProjeto.Focus();
                    throw new Exception("Escolha um projeto.");
                }


                // The client and the pre-request are not checked, so whatever GetEntity returns,
                // including nothing, is assigned to the request as it is.
                ClienteVO cliente = new ClienteVO();

                cliente = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(
                    () => cliente.Id,
                    () => cliente.Pessoa.NomeRazao));


                PreSolicitacaoMudancaVO preSolicitacao = new PreSolicitacaoMudancaVO();

                preSolicitacao = this.txtPreSolicitacao.GetEntity<PreSolicitacaoMudancaVO>(ExpressionList.New(
                    () => preSolicitacao.Id));

                // If a step fails, the inner catch rolls back and rethrows. The using block then
                // disposes the manager, and the outer catch shows the message.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    try
                    {
                        manager.BeginTransaction();

                        SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();
                        // Only the Id is loaded by PrimaryKey, because Save below writes just the
                        // properties listed in it.
                        solicitacaoMudanca = EntityUtils.GetEntityByCriteria(solicitacaoMudanca,
                            ExpressionList.New(() => solicitacaoMudanca.Id),
                            DetachedCriteria.NewFromKeys(solicitacaoMudanca, this.PrimaryKey));

                        solicitacaoMudanca.Cliente = cliente;
                        solicitacaoMudanca.Projeto = projeto;
                        solicitacaoMudanca.PreSolicitacao = preSolicitacao;
                        solicitacaoMudanca.Observacao = this.txtObservacao.Text;
                        solicitacaoMudanca.ObservacaoRelease = this.txtObservacaoRelease.Text;
                        solicitacaoMudanca.Tipo = this.cmbTipo.GetValue<SolicitacaoMudancaTipoEnum>();
                        solicitacaoMudanca.Prioridade = this.cmbPrioridade.GetValue<SolicitacaoMudancaPrioridadeEnum>();
                        // The selected module value is parsed as a double. For example, "0" for
                        // "Outros" is stored as 0.
                        solicitacaoMudanca.Modulo = this.cmbModulo.SelectedItem.Value.ToDouble();
                        solicitacaoMudanca.Funcao = this.txtFuncao.Text;

                        // Only these properties are saved. State, dates and the requesting and
                        // finishing users are not written here.
                        manager.Save(solicitacaoMudanca,
                            () => solicitacaoMudanca.Cliente,
                            () => solicitacaoMudanca.Projeto,
                            () => solicitacaoMudanca.PreSolicitacao,
                            () => solicitacaoMudanca.Tipo,
                            () => solicitacaoMudanca.Prioridade,
                            () => solicitacaoMudanca.Observacao,
                            () => solicitacaoMudanca.ObservacaoRelease,
                            () => solicitacaoMudanca.Modulo,
                            () => solicitacaoMudanca.Funcao);

                        UsuarioVO usuario = new UsuarioVO();
                        // Copies the name of the logged user into a UsuarioVO, which is passed on
                        // to the notification.
                        usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page),
                            ExpressionList.New(() => usuario.Nome));

                        // The notification receives the same manager, so any work it does through
                        // that manager is part of this transaction.
                        SolicitacaoMudancaBusiness.NotificarUsuariosAlteracao(manager, usuario, solicitacaoMudanca, 357);

                        manager.CommitTransaction();

                        // After the commit, the user sees a confirmation and the same
                        // destroy-parent script that Voltar uses is run.
                        ControlUtils.ShowMessageBox("Solicitação de mudança alterada.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Limits the history grid to rows whose request Id matches this page's record.
        /// </summary>
        private void gridSolicitacaoHistorico_PrepareGridFilters()
        {
            SolicitacaoMudancaHistoricoVO entityInstance = new SolicitacaoMudancaHistoricoVO();

            SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();
            // SetPrimaryKey on a throwaway instance turns the decrypted key into the Id value used
            // by the filter.
            solicitacaoMudanca.SetPrimaryKey(this.PrimaryKey);
            this.gridSolicitacaoHistorico.AddPreFilter(() => entityInstance.Solicitacao.Id, solicitacaoMudanca.Id, true);
        }

        /// <summary>
        /// Defines the history grid: its entity type, ordering by Id, automatic loading, and one
        /// column per displayed field.
        /// </summary>
        private void gridSolicitacaoHistorico_PrepareGrid(ConsultaEventArgs args)
        {
            SolicitacaoMudancaHistoricoVO entityInstance = new SolicitacaoMudancaHistoricoVO();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.PagingToolbar.HideRefresh = false;

            // Narrow, fixed column showing a camera icon when the row has a first attachment, and
            // nothing when the value is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
                }, null);

            // EstadoNovo is shown through EnumRenderer instead of as its raw value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.EstadoNovo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Estado",
                    Width = 20,
                    Renderer = new EnumRenderer()
                }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Usuario.Nome,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Usuario",
                    Width = 20
                }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.DataHora,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Data",
                    Width = 20,
                    Renderer = new DateTimeRenderer()
                }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.DataPrevisao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Previsão",
                    Width = 20,
                    Renderer = new DateRenderer()
                }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Observacao,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Observação",
                    Width = 30
                }, null);
        }

        /// <summary>
        /// Limits the priority grid to this request and to rows whose IsManipulada equals true.
        /// </summary>
        private void gridSolicitacaoPrioridade_PrepareGridFilters()
        {
            SolicitacaoMudancaPrioridadeVO entityInstance = new SolicitacaoMudancaPrioridadeVO();

            SolicitacaoMudancaVO solicitacaoMudanca = new SolicitacaoMudancaVO();
            solicitacaoMudanca.SetPrimaryKey(this.PrimaryKey);

            this.gridSolicitacaoPrioridade.AddPreFilter(() => entityInstance.Solicitacao.Id, solicitacaoMudanca.Id, true);
            this.gridSolicitacaoPrioridade.AddPreFilter(() => entityInstance.IsManipulada, true, true);
        }

        /// <summary>
        /// Defines the priority grid. The user and date come from the linked
        /// SolicitacaoMudancaAlteracaoPrioridade record of each row.
        /// </summary>
        private void gridSolicitacaoPrioridade_PrepareGrid(ConsultaEventArgs args)
        {
            SolicitacaoMudancaPrioridadeVO entityInstance = new SolicitacaoMudancaPrioridadeVO();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.PagingToolbar.HideRefresh = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.PrioridadeOrdemNova,
                new ColumnMetaData
                {
                    Header = "Prioridade",
                    Width = 20
                }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.SolicitacaoMudancaAlteracaoPrioridade.Usuario.Nome,
                new ColumnMetaData
                {
                    Header = "Usuario",
                    Width = 40
                }, null);

            // Only this column sets Sortable, and it sets it to true. The other two keep the
            // ColumnMetaData default.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.SolicitacaoMudancaAlteracaoPrioridade.DataHora,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Data",
                    Width = 40,
                    Renderer = new DateTimeRenderer()
                }, null);
        }

        /// <summary>
        /// Builds the JavaScript expression that names this page's tab in its parent.
        /// JavaScriptStringEncode adds the quotes, so a TabId of tab1 gives parent["tab1"] and a
        /// null TabId gives parent[""].
        /// </summary>
        private string GetParentTabReference()
        {
            return "parent[" + HttpUtility.JavaScriptStringEncode(this.TabId ?? string.Empty, true) + "]";
        }

        /// <summary>
        /// Hides the base Master with a typed version. The cast throws InvalidCastException if the
        /// master page is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
