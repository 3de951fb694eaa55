/*
 * Shows a read-only, unpaged grid of Descricao and Saldo rows from WidgetResumoSaldoVW for the
 * logged-in company. Page_Load wires grid preparation, the company pre-filter and a client script
 * that runs after each store load. Unlike the other summary widgets, it registers no cell-click
 * handler or direct method, so the grid opens nothing.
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

namespace PelnoDex.Web.Widget.Home 
{
    public class Widget_ResumoSaldos : WPGenerica
    {
        private WidgetResumoSaldoVW Widget;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;

        //AUTO-GENERATED FIELDS
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Widget = new WidgetResumoSaldoVW();
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            WidGetGridPanel.PagingToolbar.Visible = false;
            // The store's client Load listener runs script from ExtHelper.WidgetSetBoldLastRow,
            // bound to this grid's ClientID.
            WidGetGridPanel.StorePrimary.Listeners.Load.Handler = PelnoDex.Web.UI.Entity.Utils.ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);
            // The hidden field carries the pre-filter added in gridProdutos_PrepareGridFilters.
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
        }

        private void gridProdutos_PrepareGridFilters()
        {
            WidgetResumoSaldoVW filtro = new WidgetResumoSaldoVW();
            // Filters rows to the logged-in company by matching Empresa against its Id.
            WidGetGridPanel.AddPreFilter(() => filtro.Empresa, PageUtils.GetEmpresaLogada(Page).Id);
        }

        /// <summary>
        /// Configures the grid to auto-load WidgetResumoSaldoVW rows without pagination. Columns
        /// appear in the order added: Descricao, shown under the header "Tipo", then Saldo.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            WidgetResumoSaldoVW widget = new WidgetResumoSaldoVW();

            args.GridPanel.SearchConfig.EntityInstance = widget;
            args.GridPanel.EntityType = widget.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // The grid is disabled, which leaves it display-only.
            args.GridPanel.Disabled = true;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Descricao, new ColumnMetaData()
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
            // Saldo is left-aligned and formatted through DoubleRenderer, with no color or weight
            // set.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => widget.Saldo, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Saldo",                
                Renderer = new UI.Rendering.CustomTextRenderer()
                {
                    TextRenderer = new UI.Rendering.DoubleRenderer()
                }
            });
        }

        /// <summary>
        /// Returns base.Master cast to WMGenericBase. The cast throws InvalidCastException when the
        /// master page is not that type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
