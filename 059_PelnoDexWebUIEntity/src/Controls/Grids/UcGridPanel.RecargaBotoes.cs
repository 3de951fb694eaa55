/*
 * Adds to UcGridPanel static helpers that turn entities or row dictionaries into JSON arrays.
 * Other helpers send grid add, update and reload scripts through ControlUtils, and filter values
 * can be read and written by filter name. It also builds the search toolbar buttons and the print
 * menu item, and records in the request's HttpContext.Items whether a locking grid view is wanted.
 * PageLoadComplete finishes first-load setup. Checks on the server-side row selection throw when
 * the number of selected rows does not suit an action.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Converters;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using Ext.Net;
using Newtonsoft.Json;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Base;
using Newtonsoft.Json.Serialization;
using Veltatec.Data.Framework.Criteria;
using FastReport.Web;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public partial class UcGridPanel : PGridPanel
    {
        /// <summary>
        /// Each entity is written as JSON through ControlUtils, followed by a comma, and then the
        /// last character is removed. For two entities that is the trailing comma, giving [
        /// {..},{..}]; for an empty list it is the space after the bracket, giving [].
        /// </summary>
        public static string GetJsonDataStrict(SearchConfig searchConfig, IEnumerable<IEntity> entityList, HashSet<string> accessPaths)
        {
            try
            {
                var psb = new StringBuilder();
                psb.Append("[ ");

                foreach (var entity in entityList)
                {
                    ControlUtils.GetJsonDataStrict(searchConfig, entity, accessPaths, psb);
                    psb.Append(",");
                }

                psb.Remove(psb.Length - 1, 1);
                psb.Append("]");

                return psb.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same trailing-character removal as GetJsonDataStrict; only the inner
        /// dictionaries are written, and the outer keys are not part of the output.
        /// </summary>
        public static string GetJsonData(Dictionary<string, Dictionary<string, object>> data)
        {
            var psb = new StringBuilder("[ ");

            foreach (var row in data)
            {
                psb.Append(ControlUtils.GetJsonData(row.Value)).Append(",");
            }

            psb = psb.Remove(psb.Length - 1, 1);
            psb.Append("]");

            return psb.ToString();
        }

        /// <summary>
        /// Despite its name it returns nothing: it passes a script built from one row to
        /// ControlUtils.Call.
        /// </summary>
        public static void GetJsonData(PGridPanel grid, Dictionary<string, object> dataRow)
        {
            ControlUtils.Call(ControlUtils.AddGridScript(grid, dataRow));
        }

        /// <summary>
        /// Unlike UpdateRangeGrid, both AddRangeGrid overloads call ClearData on the grid before
        /// sending the bulk script.
        /// </summary>
        public static void AddRangeGrid(PGridPanel grid, Dictionary<string, Dictionary<string, object>> data, int total = 0)
        {
            grid.ClearData();
            ControlUtils.Call(ControlUtils.AddBulkGridScript(grid, data, total));
        }

        public static void AddRangeGrid(PGridPanel grid, String jsonData, int total = 0)
        {
            grid.ClearData();
            ControlUtils.Call(ControlUtils.AddBulkGridScript(grid, jsonData, total));
        }

        /// <summary>
        /// Sends the bulk update script without clearing the grid first; ReloadRowSync uses it for
        /// a single entity.
        /// </summary>
        public static void UpdateRangeGrid(PGridPanel grid, String jsonData, int total = 0)
        {
            ControlUtils.Call(ControlUtils.UpdateBulkGridScript(grid, jsonData, total));
        }

        public T GetFilterValue<T>(string filterName, int pos = 0)
        {
            return GetFilterValue<T>(SearchConfig.FiltersByName, filterName, pos);
        }

        /// <summary>
        /// The filter's Value is treated as an object[]. A null Value or an index past the end
        /// gives default(T); otherwise the element is converted to T. With Value {5, 10}, pos 1
        /// converts 10 and pos 2 returns default(T). An unknown name throws.
        /// </summary>
        public static T GetFilterValue<T>(Dictionary<string, Veltatec.Data.Framework.Filtering.Filter> filtersByName, string filterName, int pos = 0)
        {
            // key is filterName
            if (filtersByName.ContainsKey(filterName))
            {
                //return an empty T
                if (filtersByName[filterName].Value == null)
                {
                    return default(T);
                }
                else if (((object[])filtersByName[filterName].Value).Length > pos)
                {
                    return (T)ConvertUtils.ConvertType(((object[])filtersByName[filterName].Value)[pos], typeof(T));
                }
                else
                {
                    //return an empty T
                    return default(T);
                }
            }
            else
            {
                throw new Exception(String.Format("Filtro {0} não existe.", filterName));
            }
        }

        public void SetFilterValue<T>(string filterName, T value)
        {
            SetFilterValue(SearchConfig.FiltersByName, filterName, value, 0);
        }

        /// <summary>
        /// When Value is null, a new one-element array holding value is created and pos is not
        /// used; otherwise value is written at pos, which must lie inside the existing array.
        /// </summary>
        public static void SetFilterValue<T>(Dictionary<string, Veltatec.Data.Framework.Filtering.Filter> filtersByName, string filterName, T value, int pos)
        {
            // key is filterName
            if (!filtersByName.ContainsKey(filterName))
            {
                throw new Exception(String.Format("Filtro {0} não existe.", filterName));
            }

            if (filtersByName[filterName].Value == null)
            {
                filtersByName[filterName].Value = new object[] { value };
            }
            else
            {
                ((object[])filtersByName[filterName].Value)[pos] = value;
            }
        }

        /// <summary>
        ///Metodo que executa o store.reload via Scripts. Excegutado assim que a requisição da página termina.
        /// Este metodo só pode ser utilizado em eventos de ajax
        /// </summary>
        public void ReloadCall()
        {
            ControlUtils.Call(ExtHelper.ReloadGrid(this));
        }

        public override void Reload()
        {
            // Sends the same reload script as ReloadCall; this is the override of the base Reload.
            ControlUtils.Call(ExtHelper.ReloadGrid(this));
        }

        public void ReloadOnReadyEnd()
        {
            // Uses CallOnReadyEnd instead of Call for the same reload script.
            ControlUtils.CallOnReadyEnd(ExtHelper.ReloadGrid(this));
        }

        public void ReloadSync(ParameterCollection extraParams = null)
        {
            // Refreshes on the server starting at record 0 with the current page size and store
            // sort. It falls back to InitialBaseParam when no parameters are given.
            this.RefreshData(0, this.PageSize.ToInteger(), this.StorePrimary.SortInfo.Direction, this.StorePrimary.SortInfo.Field, new StoreRefreshDataEventArgs()
            {
                Parameters = extraParams ?? this.InitialBaseParam
            }, true, false);
        }

        public void ReloadRowSync(IEntity entity, params Expression<Func<object>>[] expressions)
        {
            // Data controls are prepared before serializing. The given expressions limit the
            // fields sent; without them, GetAccessPaths(true) decides.
            PrepareDataControls();
            var accessPaths = expressions != null && expressions.Length > 0 ? ExpressionProcessor.GetAccessPaths(expressions) : SearchConfig.GetAccessPaths(true);
            UpdateRangeGrid(this, GetJsonDataStrict(SearchConfig, new List<IEntity> { entity }, accessPaths), 0);
        }

        /// <summary>
        /// The overloads without a value set the flag to true.
        /// </summary>
        public static void SetLockingGridView(System.Web.HttpContext context)
        {
            SetLockingGridView(context, true);
        }

        public static void SetLockingGridView(System.Web.HttpContext context, bool value)
        {
            SetLockingGridView(context.Request, value);
        }

        public static void SetLockingGridView(System.Web.HttpRequest request)
        {
            SetLockingGridView(request, true);
        }

        public static void SetLockingGridView(System.Web.HttpRequest request, bool value)
        {
            System.Web.HttpContextBase context = request.RequestContext.HttpContext;

            // HttpContext.Items lasts for one request, so the flag affects only the current
            // request. The Contains check updates an existing entry, because Add would throw on a
            // duplicate key.
            if (context.Items.Contains(IS_LOCKING_GRID_VIEW))
            {
                context.Items[IS_LOCKING_GRID_VIEW] = value;
            }
            else
            {
                context.Items.Add(IS_LOCKING_GRID_VIEW, value);
            }
        }

        public void AddButtonImprimirRegistros(Menu menu) {
            PMenuItem btnImprimirRegistros = new PMenuItem();

            btnImprimirRegistros.ID = "menuImprimirGrid";
            btnImprimirRegistros.Text = "Imprimir Registros";

            btnImprimirRegistros.IconCls = "css-class-icon-RemessaRetorno";
            btnImprimirRegistros.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.ImprimirRegistros_DirectEvent);
            // sort and dir are raw JavaScript evaluated in the browser on click. They send the
            // store's sort field and direction, or null when the store has no sortInfo.
            btnImprimirRegistros.DirectEvents.Click.ExtraParams.Add(new Parameter("sort", string.Format("{0}.store.sortInfo != null ? {0}.store.sortInfo.field : null", this.ClientID), ParameterMode.Raw));
            btnImprimirRegistros.DirectEvents.Click.ExtraParams.Add(new Parameter("dir", string.Format("{0}.store.sortInfo != null ? {0}.store.sortInfo.direction : null", this.ClientID), ParameterMode.Raw));

            this.AddMenuItemAcoes(menu, btnImprimirRegistros);

            // Besides going into the menu, the item is registered in MenuItemSendFilterList.
            this.MenuItemSendFilterList.Add(btnImprimirRegistros);
        }

        public void AddMenuItemAcoes(Menu menu, MenuItem menuItem)
        {
            menu.Items.Add(menuItem);
        }

        public void ImprimirRegistros_DirectEvent(object sender, DirectEventArgs e)
        {
            try
            {
                // Any exception is reduced to its message and shown as an application error
                // instead of failing the direct event.
                ImprimirRegistros(e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public void SetButtonPesquisar(Toolbar toolbar)
        {
            PButton btnFilters = null;
            PButton btnFiltersPerfil = null;
            PButton btnRefresh = null;
            Menu menuPesquisar = null;
            Menu menuPesquisarPerfil = null;
            PButton btnApplyFilters = null;

            // The current last item is taken off and put back after the new buttons, so it stays
            // last. A toolbar [A, B] becomes [A, btnPesquisar, btnRefresh, btnPesquisarPerfil, B].
            // The toolbar must hold at least one item.
            Component c = toolbar.Items[toolbar.Items.Count - 1];
            toolbar.Items.RemoveAt(toolbar.Items.Count - 1);

            this.SetButtonPesquisar(toolbar, ref btnFilters, ref btnFiltersPerfil, ref btnRefresh, ref menuPesquisar, ref menuPesquisarPerfil, ref btnApplyFilters);

            toolbar.Items.Add(c);
        }

        public void SetButtonPesquisar(Toolbar toolbar, ref PButton btnFilters, ref PButton btnFiltersPerfil, ref PButton btnRefresh, ref Menu menuPesquisar, ref Menu menuPesquisarPerfil, ref PButton btnApplyFilters)
        {
            TopBarControl = toolbar;

            btnFilters = new PButton();
            btnFilters.ID = "btnPesquisar";
            btnFilters.Text = " ";
            btnFilters.Flat = true;
            btnFilters.IconCls = "css-class-iconPesquisar";
            btnFilters.Cls = "css-class-btnPesquisar";

            btnFiltersPerfil = new PButton();
            btnFiltersPerfil.ID = "btnPesquisarPerfil";
            btnFiltersPerfil.Text = " ";
            btnFiltersPerfil.Flat = true;
            btnFiltersPerfil.IconCls = "css-class-iconFunil";
            btnFiltersPerfil.Cls = "css-class-btnPesquisar";

            btnRefresh = new PButton();
            btnRefresh.ID = "btnRefresh";
            btnRefresh.Text = " ";
            btnRefresh.Flat = true;
            btnRefresh.IconCls = "css-class-iconRefresh";
            btnRefresh.Cls = "css-class-btnPesquisar";

            menuPesquisar = new Menu();
            menuPesquisar.ID = "menuPesquisar";
            menuPesquisar.Shadow = ShadowMode.None;
            menuPesquisar.StyleSpec = "z-index: 11500";
            menuPesquisar.Cls = "css-class-menu-pesquisar";

            menuPesquisarPerfil = new Menu();
            menuPesquisarPerfil.ID = "menuPesquisarPerfil";
            menuPesquisarPerfil.Shadow = ShadowMode.None;
            menuPesquisarPerfil.StyleSpec = "z-index: 11500";
            menuPesquisarPerfil.Cls = "css-class-menu-pesquisar";

            // The side filter width is set only on the first load, not on postbacks.
            if (!this.Page.IsPostBack)
            {
                //
                // Definindo largura do filtro lateral
                //
                menuPesquisarPerfil.Width = 260;
            }

            btnFilters.Menu.Add(menuPesquisar);
            btnFiltersPerfil.Menu.Add(menuPesquisarPerfil);

            btnApplyFilters = new PButton();
            btnApplyFilters.ID = "btnExecutarPesquisa";
            btnApplyFilters.Text = "Aplicar";
            btnApplyFilters.StyleSpec = "float: right;";

            // The apply button lives inside the search menu, not on the toolbar itself.
            btnFilters.Menu.Primary.Items.Add(btnApplyFilters);

            // Add to toolbar
            toolbar.Items.Add(btnFilters);
            toolbar.Items.Add(btnRefresh);
            toolbar.Items.Add(btnFiltersPerfil);

            BtnApplyFilters = btnApplyFilters;
            BtnFilters = btnFilters;
            BtnFiltersPerfil = btnFiltersPerfil;

            // The shared handler hides the search menu and then reloads the grid on the client; it
            // is appended to both the refresh and the apply buttons.
            var js = string.Format(@"                
                {2}.hide();
                {0}.reload();
            ", ClientID, PagingToolbar.ClientID, BtnFilters.Menu.Primary.ClientID);

            btnRefresh.Listeners.Click.Handler += js;
            btnApplyFilters.Listeners.Click.Handler += js;
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            // All setup below runs only on the first load of the page.
            if (!Page.IsPostBack)
            {
                if (HasPagination)
                {
                    PagingComboBox.Hidden = false;
                }
                else
                {
                    PagingComboBox.Hidden = true;
                }

                if (SearchConfig.UseClientSideRenderer)
                {
                    PrepareClientSideConfig();
                }

                // Only one border adjustment is made: with Border the footer gets
                // x-panel-noborder; otherwise, when HeaderBorder is false, the view header gets
                // it.
                if (Border)
                {
                    Listeners.AfterRender.Handler += @"
                        if (" + ClientID + @".footer) {
                            $('#' + " + ClientID + @".footer.id).addClass('x-panel-noborder');
                        }
                    ";
                }
                else if (!HeaderBorder)
                {
                    Listeners.AfterRender.Handler += @"
                            if (" + ClientID + @".view && " + @ClientID + @".view.mainHd) {
                                $('#' + " + ClientID + @".view.mainHd.id).addClass('x-panel-noborder');
                            }
                        ";
                }
            }
        }

        public void HideTxtFiltroTodos()
        {
            TxtFiltroTodos.Hide();
        }

        public void HideBtnFiltroTodos()
        {
            // Hiding the filter button also hides the text filter.
            HideTxtFiltroTodos();
            BtnFilters.Hide();
        }

        public bool HasActiveSelection()
        {
            // Both selection checks count the server-side SelectedRows of RowSelecionModel.
            if (RowSelecionModel.SelectedRows.Count > 0)
            {
                return true;
            }

            return false;
        }

        public bool HasOneActiveSelection()
        {
            if (RowSelecionModel.SelectedRows.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Verifica se existem linhas de registros dentro do grid selecionadas.
        /// </summary>
        /// <param name="selectionModel"></param>
        public void ValidarSeContemSelecao(RowSelectionModel selectionModel = null)
        {
            // Without an argument, the grid's own RowSelecionModel is checked.
            selectionModel = selectionModel ?? RowSelecionModel;

            if (selectionModel.SelectedRows.Count < 1)
            {
                throw new InvalidOperationException("É necessário selecionar pelo menos uma linha do grid.");
            }
        }

        /// <summary>
        /// Verifica se existe apenas uma linha de registro dentro do grid selecionada, caso o número de linhas seja diferente de uma, é lançada uma exceção.
        /// </summary>
        /// <param name="selectionModel"></param>
        public void ValidarSeContemApenasUmaSelecao(RowSelectionModel selectionModel = null)
        {
            selectionModel = selectionModel ?? RowSelecionModel;

            // No selection and more than one selection throw with different messages; exactly one
            // selected row passes.
            if (selectionModel.SelectedRows.Count < 1)
            {
                throw new InvalidOperationException("É necessário selecionar uma linha do grid.");
            }

            if (selectionModel.SelectedRows.Count > 1)
            {
                throw new InvalidOperationException("Selecione apenas uma linha do grid.");
            }
        }
    }
}
