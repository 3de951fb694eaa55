/*
 * Builds a grid widget listing registradora rows of the logged-in empresa, ordered by
 * CodRegistradora and shown on one page with no paging. Page_Load wires two handlers to the page's
 * grid panel. gridProdutos_PrepareGridFilters adds the empresa pre-filter. GridConsultaPrepareGrid
 * sets the entity, order, columns and extra expressions. Every column is rendered by a delegate
 * that turns the row into an HTML div. The div is green and bold while IsEncerrada is false, and
 * only bold once it is true, so open and closed records can be told apart in every column.
 */
using System;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_ResumoRegistradora : WPGenerica
    {
       
        /// <summary>
        /// Calls the base Page_Load first, then attaches the grid handlers and settings to the same
        /// WidGetGridPanel instance.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
           
            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;

            // Hiding the paging toolbar matches HasPagination = false in GridConsultaPrepareGrid,
            // where every matching row comes in one load.
            WidGetGridPanel.PagingToolbar.Visible = false;

            // Points the grid at the page's hidden field for pre-filters, alongside the handler
            // that supplies the empresa filter.
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
        }

        private void gridProdutos_PrepareGridFilters()
        {
            var entityInstance = new WidgetResumoRegistradoraVW();

            // Restricts rows to those whose Empresa equals the Id of the empresa that PageUtils
            // resolves for this Page.
            WidGetGridPanel.AddPreFilter(() => entityInstance.Empresa, PageUtils.GetEmpresaLogada(Page).Id, true);
        }

        #region Métodos Están

        /// <summary>
        /// Each call creates a new view instance. It is the root of every lambda below, so columns,
        /// order and extra expressions all refer to the same object.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new WidgetResumoRegistradoraVW();
            // EntityInstance and EntityType come from one object, so the search configuration and
            // the grid agree on the row type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // AutoLoad makes the store fetch rows without a user action.
            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            // The grid stays enabled, but DisableSelection below turns off row selection, so the
            // widget is display-only.
            args.GridPanel.Disabled = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.CodRegistradora);

            args.GridPanel.DisableSelection = true;

            // The column is bound to the whole instance rather than to one property. Each delegate
            // therefore receives the full row and can read IsEncerrada as well as its own field.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Código",
                    Width = 70,
                    Renderer = new DelegateTextRenderer
                    {
                        Delegate = (x) =>
                        {
                            // An explicit cast, so a row object of another type throws
                            // InvalidCastException here.
                            var c = (WidgetResumoRegistradoraVW)x;

                            var codigoFormatado = Veltatec.Base.Utils.FormaterUtils.FormatInteger(c.CodRegistradora);

                            // Open rows default to green bold. The check below removes the green
                            // only when IsEncerrada is true. For example, a closed row with code
                            // 12 renders the FormatInteger text of 12 inside a div styled
                            // font-weight:bold only.
                            var colorLine = "style='color: green; font-weight:bold;'";

                            if (c.IsEncerrada)
                            {
                                colorLine = "style='font-weight:bold;'";
                            }

                            // A verbatim interpolated string, so its line breaks and indentation
                            // become part of the returned HTML around the value.
                            var result = $@"
                                    <div {colorLine}>
                                        {codigoFormatado}
                                    </div>";

                            return result;
                        }
                    }
                }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Descrição",
                    Width = 70,
                    Sortable = false,
                    Renderer = new DelegateTextRenderer
                    {
                        Delegate = (x) =>
                        {
                            var c = (WidgetResumoRegistradoraVW)x;

                            // Descricao is a string, so it is HTML-encoded before insertion and
                            // its characters cannot form markup inside the div.
                            var codigoFormatado = System.Net.WebUtility.HtmlEncode(c.Descricao);

                            var colorLine = "style='color: green; font-weight:bold;'";

                            if (c.IsEncerrada)
                            {
                                colorLine = "style='font-weight:bold;'";
                            }

                            var result = $@"
                                    <div {colorLine}>
                                        {codigoFormatado}
                                    </div>";

                            return result;
                        }
                    }
                }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Abertura",
                    Width = 70,
                    Sortable = false,
                    Renderer = new DelegateTextRenderer
                    {
                        Delegate = (x) =>
                        {
                            var c = (WidgetResumoRegistradoraVW)x;

                            // The same green/bold rule applies to the date columns. Only the
                            // formatted field changes, here DataAbertura through FormatDate.
                            var codigoFormatado = Veltatec.Base.Utils.FormaterUtils.FormatDate(c.DataAbertura);

                            var colorLine = "style='color: green; font-weight:bold;'";

                            if (c.IsEncerrada)
                            {
                                colorLine = "style='font-weight:bold;'";
                            }

                            var result = $@"
                                    <div {colorLine}>
                                        {codigoFormatado}
                                    </div>";

                            return result;
                        }
                    }
                }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Encerramento",
                    Width = 70,
                    Sortable = false,
                    Renderer = new DelegateTextRenderer
                    {
                        Delegate = (x) =>
                        {
                            var c = (WidgetResumoRegistradoraVW)x;

                            // DataEncerramento is formatted the same way as DataAbertura. The
                            // colour still depends only on IsEncerrada, not on whether this date
                            // is set.
                            var codigoFormatado = Veltatec.Base.Utils.FormaterUtils.FormatDate(c.DataEncerramento);

                            var colorLine = "style='color: green; font-weight:bold;'";

                            if (c.IsEncerrada)
                            {
                                colorLine = "style='font-weight:bold;'";
                            }

                            var result = $@"
                                    <div {colorLine}>
                                        {codigoFormatado}
                                    </div>";

                            return result;
                        }
                    }
                }, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance,
                new ColumnMetaData
                {
                    Alignment = Alignment.Left,
                    Header = "Movimentação",
                    Width = 70,
                    Sortable = false,
                    Renderer = new DelegateTextRenderer
                    {
                        Delegate = (x) =>
                        {
                            var c = (WidgetResumoRegistradoraVW)x;

                            // The Movimentação column shows SaldoTotal formatted by FormatDecimal.
                            var codigoFormatado = Veltatec.Base.Utils.FormaterUtils.FormatDecimal(c.SaldoTotal);

                            var colorLine = "style='color: green; font-weight:bold;'";

                            if (c.IsEncerrada)
                            {
                                colorLine = "style='font-weight:bold;'";
                            }

                            var result = $@"
                                    <div {colorLine}>
                                        {codigoFormatado}
                                    </div>";

                            return result;
                        }
                    }
                }, null);

            // Lists every property the five renderers read, including IsEncerrada, which no column
            // shows. The columns are bound to the whole instance, so none of them names these
            // properties.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsEncerrada);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.CodRegistradora);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DataAbertura);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DataEncerramento);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.SaldoTotal);
        }

        #endregion

        /// <summary>
        /// Hides the inherited Master with an explicit cast to WMGenericBase; a master page of
        /// another type throws InvalidCastException when this is read.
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
