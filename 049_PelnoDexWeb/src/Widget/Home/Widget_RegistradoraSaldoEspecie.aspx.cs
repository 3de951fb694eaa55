/*
 * Shows a read-only grid of WidgetResumoRegistradoraVW rows for the logged-in company, with code,
 * description, opening time and cash balance columns, and bolds every cell of rows flagged IsPDV.
 * Page_Load attaches two grid callbacks: PrepareGridFilters adds the row filters and PrepareGrid
 * sets up the entity, order and columns. The filters always limit rows to the logged-in company
 * and to IsEncerrada false, and they keep only IsPDV rows unless cbxTodos is checked. Checking
 * cbxTodos in the browser reloads the grid, so the filters are built again with the new checkbox
 * state.
 */
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_RegistradoraSaldoEspecie : WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Runs after base.OnInit, so it is in place before Page_Load attaches the grid
            // callbacks.
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(this.Context);
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Event subscriptions do not survive between requests, so the handlers are attached
            // again on every load, postbacks included.
            WidGetGridPanel.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaPrepareGrid);
            // The toolbar is hidden because GridConsultaPrepareGrid turns pagination off, so every
            // matching row comes back in one load.
            WidGetGridPanel.PagingToolbar.Visible = false;

            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += new Action(gridProdutos_PrepareGridFilters);

            // Appends client script built from the grid's ClientID, so checking the box calls
            // reload() on the grid in the browser.
            cbxTodos.Listeners.Check.Handler += string.Format("{0}.reload();", WidGetGridPanel.ClientID);
        }

        private void cbxTodos_Change(object sender, Ext.Net.DirectEventArgs e)
        {
            WidGetGridPanel.Reload();
        }

        private void gridProdutos_PrepareGridFilters()
        {
            // The instance is only the target of the property expressions below.
            WidgetResumoRegistradoraVW entityInstance = new WidgetResumoRegistradoraVW();

            // Unchecked keeps only IsPDV rows; checked drops that filter, so non-PDV rows also
            // appear.
            if (!this.cbxTodos.Checked)
            {
                WidGetGridPanel.AddPreFilter(() => entityInstance.IsPDV, true, true);
            }

            // Filters by the Id of the company that GetEmpresaLogada returns for this page.
            WidGetGridPanel.AddPreFilter(() => entityInstance.Empresa, PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page).Id, true);

            // Applied whatever the checkbox state, so rows with IsEncerrada true never appear.
            WidGetGridPanel.AddPreFilter(() => entityInstance.IsEncerrada, false, true);
        }

        private void GridConsultaPrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // A separate instance from the one in gridProdutos_PrepareGridFilters; it supplies
            // both the search entity and EntityType.
            WidgetResumoRegistradoraVW entityInstance = new WidgetResumoRegistradoraVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.Disabled = false;
            // Rows are sorted by CodRegistradora. The other three columns set Sortable to false.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.CodRegistradora);
            // Turning selection off keeps the widget display-only.
            args.GridPanel.DisableSelection = true;

            #region Kit
            args.GridPanel.SearchConfig
                 .AddColumn(() => entityInstance, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                 {
                     Alignment = Ext.Net.Alignment.Center,
                     Header = "Código",
                     Width = 100,
                     Renderer = new DelegateTextRenderer
                     {
                         Delegate = x =>
                         {
                             // Each renderer casts the row to WidgetResumoRegistradoraVW, so a row
                             // of any other type throws InvalidCastException.
                             WidgetResumoRegistradoraVW obj = (WidgetResumoRegistradoraVW)x;
                             string itemDescricao = FormaterUtils.FormatInteger(obj.CodRegistradora);
                             string campPDV = "";
                             // A row with IsPDV true renders as <div style='font-weight:bold;'>;
                             // any other row gets a plain <div>. All four columns repeat this
                             // check, so the whole row is bold.
                             if (obj.IsPDV)
                             {
                                 campPDV = "style='font-weight:bold;'";
                             }
                             return string.Format(@"
                                    <div {1}>
                                        {0}
                                    </div>", itemDescricao, campPDV);
                         }
                     },
                 });
            #endregion

            #region Kit
            args.GridPanel.SearchConfig
                 .AddColumn(() => entityInstance, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                 {
                     Alignment = Ext.Net.Alignment.Center,
                     Header = "Descrição",
                     Width = 300,
                     Sortable = false,
                     Renderer = new DelegateTextRenderer
                     {
                         Delegate = x =>
                         {
                             WidgetResumoRegistradoraVW obj = (WidgetResumoRegistradoraVW)x;
                             // Descricao is the only value here that is not produced by a number
                             // or date formatter, so it is HTML-encoded before it goes into the
                             // div markup.
                             string itemDescricao = HttpUtility.HtmlEncode(obj.Descricao);
                             string campPDV = "";
                             if (obj.IsPDV)
                             {
                                 campPDV = "style='font-weight:bold;'";
                             }
                             return string.Format(@"
                                    <div {1}>
                                        {0}
                                    </div>", itemDescricao, campPDV);
                         }
                     },
                 });
            #endregion

            #region Kit
            args.GridPanel.SearchConfig
                 .AddColumn(() => entityInstance, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                 {
                     Alignment = Ext.Net.Alignment.Center,
                     Header = "Abertura",
                     Width = 150,
                     Sortable = false,
                     Renderer = new DelegateTextRenderer
                     {
                         Delegate = x =>
                         {
                             WidgetResumoRegistradoraVW obj = (WidgetResumoRegistradoraVW)x;
                             // The pattern gives day/month/year followed by 24-hour hours and
                             // minutes.
                             string itemDescricao = FormaterUtils.FormatTime(obj.DataAbertura, "dd/MM/yyyy HH:mm");
                             string campPDV = "";
                             if (obj.IsPDV)
                             {
                                 campPDV = "style='font-weight:bold;'";
                             }
                             return string.Format(@"
                                    <div {1}>
                                        {0}
                                    </div>", itemDescricao, campPDV);
                         }
                     },
                 });
            #endregion

            #region Kit
            args.GridPanel.SearchConfig
                 .AddColumn(() => entityInstance, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData
                 {
                     Alignment = Ext.Net.Alignment.Left,
                     Header = "Saldo",
                     Width = 100,
                     Sortable = false,
                     Renderer = new DelegateTextRenderer
                     {
                         Delegate = x =>
                         {
                             WidgetResumoRegistradoraVW obj = (WidgetResumoRegistradoraVW)x;
                             // SaldoEspecie is the only column aligned left; the others are
                             // centered.
                             string itemDescricao = FormaterUtils.FormatDecimal(obj.SaldoEspecie);
                             string campPDV = "";
                             if (obj.IsPDV)
                             {
                                 campPDV = "style='font-weight:bold;'";
                             }
                             return string.Format(@"
                                    <div {1}>
                                        {0}
                                    </div>", itemDescricao, campPDV);
                         }
                     },
                 });
            #endregion

            #region Campos para auditoria alteração
            // Adiciona os campos extra para auditoria.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsPDV);
            // These entries list every property the renderers read, including IsPDV, which has no
            // column of its own but decides the bold style.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.CodRegistradora);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DataAbertura);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.SaldoEspecie);
            #endregion

        }
        /// <summary>
        /// Hides the base Master with a cast to WMGenericBase, so a page placed under a different
        /// master type throws InvalidCastException on access.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
