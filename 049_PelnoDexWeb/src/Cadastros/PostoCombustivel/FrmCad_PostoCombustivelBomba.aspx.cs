/*
 * Builds the list page for fuel pumps (PostoCombustivelBombaVO), driven by the embedded query
 * control `consulta`. OnInit adds three action menu items: include, edit and detail. Each item
 * opens the same operation page in a tab of the query control. Edit and detail need a selected
 * grid row and pass its record id, encrypted, as `PrimaryKey`; detail also adds `Detalhar=1`.
 * Page_Load connects `consulta` to the master and attaches the handlers that define the grid's
 * filters and columns, so those handlers take effect only when `consulta` raises its events after
 * that point. Errors in the click and load handlers are caught and shown with
 * ShowApplicationError.
 */
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using Ext.Net;
using PelnoDex.Domain.Entities.Sistema;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
    public class FrmCad_PostoCombustivelBomba : WPGenerica
    {
        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Query control that every handler here works through: it holds the grid, the tab panel
        /// where the operation page opens, and the actions menu.
        /// </summary>
        protected UcConsulta consulta;

        /// <summary>
        /// Hides the base Master with a direct cast, so a master page of any other type throws
        /// InvalidCastException on first access.
        /// </summary>
        public new WMGenericDefault Master { get { return (WMGenericDefault)base.Master; } }

        protected override void OnInit(EventArgs e)
        {
            // The base init runs first; the menu items are added after it, in the order they
            // should appear in the actions menu.
            base.OnInit(e);

            MenuItem menuItem;

            menuItem = new MenuItem();
            menuItem.ID = "menuLancarPedidoCompra";
            menuItem.Text = "Incluir Bomba ";
            menuItem.IconCls = "css-class-btnIncluir";
            // A DirectEvent click runs this server-side handler through an Ext.Net request rather
            // than a full postback.
            menuItem.DirectEvents.Click.Event += this.menuLancarBomba_DirectClick;
            consulta.AddMenuItemAcoes(menuItem);

            menuItem = new MenuItem();
            menuItem.ID = "btnEditar";
            menuItem.Text = "Editar";
            menuItem.IconCls = "css-class-btnEditar";
            menuItem.DirectEvents.Click.Event += this.menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuItem);

            menuItem = new MenuItem();
            menuItem.ID = "btnDetalhar";
            menuItem.Text = "Detalhar";
            menuItem.IconCls = "css-class-btnDetalhar";
            menuItem.DirectEvents.Click.Event += this.menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuItem);
        }

        protected void menuLancarBomba_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // All three handlers look up the same entry by virtual path, so the target page is
                // defined in one place, the Repository. A lookup that throws falls into the catch
                // below.
                PageVO page = Repository.Paginas["~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaOperacao.aspx"];
                // Opens the operation page with no query string, so it gets no `PrimaryKey`,
                // unlike the edit and detail actions.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Incluir Bomba", this.Page, page.Url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // A SelectedIndex below zero means no grid row is selected; the user gets a
                // message and no tab opens.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaOperacao.aspx"];
                // The selected record id goes through EncryptUtils.Encrypt before it is placed in
                // the query string. For a selected id X, the URL becomes
                // page.Url?PrimaryKey=Encrypt(X).
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Editar Bomba", this.Page, $"{page.Url}?PrimaryKey={EncryptUtils.Encrypt(sm.SelectedRecordID)}", true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Same selection check as the edit action: without a selected row, only the
                // message is shown.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaOperacao.aspx"];
                // Same URL as the edit action, with `&Detalhar=1` appended and a different tab
                // title.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Detalhar Bomba", this.Page, $"{page.Url}?PrimaryKey={EncryptUtils.Encrypt(sm.SelectedRecordID)}&Detalhar=1", true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Gives the query control the master page's own master, one level above the
                // `Master` property of this page.
                consulta.Master = this.Master.Master;
                // The handlers are attached on every load. PrepareGrid builds the columns and
                // PrepareGridFilters builds the filters.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new PostoCombustivelBombaVO();

            // InitFilters receives the same instance that the lambdas below read from, so each
            // lambda selects a property path on the entity the filters were set up for.
            consulta.GridPanel.InitFilters(entityInstance);

            // Each AddFilter pairs an entity property with the label shown for that filter.
            consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            consulta.GridPanel.AddFilter(() => entityInstance.Fabricante, "Fabricante");
            consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo");
            consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série");
            consulta.GridPanel.AddFilter(() => entityInstance.TipoMedicao, "Medição");

        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new PostoCombustivelBombaVO();

            args.GridPanel.SearchConfig.Title = "Bomba Combustível";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // Pagination is off for this grid; the two query pages for services and sales turn it
            // on.
            args.GridPanel.HasPagination = false;
            // Sorts by Id descending, so records with ids 12, 11 and 10 are listed in that order.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            // All six columns are sortable and 15 wide; the renderer follows the property type
            // (DoubleRenderer for Id, TextRenderer for text fields, IntegerRenderer for
            // TipoMedicao).
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                  () => entityInstance.Id,
                                  new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new DoubleRenderer () });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Descricao,
                                   new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 15, Renderer = new TextRenderer () });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Serie,
                                   new ColumnMetaData { Sortable = true, Header = "Serie", Width = 15, Renderer = new TextRenderer () });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Fabricante,
                                   new ColumnMetaData { Sortable = true, Header = "Fabricante", Width = 15, Renderer = new TextRenderer () });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Modelo,
                                   new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 15, Renderer = new TextRenderer () });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.TipoMedicao,
                                   new ColumnMetaData { Sortable = true, Header = "Tipo de Medição", Width = 15, Renderer = new IntegerRenderer () });


            // Copies the title set at the start of this method, so changing that one value also
            // changes the page title.
            Master.Title = args.GridPanel.SearchConfig.Title;

        }
    }
}
