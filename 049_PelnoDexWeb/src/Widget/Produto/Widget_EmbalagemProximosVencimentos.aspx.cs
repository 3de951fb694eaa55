/*
 * Shows packaging items with their expiry dates in a grid limited to the logged-in company.
 * Page_Load hooks two grid panel events: PrepareGrid sets up the entity type and columns, and
 * PrepareGridFilters adds the company pre-filter. It also hides the paging toolbar and gives the
 * panel its hidden field. Each handler creates its own view instance, used only as a source of
 * property expressions.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemProximosVencimentos : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        private WidgetEmbalagemProximosVencimentosVW WidGet { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            WidGet = new WidgetEmbalagemProximosVencimentosVW();
            // Handlers are attached on every request because a new page object is built for each
            // request.
            this.WidGetGridPanel.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.GridConsultaPrepareGrid);
            this.WidGetGridPanel.PagingToolbar.Visible = false;
            // The grid panel keeps its pre-filters in the page's hidden field
            // widGetGridPanelHiddenField.
            this.WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            this.WidGetGridPanel.PrepareGridFilters += new Action(this.gridProdutos_PrepareGridFilters);
        }

        private void gridProdutos_PrepareGridFilters()
        {
            WidgetEmbalagemProximosVencimentosVW widget = new WidgetEmbalagemProximosVencimentosVW();
            // The lambda is only read to get the Empresa property, and the pre-filter compares it
            // with the Id of the company from PageUtils.GetEmpresaLogada.
            WidGetGridPanel.AddPreFilter(ExpressionUtils.GetPropertyFromExpression(() => widget.Empresa), PageUtils.GetEmpresaLogada(this.Page).Id, true);
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            WidgetEmbalagemProximosVencimentosVW widget = new WidgetEmbalagemProximosVencimentosVW();
            args.GridPanel.SearchConfig.EntityInstance = widget;
            args.GridPanel.EntityType = widget.GetType();
            // All rows load at once when the store starts, which matches the hidden paging toolbar
            // set in Page_Load.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;

            args.GridPanel.Disabled = true;

            args.GridPanel.SearchConfig.AddColumn(() => widget.Codigo, new ColumnMetaData
            {
                Alignment = Alignment.Right,
                Header = "Embalagem",
                Renderer = new Web.UI.Rendering.CustomTextRenderer { FontSize = 11M, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new Web.UI.Rendering.TextRenderer() }
            });

            args.GridPanel.SearchConfig.AddColumn(() => widget.Descricao, new ColumnMetaData
            {
                Alignment = Alignment.Right,
                Header = "Descrição",
                Width = 80,
                Renderer = new Web.UI.Rendering.CustomTextRenderer { FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new Web.UI.Rendering.TextRenderer() }
            });

            // DateRenderer formats the DataVencimento column as a date.
            args.GridPanel.SearchConfig.AddColumn(() => widget.DataVencimento, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Data Vencimento",
                Renderer = new Web.UI.Rendering.CustomTextRenderer { FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new Web.UI.Rendering.DateRenderer() }
            });
        }


    }
}
