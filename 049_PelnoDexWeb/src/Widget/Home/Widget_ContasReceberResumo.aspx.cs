/*
 * Shows an unpaged summary grid built from WidgetContasReceberResumoVW for the logged-in company.
 * A click on a cell opens a related menu tab. Page_Load registers four pieces: grid preparation, a
 * company pre-filter, a client script run after each store load, and a client cell-click script
 * that calls the widGetGridPanel_RowClick direct method with the clicked column index. That method
 * reads Tipo from the selected row and asks ContasReceberRecebimentoBusiness.GetWidgetMenu for the
 * matching menu. It then checks the user's access row and opens the menu with TipoFiltro equal to
 * the column index. The column order set in GridConsultaPrepareGrid therefore decides the filter
 * value each click carries.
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
    public class Widget_ContasReceberResumo : WPGenerica
    {
        /// <summary>
        /// Handed to the grid as HiddenPreFilters. It holds the company pre-filter added in
        /// gridProdutos_PrepareGridFilters.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;

        //AUTO-GENERATED FIELDS
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;

        private WidgetContasReceberResumoVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Widget = new WidgetContasReceberResumoVW();
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            // The paging toolbar is hidden in step with HasPagination = false, so every row loads
            // at once.
            WidGetGridPanel.PagingToolbar.Visible = false;
            // Script from ExtHelper.WidgetSetBoldLastRow is bound to this grid's ClientID and runs
            // on the client each time the store finishes loading.
            WidGetGridPanel.StorePrimary.Listeners.Load.Handler = PelnoDex.Web.UI.Entity.Utils.ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
            // The namespace in this script must match the DirectMethod attribute below, or the
            // call fails on the client. columnIndex is zero-based.
            WidGetGridPanel.Listeners.CellClick.Handler = "PelnoDex.Web.Widget.Home.widGetGridPanel_RowClick(columnIndex);";
        }

        /// <summary>
        /// ShowMask masks the page on the client until the direct call returns.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Widget.Home")]
        public void widGetGridPanel_RowClick(int coluna)
        {            
            try
            {                
                // The first selection model is taken as a RowSelectionModel. A negative
                // SelectedIndex means no row is selected, so the user is told to pick one and
                // nothing else happens.
                RowSelectionModel sm = WidGetGridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                WidgetContasReceberResumoVW widget = new WidgetContasReceberResumoVW();
                // Only the Tipo column of the selected row is fetched. GetWidgetMenu picks the
                // menu from that value alone.
                WidgetContasReceberResumoVW selectedWidget
                    = WidGetGridPanel.GetSelectedEntity<WidgetContasReceberResumoVW>(ExpressionList.New(() => widget.Tipo));

                Menu widgetMenu = Business.Operacoes.Financeiro.ContasReceber.Recebimento.ContasReceberRecebimentoBusiness.GetWidgetMenu(selectedWidget);
                // With no menu for this Tipo, the click ends quietly.
                if (widgetMenu == null)
                {
                    return;
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                UsuarioAcessoMenuVO acesso = new UsuarioAcessoMenuVO();
                // Looks up the access row for this menu and the logged-in user. A null result
                // means no tab and no message.
                acesso = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(acesso, ExpressionList.New(() => acesso.Menu.Id)
                    , DetachedCriteria.New(() => acesso.Menu.Id == widgetMenu.Id
                        , () => acesso.Usuario.Id == usuario.Id));

                if (acesso != null)
                {
                    string queryString = widgetMenu.QueryString;
                    // The column index follows the menu's own query string. For example, clicking
                    // Avencer, the fourth column, appends "&TipoFiltro=3".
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
        /// Limits rows to the logged-in company by pre-filtering Empresa on its Id. The filter is
        /// sent through the hidden field set in Page_Load.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            WidgetContasReceberResumoVW filtro = new WidgetContasReceberResumoVW();
            WidGetGridPanel.AddPreFilter(() => filtro.Empresa, PageUtils.GetEmpresaLogada(Page).Id);
        }

        /// <summary>
        /// Sets the grid up for WidgetContasReceberResumoVW: it auto-loads, has no pagination and
        /// is enabled so cell clicks reach the direct method. The order in which columns are added
        /// fixes the TipoFiltro each one sends: Tipo 0, Vencidas 1, VenceHoje 2, Avencer 3 and
        /// Total 4.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            WidgetContasReceberResumoVW widget = new WidgetContasReceberResumoVW();
                        
            args.GridPanel.SearchConfig.EntityInstance = widget;
            args.GridPanel.EntityType = widget.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = false;

            // Tipo is centered, 70 pixels wide and drawn at font size 11.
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
            // Vencidas, VenceHoje and Avencer use DoubleRenderer formatting wrapped in a
            // CustomTextRenderer that gives each column a separate color.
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
            // Sortable is set only on Avencer and Total.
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
            // The header carries inline bold markup, and the cells are bolded through the
            // renderer's FontWeight.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Total, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "<b>Total</b>",
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    FontWeight = UI.Enum.FontWeight.Bold,
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
        }

        /// <summary>
        /// Shadows the inherited Master with a cast to WMGenericBase. Accessing it throws
        /// InvalidCastException if the master page is another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
