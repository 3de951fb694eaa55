/*
 * Shows a disabled, unpaged summary grid of comanda figures for the logged-in company. Page_Load
 * creates the widget entity, hooks the grid's PrepareGrid and PrepareGridFilters events, and sets
 * a client-side handler for the store's load. The filter handler adds a single company pre-filter.
 * The grid handler binds WidgetResumoComandaVW and adds four columns: situation, quantity, total
 * and average.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Core;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Widget.Comanda;

namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_ResumoComanda : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        private WidgetResumoComandaVW Widget{ get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Widget = new WidgetResumoComandaVW();

            WidGetGridPanel.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaPrepareGrid);
            this.WidGetGridPanel.PagingToolbar.Visible = false;

            // The store's client-side Load listener is set to script that ExtHelper builds from
            // this grid's ClientID, which ties the script to this grid instance in the browser
            // each time its store loads.
            this.WidGetGridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow(WidGetGridPanel.ClientID);

            WidGetGridPanel.HiddenPreFilters = this.widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += new System.Action(gridProdutos_PrepareGridFilters);
        }

        private void gridProdutos_PrepareGridFilters()
        {
            WidgetResumoComandaVW entityInstance = new WidgetResumoComandaVW();
            // Company is the only pre-filter, so every summary row of the logged-in company is
            // requested.
            WidGetGridPanel.AddPreFilter(() => entityInstance.Empresa, PageUtils.GetEmpresaLogada(this.Page).Id);
        }

        private void GridConsultaPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            WidgetResumoComandaVW entityInstance = new WidgetResumoComandaVW();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = true;
            // With pagination off all rows load in one request, and the grid is shown disabled.
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = true;

            // The columns use fixed small widths and per-type text renderers: Situacao as text at
            // font size 11, Quantidade as an integer, and TotalConsumo and Media as doubles.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                     , () => entityInstance.Situacao, new ColumnMetaData
                                     {
                                         Alignment = Alignment.Center,
                                         Header = "Situação",
                                         Width = 55,
                                         Renderer = new CustomTextRenderer
                                         {
                                             FontSize = 11M,
                                             TextRenderer = new TextRenderer()
                                         },
                                     }
                                 );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                     , () => entityInstance.Quantidade, new ColumnMetaData
                                     {
                                         Alignment = Alignment.Left,
                                         Width = 15,
                                         Header = "Qtd",
                                         Renderer = new CustomTextRenderer
                                         {
                                             TextRenderer = new IntegerRenderer(),
                                         },
                                     }
                                 );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                     , () => entityInstance.TotalConsumo, new ColumnMetaData
                                     {
                                         Alignment = Alignment.Left,
                                         Width = 25,
                                         Header = "Valor",
                                         Renderer = new CustomTextRenderer
                                         {
                                             TextRenderer = new DoubleRenderer(),
                                         },
                                     }
                                 );
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig
                                     , () => entityInstance.Media, new ColumnMetaData
                                     {
                                         Alignment = Alignment.Left,
                                         Width = 25,
                                         Header = "Média",
                                         Renderer = new CustomTextRenderer
                                         {
                                             TextRenderer = new DoubleRenderer(),
                                         },
                                     }
                                 );
        }
    }
}
