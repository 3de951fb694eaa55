/*
 * Shows an unpaged summary grid built from WidgetContasPagarResumoVW for the logged-in company. A
 * click on a cell opens a related menu tab. Page_Load wires four things: grid preparation, a
 * company pre-filter, a client script on store load, and a client cell-click handler that calls
 * the widGetGridPanel_RowClick direct method with the clicked column index. That method reads the
 * selected row's Tipo and asks ContasPagarPagamentoBusiness.GetWidgetMenu for a menu. It then
 * checks that the user has an access row for that menu and opens it with TipoFiltro set to the
 * column index. Because that index follows the column order built in GridConsultaPrepareGrid,
 * reordering columns changes what each click sends.
 */
using System;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Data.Framework.Criteria;
using Menu = PelnoDex.Domain.Entities.Sistema.MenuVO;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_ContasPagarResumo : WPGenerica
    {
        /// <summary>
        /// Assigned to HiddenPreFilters in Page_Load. The grid uses it to hold the pre-filters
        /// added in gridProdutos_PrepareGridFilters.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;

        //AUTO-GENERATED FIELDS
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;

        private WidgetContasPagarResumoVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Widget = new WidgetContasPagarResumoVW();
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            // The paging toolbar is hidden, which matches HasPagination = false in
            // GridConsultaPrepareGrid. The whole summary shows on one page.
            WidGetGridPanel.PagingToolbar.Visible = false;
            // The store's client Load listener runs script built by ExtHelper.WidgetSetBoldLastRow
            // for this grid's ClientID. This ties the script to this grid instance, and it runs
            // after every load.
            WidGetGridPanel.StorePrimary.Listeners.Load.Handler = PelnoDex.Web.UI.Entity.Utils.ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
            // The client script calls the direct method by the namespace set in its DirectMethod
            // attribute, so the two namespace strings must stay identical. columnIndex is Ext's
            // zero-based index of the clicked cell.
            WidGetGridPanel.Listeners.CellClick.Handler = "PelnoDex.Web.Widget.Home.widGetGridPanel_RowClick(columnIndex);";
        }

        /// <summary>
        /// ShowMask shows a loading mask on the client while the server call runs.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Widget.Home")]
        public void widGetGridPanel_RowClick(int coluna)
        {
            try
            {
                // Uses the grid's first selection model as a RowSelectionModel. A SelectedIndex
                // below zero means no row is selected, so the user gets a message box instead of a
                // tab.
                RowSelectionModel sm = WidGetGridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                WidgetContasPagarResumoVW widget = new WidgetContasPagarResumoVW();
                // Only Tipo is read from the selected row, and it alone drives which menu
                // GetWidgetMenu returns.
                WidgetContasPagarResumoVW selectedWidget
                    = WidGetGridPanel.GetSelectedEntity<WidgetContasPagarResumoVW>(ExpressionList.New(() => widget.Tipo));

                Menu widgetMenu = Business.Operacoes.Financeiro.ContasPagar.Pagamento.ContasPagarPagamentoBusiness.GetWidgetMenu(selectedWidget);
                // A Tipo with no matching menu ends the click silently.
                if (widgetMenu == null) return;

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                UsuarioAcessoMenuVO acesso = new UsuarioAcessoMenuVO();
                // The access row is looked up for this menu and the logged-in user. If none
                // exists, the click opens nothing and shows no message.
                acesso = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(acesso, ExpressionList.New(() => acesso.Menu.Id)
                    , DetachedCriteria.New(() => acesso.Menu.Id == widgetMenu.Id
                        , () => acesso.Usuario.Id == usuario.Id));
                if (acesso != null)
                {
                    string queryString = widgetMenu.QueryString;
                    // The clicked column index is appended to the menu's own query string. For
                    // example, a click in the third column adds "&TipoFiltro=2".
                    queryString += string.Format("&TipoFiltro={0}", coluna);
                    ControlUtils.AddTabOnTabPanelPrincipal(Request, widgetMenu, queryString);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Restricts the grid's rows to the logged-in company by adding its Id as a pre-filter on
        /// Empresa.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            WidgetContasPagarResumoVW filtro = new WidgetContasPagarResumoVW();
            WidGetGridPanel.AddPreFilter(() => filtro.Empresa, PageUtils.GetEmpresaLogada(Page).Id);
        }

        /// <summary>
        /// Configures the grid for WidgetContasPagarResumoVW: it auto-loads, has no pagination and
        /// stays enabled so cells can be clicked. Columns are added in the order that fixes the
        /// index each click sends as TipoFiltro: Tipo is 0, Vencidas 1, VenceHoje 2, Avencer 3 and
        /// Total 4.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            WidgetContasPagarResumoVW widget = new WidgetContasPagarResumoVW();

            args.GridPanel.SearchConfig.EntityInstance = widget;
            args.GridPanel.EntityType = widget.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = false;

            // Tipo is centered, fixed at 70 pixels wide and drawn at font size 11.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Tipo, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Center,
                Header = "Tipo",
                Width = 70,
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    FontSize = 11,
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
            // Vencidas, VenceHoje and Avencer each format through DoubleRenderer inside a
            // CustomTextRenderer that gives the column its own color.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Vencidas, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Vencidas",
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml("#CC3333"),
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.VenceHoje, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Vence Hoje",
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml("#3366CC"),
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
            // Only Avencer and Total set Sortable here.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Avencer, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "A Vencer",
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    Color = System.Drawing.ColorTranslator.FromHtml("#2aa450"),
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
            // Total is drawn in bold through CustomTextRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig , () =>widget .Total, new ColumnMetaData ()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Total",
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    FontWeight = UI.Enum.FontWeight.Bold,
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
        }

        /// <summary>
        /// Hides the inherited Master with a typed cast. This throws InvalidCastException if the
        /// page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
