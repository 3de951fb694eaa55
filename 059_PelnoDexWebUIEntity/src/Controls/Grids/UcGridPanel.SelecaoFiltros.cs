/*
 * Turns query results or client-side JSON rows into a set of printable columns, and sets up the
 * grid's selection model and its filters. For printing, JSON rows become a DataTable. Each
 * DataTable column is then matched to the search configuration's column metadata, filtered through
 * IsImprimivel and keyed by print position. The multi-selection setters read the selected rows,
 * replace RowSelecionModel with a checkbox model and put those rows back on it before wiring
 * events. Check-all scripts raise a client-side markedAll flag that the per-row scripts test.
 * InitFilters builds the free-text "filter all" box under the IsFilterInitialized guard,
 * InitFiltersFromXml calls it before adding XML-declared filters, and every expression-based
 * AddFilter variant resolves a lambda into a column attribute and access path for one column-based
 * AddFilter overload.
 */
using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Newtonsoft.Json;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.UI;
using System.Xml.Serialization;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public partial class UcGridPanel : PGridPanel
    {
        /// <summary>
        /// Monta as informações de impressão a partir do dataTable (resultado da consulta).
        /// </summary>
        public void ImprimirRegistros(Ext.Net.DirectEventArgs e, DataTable dataTable)
        {
            // Column metadata comes from the search configuration, not from the DataTable. A
            // DataTable column with no metadata whose DataIndex equals its name yields null below
            // and is dropped by IsImprimivel.
            var columns = SearchConfig.ColumnsMetaData.Select(x => x.Value).ToArray();

            // Keys are print positions. Index advances only for kept columns, so keys run 0..n-1
            // without gaps in DataTable column order. For example, with columns A, B, C where B is
            // not printable, A gets key 0 and C gets key 1.
            var columnsMetaData = new Dictionary<int, ColumnMetaData>();
            var index = 0;

            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                // Array.Find returns the first metadata entry whose DataIndex matches, or null
                // when none does.
                var column = Array.Find(columns, x => x.DataIndex == dataColumn.ColumnName);

                if (!IsImprimivel(column))
                    continue;

                // The ColumnMetaData instance from SearchConfig is changed in place. Its query
                // column name is set and its ColumnAttribute is replaced by a new one holding only
                // the column name, so other code reading this metadata afterwards sees these
                // values.
                column.QueryColumnName = dataColumn.ColumnName;
                column.ColumnAttribute = new ColumnAttribute { ColumnName = dataColumn.ColumnName };

                columnsMetaData.AddUnique(index, column);

                // Only printable columns add their width to columnTotalSize, so skipped columns do
                // not count toward that total.
                columnTotalSize += column.Width;
                index++;
            }

            // Hands the position-keyed metadata, together with the same DataTable, to the overload
            // that takes the metadata dictionary.
            this.ImprimirRegistros(e, dataTable, columnsMetaData);
        }
        /// <summary>
        /// Rebuilds a DataTable from client JSON and sends it through the DataTable overload.
        /// template is a type pattern for DeserializeAnonymousType, and its first element's runtime
        /// type supplies the properties, so template must hold at least one element shaped like the
        /// JSON rows.
        /// </summary>
        public void ImprimirRegistros<T>(Ext.Net.DirectEventArgs e, string data, IList<T> template)
        {
            var registros = JsonConvert.DeserializeAnonymousType(data, template);

            // An empty JSON array prints nothing and builds no DataTable.
            if (registros.Count == 0)
                return;

            var dataTable = new DataTable();

            // Properties come from the runtime type of template[0], so column order follows that
            // type's property order. For example, new { Codigo = 0, Valor = (decimal?)null } gives
            // columns Codigo (int) and Valor (decimal).
            var propiedades = template[0].GetType().GetProperties();

            foreach (var propertyInfo in propiedades)
            {
                // Each DataTable column takes the property's CLR type, unwrapped when it is Nullable.
                dataTable.Columns.Add(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType);
            }

            foreach (var item in registros)
            {
                var newRow = dataTable.NewRow();

                foreach (var propertyInfo in propiedades)
                {
                    if (dataTable.Columns.Contains(propertyInfo.Name))
                    {
                        // A DataRow cell cannot take a CLR null, so null property values are
                        // stored as DBNull.Value.
                        newRow[propertyInfo.Name] = propertyInfo.GetValue(item) ?? DBNull.Value;
                    }
                }

                dataTable.Rows.Add(newRow);
            }

            // Each column created here is printed only if some column metadata has a DataIndex
            // equal to the property name. Other properties are dropped by the matching step in the
            // DataTable overload.
            this.ImprimirRegistros(e, dataTable);
        }
        /// <summary>
        /// A column is printable only when it has metadata and its renderer is a
        /// PrimitiveJavaScriptRenderer or TextRenderer (or a subclass of either) or exactly the
        /// Renderer type. Its ColumnAttribute must also not be marked IsClass.
        /// </summary>
        private bool IsImprimivel(ColumnMetaData columnMetaData)
        {
            if (columnMetaData == null)
                return false;

            // "is" accepts subclasses, while the GetType comparison accepts only Renderer itself,
            // so any other Renderer subclass makes the column non-printable.
            if (!(columnMetaData.Renderer is PrimitiveJavaScriptRenderer)
                && !(columnMetaData.Renderer is TextRenderer)
                && columnMetaData.Renderer.GetType() != typeof(Renderer))
                return false;

            if (columnMetaData.ColumnAttribute?.IsClass == true)// n suporta relacionamento, somente a entidade base
                return false;

            return true;
        }


        /// <summary>
        /// Reads the non-public instance field jsonData declared on Ext.Net StoreBase from
        /// StorePrimary through reflection. Returns null when no field by that name is found. The
        /// cast throws InvalidCastException if the field holds a non-string value.
        /// </summary>
        public string GetJsonData()
        {
            FieldInfo field = typeof(Ext.Net.StoreBase).GetField("jsonData", BindingFlags.NonPublic | BindingFlags.Instance);

            if (field != null)
                return (string)field.GetValue(this.StorePrimary);

            return null;
        }

        /// <summary>
        /// Writes the same non-public jsonData field on StorePrimary. When the field is not found,
        /// the call does nothing.
        /// </summary>
        public void SetJsonData(string value)
        {
            FieldInfo field = typeof(Ext.Net.StoreBase).GetField("jsonData", BindingFlags.NonPublic | BindingFlags.Instance);

            if (field != null)
                field.SetValue(this.StorePrimary, value);

        }

        /// <summary>
        /// Configura o RowSelectionModel GLOBAL do grid principal para múltipla seleção com botão checkbox de check/uncheck na primeira coluna sendo visíve
        /// </summary>
        public void SetMultiSelection(
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowSelect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowDeselect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler beforeCheckAllClick = null)
        {
            // The selected rows must be read before the model is replaced. The new
            // CheckboxSelectionModel starts empty, and SetSelection puts the old rows back on it.
            var selectedRows = this.RowSelecionModel.SelectedRows;
            // HideCheckAll = false keeps the check-all checkbox visible, so the whole page of rows
            // can be toggled at once.
            this.RowSelecionModel = new Ext.Net.CheckboxSelectionModel
            {
                HideCheckAll = false,
            };
            this.RowSelecionModel.SetSelection(selectedRows);
            // The events are wired to this new model, not to SelectionModel.Primary as in the
            // overload below.
            Ext.Net.RowSelectionModel selModel = this.RowSelecionModel;
            ConfigMultiSelection(selModel, rowSelect, rowDeselect, beforeCheckAllClick);
        }

        /// <summary>
        /// Configura o default SelectionModel do grid principal para múltipla seleção
        /// </summary>
        public void ConfigMultiSelection(
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowSelect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowDeselect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler beforeCheckAllClick = null)
        {
            // The cast throws InvalidCastException when the grid's primary selection model is not
            // a RowSelectionModel or a subclass of it, such as CheckboxSelectionModel.
            Ext.Net.RowSelectionModel selModel = (Ext.Net.RowSelectionModel)this.SelectionModel.Primary;
            ConfigMultiSelection(selModel, rowSelect, rowDeselect, beforeCheckAllClick);
        }

        /// <summary>
        /// Each handler is wired only when supplied. Handlers and scripts are appended with +=, so
        /// calling this twice on the same model attaches them twice. Row select and deselect
        /// requests block the screen until they complete. While a check-all request is running, the
        /// markedAll flag makes those row events return false on the client, so no per-row request
        /// is sent.
        /// </summary>
        public void ConfigMultiSelection(
            Ext.Net.RowSelectionModel selectionModel,
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowSelect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler rowDeselect = null,
            Ext.Net.ComponentDirectEvent.DirectEventHandler beforeCheckAllClick = null)
        {
            if (rowSelect != null)
            {
                selectionModel.DirectEvents.RowSelect.Event += rowSelect;
                // In the format string, {0} is the block-screen script and {1} is the selection
                // model's client id. Doubled braces become literal JavaScript braces. Returning
                // false from the Before script cancels the direct event.
                selectionModel.DirectEvents.RowSelect.Before += string.Format(@"if ({1}.markedAll) {{ return false; }} else {{ {0} }}", ExtHelper.BlockScreen(), selectionModel.ClientID);
                selectionModel.DirectEvents.RowSelect.Complete += ExtHelper.UnblockScreen();
            }
            if (rowDeselect != null)
            {
                selectionModel.DirectEvents.RowDeselect.Event += rowDeselect;
                selectionModel.DirectEvents.RowDeselect.Before += string.Format(@"if ({1}.markedAll) {{ return false; }} else {{ {0} }}", ExtHelper.BlockScreen(), selectionModel.ClientID);
                selectionModel.DirectEvents.RowDeselect.Complete += ExtHelper.UnblockScreen();
            }
            if (beforeCheckAllClick != null)
            {
                selectionModel.DirectEvents.BeforeCheckAllClick.Event += beforeCheckAllClick;
                // Sets markedAll before the check-all request and clears it in Complete, together
                // with blocking and unblocking the screen. This is the flag the row Before scripts
                // test to suppress per-row requests during check-all.
                selectionModel.DirectEvents.BeforeCheckAllClick.Before += ExtHelper.BlockScreen() + @" this.markedAll = true;";
                selectionModel.DirectEvents.BeforeCheckAllClick.Complete += ExtHelper.UnblockScreen() + @" this.markedAll = false;";
            }
        }

        /// <summary>
        /// Does the same read, replace and restore of the selection model as SetMultiSelection. It
        /// then wires the server SelectionChange event, with optional client scripts that run
        /// before the request and after it completes.
        /// </summary>
        public void SetMultiSelectionSelectionChange(
            Ext.Net.ComponentDirectEvent.DirectEventHandler selectionChange,
            string selectionChangeBefore = null,
            string selectionChangeAfter = null)
        {
            var selectedRows = this.RowSelecionModel.SelectedRows;

            this.RowSelecionModel = new Ext.Net.CheckboxSelectionModel
            {
                HideCheckAll = false
            };

            this.RowSelecionModel.SetSelection(selectedRows);

            Ext.Net.RowSelectionModel selModel = this.RowSelecionModel;

            this.ConfigMultiSelectionSelectionChange(selModel, selectionChange, selectionChangeBefore, selectionChangeAfter);
        }

        /// <summary>
        /// Client-side variant. selectionChangeFn is handed to the SelectionChange listener as a
        /// JavaScript function, and no server event is wired.
        /// </summary>
        public void SetMultiSelectionSelectionChange(string selectionChangeFn)
        {
            var selectedRows = this.RowSelecionModel.SelectedRows;

            this.RowSelecionModel = new Ext.Net.CheckboxSelectionModel
            {
                HideCheckAll = false
            };

            this.RowSelecionModel.SetSelection(selectedRows);

            Ext.Net.RowSelectionModel selModel = this.RowSelecionModel;

            this.ConfigMultiSelectionSelectionChange(selModel, selectionChangeFn);
        }

        /// <summary>
        /// Each of the three parts is optional and is appended, so repeated calls accumulate
        /// handlers and scripts on the same model.
        /// </summary>
        public void ConfigMultiSelectionSelectionChange(
            Ext.Net.RowSelectionModel selectionModel,
            Ext.Net.ComponentDirectEvent.DirectEventHandler selectionChange = null,
            string selectionChangeBefore = null,
            string selectionChangeAfter = null)
        {
            if (selectionChange != null)
            {
                selectionModel.DirectEvents.SelectionChange.Event += selectionChange;
            }
            if (selectionChangeBefore != null)
            {
                selectionModel.DirectEvents.SelectionChange.Before += selectionChangeBefore;
            }
            if (selectionChangeAfter != null)
            {
                selectionModel.DirectEvents.SelectionChange.Complete += selectionChangeAfter;
            }
        }

        public void ConfigMultiSelectionSelectionChange(
            Ext.Net.RowSelectionModel selectionModel,
            string selectionChangeFn)
        {
            // Here markedAll lives on the grid's store rather than on the selection model. It is
            // true only between BeforeCheckAllClick and AfterCheckAllClick, which lets the
            // SelectionChange function test this.grid.store.markedAll during a check-all.
            selectionModel.Listeners.BeforeCheckAllClick.Handler += @"
                this.grid.store.markedAll = true;
            ";

            selectionModel.Listeners.AfterCheckAllClick.Handler += @"
                this.grid.store.markedAll = false;
            ";

            // Fn is assigned, not appended, so a later call replaces the previous function.
            selectionModel.Listeners.SelectionChange.Fn = selectionChangeFn;
        }

        /// <summary>
        /// Collects the RecordID of each selected row. The set drops duplicate ids and is empty
        /// when nothing is selected.
        /// </summary>
        public HashSet<string> GetPrimaryKeysSelected()
        {
            var primaryKeysSelected = new HashSet<string>();

            foreach (var selectedRow in this.RowSelecionModel.SelectedRows)
            {
                primaryKeysSelected.Add(selectedRow.RecordID);
            }

            return primaryKeysSelected;
        }

        #region Inicializacao filtros

        /// <summary>
        /// Builds the filter-all box through InitFilters, then adds each filter declared in
        /// SearchConfigXml. Nothing happens without an XML config. When the XML has no filter sets,
        /// only InitFilters runs.
        /// </summary>
        public void InitFiltersFromXml(IEntity entityInstance, bool isAndBetweenFilterSets = false)
        {
            if (this.SearchConfigXml != null)
            {
                var filterConfigXml = this.SearchConfigXml.FilterConfig;

                this.InitFilters(entityInstance, isAndBetweenFilterSets);

                if (filterConfigXml.FilterSetCollection.Any())
                {
                    // The collection index restarts at 0. The component index continues from the
                    // number of filters already in SearchConfig.Filters, so XML filters come after
                    // them.
                    this.curretFilterCollectionIndex = 0;
                    this.currentComponentIndex = this.SearchConfig.Filters.Count;

                    foreach (var filterSet in filterConfigXml.FilterSetCollection)
                    {
                        foreach (var filterXml in filterSet.Filters)
                        {
                            // The column attribute is resolved from the XML access path string,
                            // unlike the expression-based overloads below, which resolve it from a
                            // lambda.
                            var column = ManagedEntityUtils.GetColumnAttribute(filterXml.AccessPath);

                            // A filter also feeds the filter-all box when FilterSetAll lists a
                            // filter with exactly the same access path string.
                            var addToFilterAll =
                            filterConfigXml
                                .FilterSetAll.Filters.Any(x => x.AccessPath == filterXml.AccessPath);

                            // Enum.Parse is case-sensitive here and throws ArgumentException when
                            // Operation is not an OperatorEnum member name or numeric value.
                            this.AddFilter(
                                column,
                                filterXml.AccessPath,
                                (OperatorEnum)System.Enum.Parse(typeof(OperatorEnum), filterXml.Operation),
                                this.curretFilterCollectionIndex,
                                filterXml.Header,
                                addToFilterAll);
                        }
                    }

                    // The flag is set here only when at least one filter set exists. Otherwise it
                    // keeps whatever value InitFilters left.
                    this.IsFilterInitialized = true;
                }
            }
        }

        /// <summary>
        /// Runs only while IsFilterInitialized is false, and sets it true only when BtnFilters
        /// exists. Without BtnFilters, every call repeats the IsAndBetweenFilterSets and EntityType
        /// assignments and does nothing else.
        /// </summary>
        public void InitFilters(IEntity entityInstance, bool isAndBetweenFilterSets = false, bool isTxtFiltroTodosHide = false, bool isBtnMenuFiltroHide = false)
        {
            try
            {
                if (!this.IsFilterInitialized)
                {
                    this.IsAndBetweenFilterSets = isAndBetweenFilterSets;
                    this.EntityType = entityInstance.GetType();

                    if (this.BtnFilters != null)
                    {
                        // Menu settings (a width of 485 and allowing other menus to stay open) are
                        // applied only on the first, non-postback load.
                        if (!this.Page.IsPostBack)
                        {
                            this.BtnFilters.Menu.Primary.AllowOtherMenus = true;
                            this.BtnFilters.Menu.Primary.Width = 485;
                            this.BtnFilters.Menu.Primary.DoLayout();
                        }

                        if (!isTxtFiltroTodosHide)
                        {
                            // The filter-all box takes component index 0.
                            this.currentComponentIndex = 0;

                            // A txtFiltroTodosWidth value in the query string overrides the box's
                            // current width. The value is converted through ToInteger.
                            if (Page.Request.QueryString["txtFiltroTodosWidth"] != null)
                            {
                                int larguraTxtFiltroTodos = Page.Request.QueryString["txtFiltroTodosWidth"].ToInteger();
                                this.txtFiltroTodosWidth = larguraTxtFiltroTodos;
                            }

                            // The box ID is the entity type name. That ID also builds the store
                            // parameter key at the end of this block.
                            var txtFiltroTodos = new PTextBox
                            {
                                Width = this.txtFiltroTodosWidth,
                                ID = string.Format("{0}", this.EntityType.Name),
                                StyleSpec = "margin-right: 50px !important;",
                                IgnoreBlurInitValue = true,
                                TipoDeDado = DataType.Texto,
                            };

                            // Inserting at position 0 puts the box first on the top bar.
                            TopBarControl.Items.Insert(0, txtFiltroTodos);

                            // Navigation confirms through BtnConfirmarConsulta when it exists,
                            // otherwise through the apply-filters button.
                            var BtnConfirmarConsultaOuBtnApplyFilter = BtnConfirmarConsulta ?? this.BtnApplyFilters;

                            txtFiltroTodos.SetIsEnterTab(false);

                            // In this script, {0} is the apply button, {1} the box, {2} the grid,
                            // {3} the confirm-or-apply button, {4} the parent trigger field and
                            // {5} the filter menu button. Enter with new text clicks apply and
                            // reselects the text. Enter with the same text as UltimaConsultaText
                            // navigates instead: for example, when "abc" was already searched,
                            // Enter on "abc" calls navegaNoGrid. Enter on an empty box navigates
                            // when the store has exactly one row, opens the filter menu when
                            // nothing is selected, and navigates otherwise. Any other special key
                            // navigates.
                            txtFiltroTodos.Listeners.SpecialKey.Handler = string.Format(@"
                                                if (e.getKey() == Ext.EventObject.ENTER) {{ 
                                                    if ({1}.getValue() != '') {{ 
                                                        if ({2}.UltimaConsultaText != {1}.getValue()) {{
                                                            {0}.fireEvent('click');
                                                            this.focus();
                                                            this.selectText();
                                                        }} else {{
                                                            navegaNoGrid(e, {2}, {1}, {3}, parent.{4}, true);
                                                        }}
                                                    }} else {{
                                                        if ({2}.store.getCount() == 1) {{
                                                            navegaNoGrid(e, {2}, {1}, {3}, parent.{4}, true);
                                                        }} else if ({2}.getSelectionModel().getCount() <= 0) {{
                                                            {5}.showMenu();
                                                        }} else {{
                                                            navegaNoGrid(e, {2}, {1}, {3}, parent.{4}, true);
                                                        }}                                                      
                                                    }}
                                                }} else {{
                                                    navegaNoGrid(e, {2}, {1}, {3}, parent.{4}, true);
                                                }}",
                                                                                        this.BtnApplyFilters.ClientID,
                                                                                        txtFiltroTodos.ClientID,
                                                                                        this.ClientID,
                                                                                        BtnConfirmarConsultaOuBtnApplyFilter.ClientID,
                                                                                        this.ParentTriggerFieldId,
                                                                                        this.BtnFilters.ClientID);

                            // KeyUp is appended, so any existing KeyUp handler still runs, and
                            // then hiddenBtnFilters is called with the box and the filter menu
                            // button.
                            txtFiltroTodos.Listeners.KeyUp.Handler += string.Format(@"hiddenBtnFilters(e, {0}, {1});", txtFiltroTodos.ClientID, this.BtnFilters.ClientID);

                            // The grid's KeyDown handler is replaced rather than appended. It
                            // passes the same box, confirm-or-apply button, grid and parent
                            // trigger field to verificaTeclasOnNavegaNoGrid.
                            this.Listeners.KeyDown.Handler = string.Format("verificaTeclasOnNavegaNoGrid(e, {0}, {1}, {2}, parent.{3});", txtFiltroTodos.ClientID, BtnConfirmarConsultaOuBtnApplyFilter.ClientID, this.ClientID, this.ParentTriggerFieldId);

                            if (this.BtnConfirmarConsulta != null)
                            {
                                // Double-clicking a row fires the confirm button's click, and this
                                // is wired only when that button exists.
                                this.Listeners.RowDblClick.Handler = string.Format("{0}.fireEvent('click');", this.BtnConfirmarConsulta.ClientID);
                            }

                            if (!this.Page.IsPostBack)
                            {
                                // Focus is set only on the first load, so postbacks do not move
                                // focus back to the box.
                                txtFiltroTodos.Focus();
                            }

                            this.TxtFiltroTodos = txtFiltroTodos;
                            this.TxtFiltroTodos.Cls = "css-class-input-filter-all";


                            // ParameterMode.Raw emits the JavaScript expression itself rather than
                            // a quoted string. Each store load therefore reads the box's current
                            // value on the client and sends it under the filter-all key that
                            // FilterUtils builds from the box ID.
                            this.StorePrimary.BaseParams.Add(new Ext.Net.Parameter(FilterUtils.GetFilterAccessPathAll(txtFiltroTodos.ID), string.Format("{0}.getValue()", txtFiltroTodos.ClientID), Ext.Net.ParameterMode.Raw));
                        }

                        this.IsFilterInitialized = true;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion Inicializacao filtros

        #region AddFilter
        /// <summary>
        /// Forwards to the base expression overload with FilterConfig(FilterConfigEnum.Extra), so
        /// the operator is the property's default for match mode ANY.
        /// </summary>
        public Filter AddFilterExtraSub(
                Expression<Func<object>> expression,
                string header = null,
                bool addToFilterAll = false,
                object[] initialValues = null,
                string filterName = null,
                bool required = false,
                bool isFixed = false,
                int? filterCollectionIndex = null,
                bool isCustom = false
            )
        {
            return this.AddFilter(expression,
                                  header: header,
                                    addToFilterAll: addToFilterAll,
                                    initialValues: initialValues,
                                    filterName: filterName,
                                    required: required,
                                    isFixed: isFixed,
                                    filterCollectionIndex: filterCollectionIndex,
                                    filterConfig: new FilterConfig(FilterConfigEnum.Extra),
                                    isCustom: isCustom);

        }

        /// <summary>
        /// Forwards every argument unchanged to the base expression overload, so a null
        /// filterConfig stays null.
        /// </summary>
        public Filter AddFilterSub(
                Expression<Func<object>> expression,
                string header = null,
                bool addToFilterAll = false,
                object[] initialValues = null,
                string filterName = null,
                bool required = false,
                bool isFixed = false,
                int? filterCollectionIndex = null,
                FilterConfig filterConfig = null,
                bool isCustom = false
            )
        {
            return this.AddFilter(expression,
                                    header: header,
                                    addToFilterAll: addToFilterAll,
                                    initialValues: initialValues,
                                    filterName: filterName,
                                    required: required,
                                    filterConfig: filterConfig,
                                    isFixed: isFixed,
                                    filterCollectionIndex: filterCollectionIndex,
                                    isCustom: isCustom);
        }

        /// <summary>
        /// Resolves the column attribute and full access path from the lambda and picks the
        /// property's default operator for MatchModeEnum.ANY. It then forwards to the column-based
        /// overload, and it is the only overload here that passes isCustom and entityType.
        /// </summary>
        public Filter AddFilter(
            Expression<Func<object>> expression,
            string header = null,
             bool addToFilterAll = false,
                object[] initialValues = null,
                string filterName = null,
                bool required = false,
                FilterConfig filterConfig = null,
                 bool isFixed = false,
                int? filterCollectionIndex = null, bool isCustom = false, Type entityType = null)
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(column, ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                            FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY), filterCollectionIndex, header, addToFilterAll,
                                            initialValues, filterName, required, filterConfig: filterConfig,
                                            isFixed: isFixed, isCustom: isCustom, entityType: entityType);
        }

        /// <summary>
        /// Uses the given operator instead of the property default, with no filter collection index
        /// (null).
        /// </summary>
        public Filter AddFilter(
           Expression<Func<object>> expression,
           OperatorEnum compareOperator,
           string header = null,
           bool addToFilterAll = false,
           object[] initialValues = null,
           string filterName = null,
           bool required = false,
            FilterConfig filterConfig = null,
            bool isFixed = false)
        {
            var columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(columnAttribute, ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                            compareOperator
                                            , filterCollectionIndex: null, header, addToFilterAll, initialValues, filterName, required, filterConfig: filterConfig, isFixed: isFixed);
        }

        /// <summary>
        /// Same as the overload above, but forwards the caller's filter collection index.
        /// </summary>
        public Filter AddFilter(
           Expression<Func<object>> expression,
           OperatorEnum compareOperator,
           int? filterCollectionIndex,
           string header = null,
           bool addToFilterAll = false,
           object[] initialValues = null,
           string filterName = null,
           bool required = false,
            FilterConfig filterConfig = null,
            bool isFixed = false)
        {
            var columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(columnAttribute, ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                            compareOperator
                                            , filterCollectionIndex, header, addToFilterAll, initialValues, filterName, required, filterConfig: filterConfig, isFixed: isFixed);
        }

        /// <summary>
        /// Builds a FilterConfig with only FilterType set and uses the property's default operator
        /// with no collection index.
        /// </summary>
        public Filter AddFilter(
                   Expression<Func<object>> expression,
                   FilterTypeEnum filterType,
                   string header = null,
                   bool addToFilterAll = false,
                   object[] initialValues = null,
                   string filterName = null,
                   bool required = false,
                   bool isFixed = false)
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            var filterConfig = new FilterConfig { FilterType = filterType };

            return this.AddFilter(column, ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                        FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY), null, header, addToFilterAll,
                                        initialValues, filterName, required, filterConfig: filterConfig, isFixed: isFixed);
        }

        /// <summary>
        /// Passes url through to the column-based overload. filterConfig is forwarded as given,
        /// including null.
        /// </summary>
        public Filter AddFilterUrl(
                    Expression<Func<object>> expression,
                    string header = null,
                    bool isAddToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    string url = null,
                    FilterConfig filterConfig = null,
                    bool isFixed = false)
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(column, ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                            FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY), null, header, isAddToFilterAll,
                                            initialValues, filterName, required, url: url, filterConfig: filterConfig, isFixed: isFixed);
        }

        /// <summary>
        /// Default operator with FilterConfig(FilterConfigEnum.Extra) and no collection index.
        /// </summary>
        public Filter AddFilterExtra(
                    Expression<Func<object>> expression,
                    string header = null,
                    bool addToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    bool isFixed = false)
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(column,
                                    ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                    FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY),
                                    filterCollectionIndex: null,
                                    header,
                                    addToFilterAll,
                                    initialValues,
                                    filterName,
                                    required,
                                    isFixed: isFixed,
                                    filterConfig: new FilterConfig(FilterConfigEnum.Extra));
        }

        /// <summary>
        /// Uses the caller's FilterConfig when supplied and falls back to
        /// FilterConfig(FilterConfigEnum.Extra) when it is null.
        /// </summary>
        public Filter AddFilterExtra(
                    Expression<Func<object>> expression,
                    FilterConfig filterConfig = null,
                    string header = null,
                     bool addToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    bool isFixed = false
                    )
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(column,
                                   ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                    FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY),
                                    filterCollectionIndex: null,
                                    header,
                                    addToFilterAll,
                                    initialValues,
                                    filterName,
                                    required,
                                    isFixed: isFixed,
                                    filterConfig: filterConfig ?? new FilterConfig(FilterConfigEnum.Extra)
                                    );
        }

        /// <summary>
        /// Explicit operator with the Extra config and no collection index.
        /// </summary>
        public Filter AddFilterExtra(
                    Expression<Func<object>> expression,
                    OperatorEnum compareOperator,
                    string header = null,
                    bool addToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    bool isFixed = false)
        {
            var columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(columnAttribute,
                                    ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                    compareOperator,
                                    filterCollectionIndex: null,
                                    header,
                                    addToFilterAll,
                                    initialValues,
                                    filterName,
                                    required,
                                    isFixed: isFixed,
                                    filterConfig: new FilterConfig(FilterConfigEnum.Extra));
        }

        /// <summary>
        /// Explicit operator with the Extra config and the caller's filter collection index.
        /// </summary>
        public Filter AddFilterExtra(
                    Expression<Func<object>> expression,
                    OperatorEnum compareOperator,
                    int? filterCollectionIndex,
                    string header = null,
                    bool addToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    bool isFixed = false)
        {
            var columnAttribute = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(columnAttribute,
                                    ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                    compareOperator,
                                    filterCollectionIndex: filterCollectionIndex,
                                    header,
                                    addToFilterAll,
                                    initialValues,
                                    filterName,
                                    required,
                                    isFixed: isFixed,
                                    filterConfig: new FilterConfig(FilterConfigEnum.Extra));
        }

        /// <summary>
        /// Combines url with the Extra config and the property's default operator, with no
        /// collection index.
        /// </summary>
        public Filter AddFilterUrlExtra(
                    Expression<Func<object>> expression,
                    string header = null,
                    bool isAddToFilterAll = false,
                    object[] initialValues = null,
                    string filterName = null,
                    bool required = false,
                    string url = null,
                    bool isFixed = false)
        {
            var column = ManagedEntityUtils.GetColumnAttribute(expression);

            return this.AddFilter(column,
                                    ExpressionProcessor.GetFullQualifiedAccessPath(expression),
                                    FilterUtils.GetPropertyDefaultOperation(column.Property, MatchModeEnum.ANY),
                                    filterCollectionIndex: null,
                                    header,
                                    isAddToFilterAll,
                                    initialValues,
                                    filterName,
                                    required,
                                    url: url,
                                    isFixed: isFixed,
                                    filterConfig: new FilterConfig(FilterConfigEnum.Extra));
        }


        #endregion AddFilter
    }
}
