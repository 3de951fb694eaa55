/*
 * Configures a small read-only grid widget that lists the Cliente and Quantidade values from the
 * WidgetClienteResumoDiarioVW view. Page_Load attaches GridConsultaPrepareGrid to the grid's
 * PrepareGrid event and hides the paging toolbar. The handler then binds the grid to the view
 * type, turns paging off, disables the grid, makes the store load on its own and declares the two
 * columns.
 */
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_ClienteResumoDiario : WPGenerica
    {
        protected Viewport Viewport1;
        protected BorderLayout layoutPrincipal;
        protected UcGridPanel WidGetGridPanel;

        private WidgetClienteResumoDiarioVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Widget = new WidgetClienteResumoDiarioVW();

            // The handler is attached on every request because event subscriptions on a control
            // are not kept between requests.
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            WidGetGridPanel.PagingToolbar.Visible = false; //Desabilita o paginador;
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            // This one instance serves as the search entity and as the target of both column
            // lambdas, and its runtime type becomes the grid's EntityType.
            var entityInstance = new WidgetClienteResumoDiarioVW();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance as IEntity;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Paging is off here, and Page_Load already hides the toolbar, so the two settings
            // agree that the widget shows one unpaged list.
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = true;

            // Cliente is rendered as an integer in a centered column of width 50 with font size
            // 11.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Clientes",
                Width = 50,
                Renderer = new CustomTextRenderer
                {
                    FontSize = 11,
                    TextRenderer = new IntegerRenderer()
                }
            });

            // No width is set for Quantidade, so the grid's default applies.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Quantidade",
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new IntegerRenderer()
                }
            });
        }
    }
}
