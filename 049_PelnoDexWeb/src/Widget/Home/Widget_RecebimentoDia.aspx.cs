/*
 * Shows rows of type, quantity and value from WidgetRecebimentoDiaVW, pre-filtered by the
 * logged-in company's Id. Page_Load wires the grid. It attaches PrepareGrid to bind the view and
 * declare the three columns, and attaches PrepareGridFilters to add the company pre-filter. It
 * also gives the grid a hidden field for its pre-filters and installs a client load handler built
 * by ExtHelper. Paging is off and the grid is disabled, so it serves as a read-only summary.
 */
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_RecebimentoDia : WPGenerica
    {
        /// <summary>
        /// Assigned to the grid's HiddenPreFilters in Page_Load.
        /// </summary>
        protected PHidden widGetGridPanelHiddenField;
        protected Viewport Viewport1;
        protected BorderLayout layoutPrincipal;
        protected UcGridPanel WidGetGridPanel;

        private WidgetRecebimentoDiaVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Widget = new WidgetRecebimentoDiaVW();

            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            WidGetGridPanel.PagingToolbar.Visible = false; //Desabilita o paginador;
            // The handler script is built from the grid's ClientID, so on the client it targets
            // this grid instance and runs each time the primary store loads.
            WidGetGridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            // Both handlers are subscribed again on every request because control event
            // subscriptions are not kept between requests.
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;

        }


        private void gridProdutos_PrepareGridFilters()
        {
            WidgetRecebimentoDiaVW gridColuns = new WidgetRecebimentoDiaVW();
            // The Empresa column is pre-filtered by the logged-in company's Id, which is read from
            // the page each time the handler runs.
            WidGetGridPanel.AddPreFilter(() => gridColuns.Empresa, PageUtils.GetEmpresaLogada(Page).Id, true);
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new WidgetRecebimentoDiaVW();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance as IEntity;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = true;

            // Tipo is rendered as plain text in a centered column of width 60 with font size 11.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Tipo",
                Width = 60,
                Renderer = new CustomTextRenderer
                {
                    FontSize = 11,
                    TextRenderer = new TextRenderer()
                }
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Quantidade",
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new IntegerRenderer()
                }
            });

            // Valor uses DoubleRenderer, where Quantidade uses IntegerRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Valor, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Valor",
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new DoubleRenderer()
                }
            });
        }
    }
}
