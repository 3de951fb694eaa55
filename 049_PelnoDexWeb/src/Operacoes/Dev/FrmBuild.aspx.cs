/*
 * Sets up a search screen that lists Build records in the shared `consulta` grid control. It opens
 * the FrmBuildOperacao.aspx form in a new tab to include a record, or to edit or view the selected
 * one. OnInit adds the action menu items: Incluir and Editar only when the logged user's developer
 * preference allows editing tasks, and Detalhar always. Page_Load subscribes the grid's
 * PrepareGrid and PrepareGridFilters events to handlers that set the columns, the ordering and a
 * Projeto filter on a fresh BuildVO. Each menu handler looks up the form page in the repository
 * and builds its query string, and exceptions raised in its try block are shown as application
 * errors.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Dev;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmBuild : WPGenerica
    {
        /// <summary>
        /// The menu items are built again on every request, DirectEvent requests included, so each
        /// Click handler is attached when Ext.Net dispatches the event to the server.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            // The permission is checked per request against the logged company and user. When it
            // is false, neither Incluir nor Editar exists, so their handlers can't be reached and
            // only Detalhar is offered.
            if (PreferenciaUsuarioDeveloperBusiness.IsEditarTarefa(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                MenuItem menuIncluir = new MenuItem();
                menuIncluir.ID = "menuIncluir";
                menuIncluir.Text = "Incluir";
                menuIncluir.IconCls = "css-class-btnIncluir";
                // A DirectEvent runs the handler on the server through an Ext.Net request instead
                // of a full postback.
                menuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
                consulta.AddMenuItemAcoes(menuIncluir);

                MenuItem menuEditar = new MenuItem();
                menuEditar.ID = "menuEditar";
                menuEditar.Text = "Editar";
                menuEditar.IconCls = "css-class-btnEditar";
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                consulta.AddMenuItemAcoes(menuEditar);
            }

            // Detalhar is added outside the permission check, so read-only users can still open a
            // record.
            MenuItem menuDetalhar = new MenuItem();
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);
        }
        /// <summary>
        /// Opens the form for a new Build with only TabId in the query string, without PrimaryKey
        /// or OperacaoTipo. No grid selection is needed.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The page is looked up by its virtual path in the repository's page collection,
                // and its Url becomes the base of the tab address.
                PageVO page = Core.Repository.Paginas["~/Operacoes/Dev/FrmBuildOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID,
                                                null,
                                                "Incluir Build",
                                                Page,
                                                string.Format("{0}?TabId={1}", page.Url, consulta.TabPanel.ClientID),
                                                true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Opens the selected Build in edit mode. The form gets the encrypted key and operation
        /// type in the query string, and the tab panel id in plain text.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selection = consulta.GridPanel.RowSelecionModel;

                // A negative SelectedIndex means no row is selected. The message is shown and the
                // handler returns before any tab opens.
                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Core.Repository.Paginas["~/Operacoes/Dev/FrmBuildOperacao.aspx"];

                // The tab title is built from the numeric characters of the selected id, so two
                // tabs for different Builds get different titles.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID,
                                                null,
                                                "Build - " + StringUtils.OnlyNumericChars(consulta.GetSelectedId),
                                                Page,
                                                string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", 
                                                              page.Url, 
                                                              EncryptUtils.Encrypt(consulta.GetSelectedId), 
                                                              EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar))),
                                                              consulta.TabPanel.ClientID),
                                                true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Same flow as menuEditar_DirectClick, including the selection check. The only difference
        /// is the operation type, OperacaoTipoEnum.Detalhar.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selection = consulta.GridPanel.RowSelecionModel;

                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Core.Repository.Paginas["~/Operacoes/Dev/FrmBuildOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID,
                                                null,
                                                "Build - " + StringUtils.OnlyNumericChars(consulta.GetSelectedId),
                                                Page,
                                                string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", 
                                                              page.Url, 
                                                              EncryptUtils.Encrypt(consulta.GetSelectedId), 
                                                              EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(OperacaoTipoEnum.Detalhar))),
                                                              consulta.TabPanel.ClientID), 
                                                true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base Page_Load runs first, so the generic page is set up before the grid is
            // configured.
            base.Page_Load(sender, e);

            try
            {
                // Master here is this class's WMGenericDefault property, so Master.Master is the
                // next master page up in the nesting, and that is the one handed to the grid.
                consulta.Master = (MasterPage)Master.Master;
                // The handlers are only subscribed here. The grid control raises them itself when
                // it builds its configuration and filters.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Builds the filter panel from a new BuildVO. InitFilters clears earlier filter values
        /// before the Projeto filter is added.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            BuildVO entityInstance = new BuildVO();

            //Limpar valores do Filtro
            consulta.GridPanel.InitFilters(entityInstance);

            //Projeto - Filtro
            consulta.GridPanel.AddFilter(() => entityInstance.Projeto, "Projeto", true);
        }
        #region Consulta

        /// <summary>
        /// Configures the grid on a fresh BuildVO. The same instance serves as the search entity
        /// and as the root of every column and order lambda, so the member paths line up with the
        /// entity being queried.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            BuildVO entityInstance = new BuildVO();

            //Configuração da Consulta
            args.GridPanel.SearchConfig.Title = "Build";
            // Nested members such as Projeto.Nome, Operacao.Data and Release.Id are reached
            // through this entity's related objects, as the column lambdas below show.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // With AutoLoad on, the primary store loads its data without waiting for the user to
            // search.
            args.GridPanel.StorePrimary.AutoLoad = true;

            //Ordena por ID
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            #region Adicionar Colunas

            //ID
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Id,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = true,
                                       Header = "Código",
                                       Width = 100
                                   });

            // Nº Versão
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Versao,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = true,
                                       Header = "Versão",
                                       Width = 100
                                   });

            // Projeto
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Projeto.Nome,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Projeto",
                                       Width = 70
                                   });

            // Data
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Operacao.Data,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = true,
                                       Header = "Data",
                                       Width = 100,
                                       Renderer = new Web.UI.Rendering.DateRenderer()
                                   });

            // Hora
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Operacao.Hora,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = true,
                                       Header = "Hora",
                                       Width = 100,
                                       Renderer = new Web.UI.Rendering.TimeRenderer()
                                   });

            // Release
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Release.Id,
                                   new ColumnMetaData
                                   {
                                       Fixed = true,
                                       Sortable = true,
                                       Header = "Release",
                                       Width = 100
                                   });

            #endregion

            // The master page title copies the search title, "Build", after the grid configuration
            // is complete.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion

        #region Atributos e Propriedades

        /// <summary>
        /// This property hides the inherited Page.Master with a cast to WMGenericDefault. The cast
        /// throws if the page uses any other master type.
        /// </summary>
        public WMGenericDefault Master { get { return (WMGenericDefault)Page.Master; } }

        #endregion
    }
}
