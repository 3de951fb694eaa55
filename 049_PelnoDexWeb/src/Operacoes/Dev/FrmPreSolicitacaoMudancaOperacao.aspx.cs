/*
 * Code-behind for a form that creates, edits or shows one pre-request for change, plus a grid of
 * that record's history. OnInit wires the history grid's callbacks and, when the query string has
 * a TabId, the attachment menu and button handlers. Page_Load reads TabId, the encrypted
 * OperacaoTipo and the optional encrypted PrimaryKey, binds the lookup fields, and on the first
 * request fills the combos and loads the record. btnConfirmar_Click saves inside one transaction,
 * creating an Operacao first for a new record. The handlers read the properties set in Page_Load,
 * so they rely on it having run earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using Ext.Net;
using FastReport;
using FastReport.Web;
using FastReport.Export.Pdf;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Core;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmPreSolicitacaoMudancaOperacao : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Parent tab identifier copied raw from the query string in Page_Load. The attachment
        /// handlers prefix it with "parent." to open a new tab in the parent container.
        /// </summary>
        public String TabId
        {
            get;
            set;
        }
        /// <summary>
        /// Decrypted key of the record being edited or shown. It is null or empty when a new record
        /// is being created, and every insert-versus-update branch on this page tests that.
        /// </summary>
        public String PrimaryKey
        {
            get;
            set;
        }
        /// <summary>
        /// Decrypted from the query string on each load. Only Detalhar is checked here: it switches
        /// the form to read-only viewing.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo
        {
            get;
            set;
        }
        #endregion Propriedades


        #region Page Methods

        /// <summary>
        /// Método que os parâmetros necessários e realiza as primeiras configurações necessárias na tela.
        /// </summary>
        /// <param name="e">Evento com os argumentos de inicialização da página.</param>
        protected override void OnInit(EventArgs e)
        {
            // The base initialization runs before the grid is configured, and the grid callbacks
            // are attached here so they exist before the grid prepares itself later in the
            // lifecycle.
            base.OnInit(e);
            this.gridPreSolicitacaoHistorico.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridPreSolicitacaoHistorico_PrepareGrid);
            this.gridPreSolicitacaoHistorico.PrepareGridFilters += new Action(this.gridPreSolicitacaoHistorico_PrepareGridFilters);
            // The hidden field is handed to the grid as its store for pre-filters, the ones added
            // in gridPreSolicitacaoHistorico_PrepareGridFilters.
            this.gridPreSolicitacaoHistorico.HiddenPreFilters = this.gridPreSolicitacaoHistoricoHiddenPreFilters;
            this.gridPreSolicitacaoHistorico.HasPageId = false;

            // The query string is read directly because the TabId property is only filled later,
            // in Page_Load. Without a tab to open into, the attachment handlers are left unwired.
            if (this.Request.QueryString["TabId"] != null)
            {
                // This button stays hidden until Page_Load finds that the loaded record has a
                // first attachment.
                this.btnExibirAnexos.DirectClick += btnExibirAnexos_Click;
                this.menuAnexar.ID = "menuAnexar";
                this.menuAnexar.Text = "Anexar Arquivos";
                this.menuAnexar.IconCls = "css-class-icon-anexar";
                this.menuAnexar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuAnexar_DirectClick);
                this.menuExibirAnexos.ID = "menuExibirAnexos";
                this.menuExibirAnexos.Text = "Exibir Arquivos";
                this.menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
                this.menuExibirAnexos.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuExibirAnexos_DirectClick);
            }
            else
            {
                // Without a parent tab, the menu item that shows files is hidden, because its
                // handler could not open a tab.
                this.menuExibirAnexos.Visible = false;
            }
        }

        /// <summary>
        /// Opens the upload-return page for the record being edited in a new parent tab. The
        /// operation key and a tag built from the record Id are encrypted into the URL. Any
        /// failure, such as an empty PrimaryKey, ends in an application error message.
        /// </summary>
        private void btnExibirAnexos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PreSolicitacaoMudancaVO prePreSolicitacaoMudanca = new PreSolicitacaoMudancaVO();
                // Only the record Id, the operation Id and its company Id are loaded, which is all
                // the upload page's key and tag need.
                prePreSolicitacaoMudanca = EntityUtils.GetEntityByCriteria<PreSolicitacaoMudancaVO>(prePreSolicitacaoMudanca, ExpressionList.New(() => prePreSolicitacaoMudanca.Id, () => prePreSolicitacaoMudanca.Operacao.Id, () => prePreSolicitacaoMudanca.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys<PreSolicitacaoMudancaVO>(prePreSolicitacaoMudanca, this.PrimaryKey));

                // The page registry is looked up by its virtual path to obtain the PageId that the
                // target page expects in its query string.
                PageVO page = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                String url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                    EncryptUtils.Encrypt(prePreSolicitacaoMudanca.Operacao.PrimaryKey),
                    page.Id,
                    EncryptUtils.Encrypt("solicitação de mudança " + prePreSolicitacaoMudanca.Id.FormatInteger()));

                // The last argument and the null second argument are passed through to
                // ShowTabCadOperacao unchanged, in the same way as the other attachment handlers.
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the files of the history row selected in the grid, in the same way as
        /// btnExibirAnexos_Click, but for that row's operation.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel smSelecionados = this.gridPreSolicitacaoHistorico.RowSelecionModel;
                // SelectedIndex is negative when no row is selected, so the user is told to pick
                // one and nothing opens.
                if (smSelecionados.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PreSolicitacaoMudancaHistoricoVO prePreSolicitacaoHistorico = new PreSolicitacaoMudancaHistoricoVO();
                // Only the parent record Id, the operation Id and its company Id are read from the
                // selected row.
                prePreSolicitacaoHistorico = this.gridPreSolicitacaoHistorico.
                    GetSelectedEntity<PreSolicitacaoMudancaHistoricoVO>(ExpressionList.New(
                    () => prePreSolicitacaoHistorico.PreSolicitacao.Id,
                    () => prePreSolicitacaoHistorico.Operacao.Id,
                    () => prePreSolicitacaoHistorico.Operacao.Empresa.Id));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // The logged company and user are passed with the history entity before its
                // Operacao.PrimaryKey is read for the URL.
                PreSolicitacaoMudancaBusiness.PreencherOperacao(empresa, usuario, prePreSolicitacaoHistorico);

                PageVO page = Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
                String url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                    EncryptUtils.Encrypt(prePreSolicitacaoHistorico.Operacao.PrimaryKey),
                    page.Id,
                    EncryptUtils.Encrypt("solicitação de mudança " + prePreSolicitacaoHistorico.Id.FormatInteger()));

                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Exibir Arquivos", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the upload page in a new parent tab so that files can be attached to the selected
        /// history row's operation. Unlike the show-files handlers, only the encrypted operation
        /// key is passed.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // This is the same guard as in menuExibirAnexos_DirectClick: a message is shown
                // and the handler returns when no row is selected.
                RowSelectionModel smSelecionados = this.gridPreSolicitacaoHistorico.RowSelecionModel;
                if (smSelecionados.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PreSolicitacaoMudancaHistoricoVO prePreSolicitacaoHistorico = new PreSolicitacaoMudancaHistoricoVO();
                prePreSolicitacaoHistorico = this.gridPreSolicitacaoHistorico.
                    GetSelectedEntity<PreSolicitacaoMudancaHistoricoVO>(ExpressionList.New(
                    () => prePreSolicitacaoHistorico.PreSolicitacao.Id,
                    () => prePreSolicitacaoHistorico.Operacao.Id,
                    () => prePreSolicitacaoHistorico.Operacao.Empresa.Id));

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                PreSolicitacaoMudancaBusiness.PreencherOperacao(empresa, usuario, prePreSolicitacaoHistorico);

                String url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}",
                    EncryptUtils.Encrypt(prePreSolicitacaoHistorico.Operacao.PrimaryKey));

                // The tab title differs from the show-files handlers, and no PageId or tag is sent
                // to FrmUpload.aspx.
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Anexar Arquivo", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento Load da página.
        /// </summary>
        /// <param name="sender">Objeto que disparou o evento.</param>
        /// <param name="e">Argumentos do evento.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The base load runs first. Everything else here sits inside the try, so a failed
                // decrypt or lookup is shown as an application error and does not break the page.
                base.Page_Load(sender, e);

                this.TabId = this.Request.QueryString["TabId"];

                // OperacaoTipo is required: the decrypted text is converted to an integer and
                // mapped to the enum.
                this.OperacaoTipo = EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]).ToInteger().GetEnumByValue<OperacaoTipoEnum>();

                if (this.Request.QueryString["PrimaryKey"] != null)
                {
                    // PrimaryKey stays null when the parameter is absent, which puts the page in
                    // insert mode.
                    this.PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                }

                // Voltar closes the hosting parent control on the client, using the same script
                // that is run after a successful save.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                // This empty instance only serves the expressions below, which name the bound
                // columns. It is replaced by the loaded record in edit mode.
                PreSolicitacaoMudancaVO preSolicitacaoMudanca = new PreSolicitacaoMudancaVO();

                #region PEntitySearchField

                // The lookup fields are bound and their trigger and special-key events are
                // attached on every request, postbacks included, outside the IsPostBack block.
                this.txtProjeto.SetDataColumn(() => preSolicitacaoMudanca.Projeto);
                this.txtProjeto.DefaultTextControl = this.txtProjetoDescricao;
                this.txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";
                this.txtProjeto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtProjeto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                this.txtCliente.SetDataColumn(() => preSolicitacaoMudanca.Cliente);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                this.txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // The requester is bound to the operation's user, the one who created the record.
                // On insert it is not read back from this field.
                this.txtUsuarioSolicitante.SetDataColumn(() => preSolicitacaoMudanca.Operacao.Usuario);
                this.txtUsuarioSolicitante.DefaultTextControl = this.txtUsuarioSolicitanteDescricao;
                this.txtUsuarioSolicitante.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                this.txtUsuarioSolicitante.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtUsuarioSolicitante.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                #endregion PEntitySearchField

                if (!IsPostBack)
                {
                    // The combos are filled only on the first request. Tipo and Estado take their
                    // items from the enum values.
                    this.cmbTipo.FillFromEnum<PreSolicitacaoMudancaTipoEnum>();
                    this.cmbEstado.FillFromEnum<PreSolicitacaoMudancaEstadoEnum>();

                    // Module value "0" labelled Outros comes first. The items that follow are
                    // built from the repository modules, each with its Id formatted by
                    // FormatInteger as the value and "Id - Descricao" as the text.
                    this.cmbModulo.Items.Add(new Ext.Net.ListItem("Outros", "0"));
                    foreach (KeyValuePair<String, ModuloVO> tempModulo in Repository.Modulos)
                    {
                        this.cmbModulo.Items.Add(new Ext.Net.ListItem(tempModulo.Value.Id.FormatInteger() + " - " + tempModulo.Value.Descricao, tempModulo.Value.Id.FormatInteger()));
                    }

                    // Edit or view mode: the record is loaded with its client, project, operation
                    // and user fields, and the controls are filled from it.
                    if (!StringUtils.IsEmpty(this.PrimaryKey)) // Alterar
                    {
                        preSolicitacaoMudanca = EntityUtils.GetEntityByCriteria<PreSolicitacaoMudancaVO>(preSolicitacaoMudanca, ExpressionList.New(
                            () => preSolicitacaoMudanca, () => preSolicitacaoMudanca.PrimeiroAnexo,
                            () => preSolicitacaoMudanca.Cliente.Id, () => preSolicitacaoMudanca.Cliente.Pessoa.NomeRazao,
                            () => preSolicitacaoMudanca.Projeto.Id, () => preSolicitacaoMudanca.Projeto.Nome,
                            () => preSolicitacaoMudanca.Operacao.Id, () => preSolicitacaoMudanca.Operacao.Empresa.Id,
                            () => preSolicitacaoMudanca.Operacao.Usuario.Id, () => preSolicitacaoMudanca.Operacao.Usuario.Nome,
                            () => preSolicitacaoMudanca.Operacao.Data, () => preSolicitacaoMudanca.Operacao.Hora,
                            () => preSolicitacaoMudanca.Modulo, () => preSolicitacaoMudanca.Funcao,
                            () => preSolicitacaoMudanca.Estado, () => preSolicitacaoMudanca.Observacao
                        ), DetachedCriteria.NewFromKeys<PreSolicitacaoMudancaVO>(preSolicitacaoMudanca, this.PrimaryKey));

                        // The show-files button is only revealed when the record has a first
                        // attachment.
                        if (preSolicitacaoMudanca.PrimeiroAnexo != null)
                        {
                            this.btnExibirAnexos.Visible = true;
                        }

                        this.txtProjeto.SearchEntity(preSolicitacaoMudanca.Projeto);
                        this.txtCliente.SearchEntity(preSolicitacaoMudanca.Cliente);

                        // The enum values are cast to Int32 because the combo items were created
                        // from those numeric values.
                        this.cmbTipo.SetValueAndFireSelect((Int32)preSolicitacaoMudanca.Tipo);
                        this.cmbEstado.SetValueAndFireSelect((Int32)preSolicitacaoMudanca.Estado);
                        // Modulo is formatted with FormatInteger so that it matches the combo item
                        // values built in the loop above. A stored 0 selects Outros.
                        this.cmbModulo.SetValueAndFireSelect(preSolicitacaoMudanca.Modulo.FormatInteger());
                        this.txtFuncao.SetTextValue(preSolicitacaoMudanca.Funcao, false);

                        this.txtUsuarioSolicitante.SearchEntity(preSolicitacaoMudanca.Operacao.Usuario);
                        this.txtDataPreSolicitacao.SetTextValue(preSolicitacaoMudanca.Operacao.Data);
                        // The times are assigned directly, while the dates go through
                        // SetTextValue.
                        this.txtHoraPreSolicitacao.SelectedTime = preSolicitacaoMudanca.Operacao.Hora;

                        this.txtDataFinalizacao.SetTextValue(preSolicitacaoMudanca.DataFinalizacao);
                        this.txtHoraFinalizacao.Value = preSolicitacaoMudanca.HoraFinalizacao;

                        this.txtObservacao.SetTextValue(preSolicitacaoMudanca.Observacao);

                        this.txtProjeto.Focus();

                        // Tipo Visualização
                        if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        {
                            this.btnConfirmar.Visible = false;

                            this.txtProjeto.Disabled = true;
                            this.cmbTipo.Disabled = true;
                            this.cmbEstado.Disabled = true;
                            this.txtUsuarioSolicitante.Disabled = true;
                            this.txtDataPreSolicitacao.Disabled = true;
                            this.txtHoraPreSolicitacao.Disabled = true;
                            this.txtDataFinalizacao.Disabled = true;
                            this.txtHoraFinalizacao.Disabled = true;
                            this.txtObservacao.Disabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The fully qualified ControlUtils name resolves to the same class as the short
                // name used elsewhere on this page.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Evento do botão confirmar do cadastro.
        /// </summary>
        /// <param name="sender">Objeto que disparou o evento.</param>
        /// <param name="e">Argumentos do evento.</param>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A project is required: when the lookup yields nothing, focus moves back to it
                // and the exception message reaches the user through the outer catch. The client
                // is read without such a check.
                ProjetoVO projeto = new ProjetoVO();
                projeto = this.txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New(() => projeto.Id, () => projeto.Nome));
                if (projeto == null)
                {
                    this.txtProjeto.Focus();
                    throw new Exception("Escolha um projeto.");
                }

                ClienteVO cliente = new ClienteVO();
                cliente = this.txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => cliente.Id, () => cliente.Pessoa.NomeRazao));

                EmpresaVO empresa = PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = new UsuarioVO();
                // The logged user is reloaded with its Nome, which is used both when generating
                // the operation and when notifying users.
                usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuario.Nome));

                // The operation, the record and the notifications are written through one entity
                // manager and one transaction, so they commit or roll back together.
                using (IEntityManager p_Manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        p_Manager.BeginTransaction();

                        PreSolicitacaoMudancaVO preSolicitacaoMudanca = new PreSolicitacaoMudancaVO();
                        if (!StringUtils.IsEmpty(this.PrimaryKey)) // Alterar
                        {
                            // In edit mode only the Id is loaded. The Save below then writes just
                            // the listed columns, so Estado, Operacao and IsAtiva are left as
                            // stored.
                            preSolicitacaoMudanca = EntityUtils.GetEntityByCriteria<PreSolicitacaoMudancaVO>(preSolicitacaoMudanca, ExpressionList.New(
                                () => preSolicitacaoMudanca.Id), DetachedCriteria.NewFromKeys<PreSolicitacaoMudancaVO>(preSolicitacaoMudanca, this.PrimaryKey));
                        }
                        else // Incluir
                        {
                            // In insert mode a new operation is generated for the logged company
                            // and user and saved first, so the new record can reference it. A new
                            // record starts Pendente and active.
                            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            operacao.Descricao = "Pré-Solicitação";

                            p_Manager.Save(operacao);

                            preSolicitacaoMudanca.Operacao = operacao;
                            preSolicitacaoMudanca.Estado = PreSolicitacaoMudancaEstadoEnum.Pendente;
                            preSolicitacaoMudanca.IsAtiva = true;
                        }

                        preSolicitacaoMudanca.Cliente = cliente;
                        preSolicitacaoMudanca.Projeto = projeto;
                        preSolicitacaoMudanca.Observacao = this.txtObservacao.Text;
                        preSolicitacaoMudanca.Tipo = this.cmbTipo.GetValue<PreSolicitacaoMudancaTipoEnum>();
                        // The module combo value is stored as a number. Picking Outros gives "0",
                        // which is saved as 0.
                        preSolicitacaoMudanca.Modulo = this.cmbModulo.SelectedItem.Value.ToDouble();
                        preSolicitacaoMudanca.Funcao = this.txtFuncao.Text;

                        if (!StringUtils.IsEmpty(this.PrimaryKey))
                        {
                            // The partial save names the columns the form can change in edit mode:
                            // client, project, type, notes, module and function.
                            p_Manager.Save(preSolicitacaoMudanca, () => preSolicitacaoMudanca.Cliente, () => preSolicitacaoMudanca.Projeto,
                                () => preSolicitacaoMudanca.Tipo, () => preSolicitacaoMudanca.Observacao, () => preSolicitacaoMudanca.Modulo,
                                () => preSolicitacaoMudanca.Funcao);
                        }
                        else
                        {
                            p_Manager.Save(preSolicitacaoMudanca);
                        }

                        // The notification runs inside the transaction and before the commit, so
                        // an exception here also discards the save. The literal 357 is passed as
                        // given.
                        PreSolicitacaoMudancaBusiness.NotificarUsuariosAlteracao(p_Manager, usuario, preSolicitacaoMudanca, 357);

                        p_Manager.CommitTransaction();

                        if (!StringUtils.IsEmpty(this.PrimaryKey))
                        {
                            ControlUtils.ShowMessageBox("Pré-Solicitação alterada.");
                        }
                        else
                        {
                            ControlUtils.ShowMessageBox("Pré-Solicitação incluída.");
                        }

                        // After the success message, the same destroy-parent script used by Voltar
                        // closes the form.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }
                    catch
                    {
                        // Any failure rolls the transaction back and is rethrown, so the user sees
                        // it through the outer ShowMessageBox.
                        p_Manager.RollbackTransaction();

                        throw;
                    }
                }                
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Limits the history grid to the rows of the current record. It reads PrimaryKey, so it
        /// gives the right Id only once Page_Load has set it.
        /// </summary>
        private void gridPreSolicitacaoHistorico_PrepareGridFilters()
        {
            PreSolicitacaoMudancaHistoricoVO preSolicitacaoMudancaHistorico = new PreSolicitacaoMudancaHistoricoVO();
            PreSolicitacaoMudancaVO preSolicitacaoMudanca = new PreSolicitacaoMudancaVO();

            if (!StringUtils.IsEmpty(this.PrimaryKey))
            {
                // SetPrimaryKey gives the entity the Id carried by the decrypted key, which is
                // then used as the filter value.
                preSolicitacaoMudanca.SetPrimaryKey(this.PrimaryKey);
            }
            else
            {
                // With no key, for example while creating a record, the filter uses Id 0 and
                // matches only history rows whose parent Id is 0.
                preSolicitacaoMudanca.Id = 0;
            }

            this.gridPreSolicitacaoHistorico.AddPreFilter(() => preSolicitacaoMudancaHistorico.PreSolicitacao.Id, preSolicitacaoMudanca.Id);
        }

        /// <summary>
        /// Configures the history grid: it loads automatically, is typed to the history entity, is
        /// ordered by Id, and shows an attachment icon followed by five unsortable data columns.
        /// </summary>
        private void gridPreSolicitacaoHistorico_PrepareGrid(ConsultaEventArgs args)
        {
            PreSolicitacaoMudancaHistoricoVO preSolicitacaoMudancaHistorico = new PreSolicitacaoMudancaHistoricoVO();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.SearchConfig.EntityInstance = preSolicitacaoMudancaHistorico;
            args.GridPanel.EntityType = preSolicitacaoMudancaHistorico.GetType();
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => preSolicitacaoMudancaHistorico.Id);

            args.GridPanel.PagingToolbar.HideRefresh = false;

            #region Colunas

            // The first column is a fixed 25-pixel icon column. The ConditionalRenderer shows the
            // camera image when PrimeiroAnexo is not null and renders nothing when it is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new PelnoDex.Web.UI.Rendering.ConditionalRenderer(
                    new PelnoDex.Web.UI.Rendering.ImageRenderer()
                    {
                        ImageClass = "css-class-icon-Camera",
                        Renderer = new PelnoDex.Web.UI.Rendering.EmptyRenderer()
                    },
                    new PelnoDex.Web.UI.Rendering.EmptyRenderer(),
                    x => x != null
                )
            });

            // EnumRenderer displays the stored EstadoNovo value through its enum instead of as a
            // raw number.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.EstadoNovo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Estado",
                Width = 20,
                Renderer = new PelnoDex.Web.UI.Rendering.EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.Operacao.Usuario.Nome, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Usuario",
                Width = 20
            });

            // DataHora is rendered with date and time, while Previsão below uses DateRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.DataHora, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Data",
                Width = 20,
                Renderer = new PelnoDex.Web.UI.Rendering.DateTimeRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.DataPrevisao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Previsão",
                Width = 20,
                Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => preSolicitacaoMudancaHistorico.Observacao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Observação",
                Width = 30
            });

            #endregion Colunas
        }

        #endregion Page Methods

        #region Propriedades

        /// <summary>
        /// This hides the base Master with a typed version. The cast throws InvalidCastException if
        /// the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion Propriedades
    }
}
