/*
 * Builds a read-only grid widget of amounts per Tipo for the logged-in empresa. It has columns for
 * Dinheiro, Duplicata, Cheque, Cartao and ValorTotal, and no paging. Page_Load attaches the
 * empresa pre-filter handler and the grid-building handler to the page's grid panel. It also sets
 * a client-side script on the store's Load listener. GridConsultaPrepareGrid adds one column per
 * property, and every amount passes through a DoubleRenderer.
 */
using System;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_VendasRecebimentosDiario : WPGenerica
    {
        private WidgetVendasRecebimentosDiarioVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Widget = new WidgetVendasRecebimentosDiarioVW();
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;

            WidGetGridPanel.PagingToolbar.Visible = false;

            // The handler is script text built from the grid's ClientID, so it runs in the browser
            // after each store load. The helper is named for making the last row bold.
            WidGetGridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);
            
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
        }
        
        private void gridProdutos_PrepareGridFilters()
        {
            var entityInstance = new WidgetVendasRecebimentosDiarioVW();

            // Same filter as the register summary widget: only rows whose Empresa matches the
            // logged-in empresa's Id.
            WidGetGridPanel.AddPreFilter(() => entityInstance.Empresa, PageUtils.GetEmpresaLogada(Page).Id, true);
        }

        #region Métodos Están

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new WidgetVendasRecebimentosDiarioVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            // Here the grid is set Disabled, whereas the register summary grid is explicitly
            // enabled.
            args.GridPanel.Disabled = true;

            // Tipo is the row label. It is fixed at width 100 with font size 11 and has no numeric
            // renderer.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Tipo, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Tipo",
                Width = 100,
                Fixed = true,
                Renderer = new CustomTextRenderer()
                {
                    FontSize = 11
                }
            }, null);

            // Amount columns nest a DoubleRenderer inside a CustomTextRenderer. Only ValorTotal
            // also sets font size 11, matching Tipo.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Dinheiro, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Dinheiro",
                Renderer = new CustomTextRenderer()
                {
                    TextRenderer = new DoubleRenderer()
                }
            }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Duplicata, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Duplicata",
                Renderer = new CustomTextRenderer()
                {
                    TextRenderer = new DoubleRenderer()
                }
            }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cheque, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Cheque",
                Renderer = new CustomTextRenderer()
                {
                    TextRenderer = new DoubleRenderer()
                }
            }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cartao, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Cartão",
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new DoubleRenderer()
                }
            }, null);

            // ValorTotal shares the larger font with Tipo, so the label and total columns stand
            // apart from the payment columns.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotal, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                
                Header = "Valor Total",
                Renderer = new CustomTextRenderer()
                {
                    FontSize = 11,
                    TextRenderer = new DoubleRenderer()
                }
            }, null);
        }

        #endregion

        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericBase; any other master type throws
        /// InvalidCastException.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase) base.Master;
            }
        }
    }
}
