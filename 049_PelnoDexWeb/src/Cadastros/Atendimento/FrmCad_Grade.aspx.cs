/*
 * Builds the search screen for Grade records. It shows a filterable grid, offers an action menu
 * whose items depend on the logged user's permissions, and opens the operation pages in tabs.
 * OnInit creates the menu items and the row double-click routing. Page_Load hooks
 * consulta_PrepareGridFilters and ConsultaFrmLoad into the consulta control, which calls them to
 * define the filters and the columns. Each action handler checks that exactly one row is selected,
 * then calls ControlUtils.ShowTabCadOperacao with a query string holding the encrypted record key
 * and operation type.
 */
#region 0 USINGS
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Sistema;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Core;
using Veltatec.Base.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Business.Cadastros.Grade;
#endregion
namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_Grade : WPCadastro
    {
        #region CONTROLES
        /// <summary>
        /// Controls declared for the markup; consulta hosts the grid, its filters, the action menu
        /// and the tab panel that every handler opens tabs in.
        /// </summary>
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel pnlGenerico;
        protected PHidden HiddenPreFilters;
        protected UcConsulta consulta;
        #endregion

        #region 1 PROPRIEDADES
        /// <summary>
        /// Filled from the TabId query-string value in Page_Load, so it is null when the request
        /// carries no TabId.
        /// </summary>
        public string TabPanelId { get; set; }
        #endregion

        #region 2 PAGE_LIFECYCLE       
        /// <summary>
        /// UcGridPanel.SetLockingGridView gets the HTTP context here in PreInit, ahead of the Init
        /// and Load steps that configure consulta's grid.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Master.Master is the master of this page's WMGenericDefault master, not the page's
            // direct master.
            consulta.Master = Master.Master;
            // These handlers are attached again on every request, so consulta can call them on
            // postbacks as well as on the first load.
            consulta.PrepareGrid += ConsultaFrmLoad;
            consulta.PrepareGridFilters += consulta_PrepareGridFilters;
            // The grid reuses the page's hidden field for pre-filters, and the search config gets
            // the operation page path.
            consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            consulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Grade/FrmCad_GradeOperacao.aspx";
            TabPanelId = Request.QueryString["TabId"];
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            #region 2.1 GERADOR - Princiapis eventos da tela

            // The three permission flags are read for the logged company and user. Each flag
            // decides whether the matching menu items are created on this request.
            UsuarioVO usuarioLogado = UI.Utils.PageUtils.GetUsuarioLogado(Page);

            bool incluir = PreferenciaUsuarioCadastroBusiness.IsCadastroIncluir(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            bool editar = PreferenciaUsuarioCadastroBusiness.IsCadastroEditar(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            bool excluir = PreferenciaUsuarioCadastroBusiness.IsCadastroExcluir(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            if (incluir)
            {
                var btnIcluirMenu = new MenuItem() { ID = "menuIncluir", Text = "Incluir", IconCls = "css-class-btnIncluir" };
                btnIcluirMenu.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_DirectClick);
                consulta.AddMenuItemAcoes(btnIcluirMenu);
            }
            if (editar)
            {
                var menuEditarMenu = new MenuItem() { ID = "btnEditar", Text = "Editar", IconCls = "css-class-btnEditar" };
                menuEditarMenu.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);
                consulta.AddMenuItemAcoes(menuEditarMenu);
                // Configuring a product grade needs the edit permission, so it appears only
                // together with Editar.
                var menuConfigurarGradeDeProduto = new MenuItem() { ID = "menuConfigurarGrade", Text = "Configurar Grade de Produto", IconCls = "css-class-icon-grade" };
                menuConfigurarGradeDeProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuConfigurarGradeProduto_DirectClick);
                consulta.AddMenuItemAcoes(menuConfigurarGradeDeProduto);
            }

            // Detalhar is added whatever the permissions, so a user with no rights can still open
            // a record read-only. Menu order is Incluir, Editar, Configurar, Detalhar, Excluir, as
            // far as each is permitted.
            var btnDetalharMenu = new MenuItem() { ID = "btnDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
            btnDetalharMenu.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(btnDetalharMenu);

            if (excluir)
            {
                var btnExcluirMenu = new MenuItem() { ID = "btnExcluir", Text = "Excluir", IconCls = "css-class-btnExcluir" };
                btnExcluirMenu.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('{0}')", ""), Ext.Net.ParameterMode.Value));
                // The client-side click opens a Yes/No confirmation, and the user's answer is
                // passed to the btnConfirmarExcluir_Click direct method.
                btnExcluirMenu.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir esta Grade?", (result) => { btnConfirmarExcluir_Click(result); });
                consulta.AddMenuItemAcoes(btnExcluirMenu);
            }
            // Double-clicking a row opens it for editing when the user may edit, and otherwise
            // opens it in detail mode.
            if (editar)
            {
                consulta.GridPanel.DirectEvents.RowDblClick.Event += (s, ev) => menuEditar_DirectClick(s, ev);
            }
            else
            {
                consulta.GridPanel.DirectEvents.RowDblClick.Event += (s, ev) => menuDetalhar_DirectClick(s, ev);
            }
            #endregion
            // The block and unblock scripts are attached only on the first request. They mask the
            // screen while the double-click direct event runs and lift the mask when it completes.
            if (!IsPostBack)
            {
                this.consulta.GridPanel.DirectEvents.RowDblClick.Before += ExtHelper.BlockScreen();
                this.consulta.GridPanel.DirectEvents.RowDblClick.Complete += ExtHelper.UnblockScreen();
            }
        }
        #endregion
        #region 3 LOGICA DE APRESENTAÇÃO      
        #region Eventos / Handles       

        /// <summary>
        /// Exposed under this namespace so the confirmation callback can reach it from the client,
        /// with a loading mask while it runs. A "No" answer (false) makes it return at once.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Atendimento", ShowMask = true)]
        public void btnConfirmarExcluir_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(exception.Message, null);
            }
        }

        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The PageVO registered under the operation page path supplies the base Url. Only
                // the operation type is encrypted; TabId and MenuId go in plain text.
                PageVO pageOperacao = Repository.Paginas["~/Cadastros/Grade/FrmCad_GradeOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Grade", Page,
                    string.Format("{0}?OperacaoTipo={1}&TabId={2}&MenuId={3}", pageOperacao.Url,
                    EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Incluir)), this.consulta.TabPanel.ClientID, MenuId), true);
            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The selection model supplies SelectedRecordID, the key that goes into the URL.
                RowSelectionModel m = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Zero or several selected rows throw. For example, with 2 rows selected
                // GetSelectedCount is 2, so the message is shown through ShowApplicationError and
                // no tab opens.
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PageVO pageOperacao = Repository.Paginas["~/Cadastros/Grade/FrmCad_GradeOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Grade", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                    pageOperacao.Url, EncryptUtils.Encrypt(m.SelectedRecordID),
                    EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), consulta.TabPanel.ClientID, MenuId), true);
            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }
        protected void menuConfigurarGradeProduto_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel m = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                GradeVO gradeVO = new GradeVO();
                // A GradeVO holding only the selected key is passed to
                // GradeBusiness.CheckGradeLinhaColunaQtd. If that call throws, its message is
                // shown and the product-grade tab is not opened.
                ManagedEntityUtils.SetPrimaryKey(gradeVO, consulta.GetSelectedId);
                GradeBusiness.CheckGradeLinhaColunaQtd(gradeVO);

                PageVO pageOperacao = Repository.Paginas["~/Cadastros/Grade/FrmCad_GradeProdutoOperacao.aspx"];
                // This URL has only PrimaryKey and TabId, with no OperacaoTipo or MenuId, unlike
                // the other handlers.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Grade de Produto", Page, string.Format("{0}?PrimaryKey={1}&TabId={2}",
                    pageOperacao.Url, EncryptUtils.Encrypt(m.SelectedRecordID), consulta.TabPanel.ClientID), true);
            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel m = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PageVO pageOperacao = Repository.Paginas["~/Cadastros/Grade/FrmCad_GradeOperacao.aspx"];
                // Same URL as editing except that the operation type is Detalhar.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Grade", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                    pageOperacao.Url, EncryptUtils.Encrypt(m.SelectedRecordID),
                    EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar)), consulta.TabPanel.ClientID, MenuId), true);

            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }
        #region Métodos da consulta
        /// <summary>
        /// Called by consulta through PrepareGridFilters. The filters are bound by lambda to the
        /// properties of a new GradeVO used as a template.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            try
            {
                GradeVO entityInstance = new GradeVO();

                consulta.GridPanel.InitFilters(entityInstance, false, false, false);

                consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
                consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true);
                consulta.GridPanel.AddFilter(() => entityInstance.Coluna, "Coluna", true);
                consulta.GridPanel.AddFilter(() => entityInstance.Linha, "Linha", true);
                // The inactive filter is passed a default value of false and uses false for the
                // flag that the other four filters set to true.
                consulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Inativo?", false, new object[] { false });
            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }
        /// <summary>
        /// Called by consulta through PrepareGrid. It sets the title, sorts by Id, and sets the
        /// entity instance and type that the search builds on. It then adds the five columns in
        /// display order.
        /// </summary>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                GradeVO entityInstance = new GradeVO();
                args.GridPanel.SearchConfig.Title = "Consulta de Grades";
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = "Código", Width = 100, Alignment = Ext.Net.Alignment.Center });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 300 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Coluna, new ColumnMetaData() { Header = "Coluna", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Linha, new ColumnMetaData() { Header = "Linha", Width = 100 });
                // The boolean IsInativo column uses CheckRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsInativo, new ColumnMetaData() { Header = "Inativo?", Width = 100, Renderer = new PelnoDex.Web.UI.Rendering.CheckRenderer() });
            }
            catch (Exception exception) { ControlUtils.ShowApplicationError(exception.Message); }
        }      
        #endregion
        #endregion
        #endregion        
        #region 4 AUXILIARES DE APRESENTAÇÃO
        #region Propriedades de Apoio

        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericDefault. If the page runs under
        /// another master type, the cast throws InvalidCastException when the property is read, as
        /// Page_Load does.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
        #endregion
        #endregion
    }
}
