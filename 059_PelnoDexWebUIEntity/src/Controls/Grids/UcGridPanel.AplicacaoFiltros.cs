/*
 * Turns grid filter input into grouped filter sets for a data query, and sets up the grid's paging
 * and client-side loading settings. ApplyFilters reads the request parameters and groups the
 * non-empty values by collection index. It expands a global "All" search over the configured
 * columns, enforces the required and at-least-one rules, and stores the grouping as JSON in a
 * hidden field. SetFilters reads that JSON back and builds Filter objects into
 * SearchConfig.FiltersSetCollection. The static TransformFilters and ProcessFilters do the same
 * work over dictionaries passed in rather than the control's state. Store_RefreshData drives
 * RefreshData, PrepareDataControls performs one-time setup, and PrepareClientSideConfig writes
 * settings for client-side loading.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Serialization.Serializers;
    using Ext.Net;
    using JsonReader = Ext.Net.JsonReader;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Utils;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;

    /// <summary>
    /// Controle que herda de GridPanel (http://docs.sencha.com/ext-js/4-1/#!/api/Ext.grid.Panel) e acrescenta
    /// algumas funcionalidades.
    /// </summary>
    public partial class UcGridPanel : PGridPanel
    {

        #region Methods

        /// <summary>
        /// Recupera os filtros no HiddenField.
        /// </summary>
        protected void SetFilters()
        {
            try
            {
                //Get the filters collection on the Hidden
                string hiddenFiltersValue = (string)HiddenFilters.StatelessValue;
                // An empty hidden field, or one holding the JSON literal null, yields an empty
                // dictionary, so no filter sets are added.
                Dictionary<string, Dictionary<string, string>> filterCollectionDictionary =
                    (string.IsNullOrEmpty(hiddenFiltersValue) ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(hiddenFiltersValue)) ??
                    new Dictionary<string, Dictionary<string, string>>();

                // For each filter on the collection
                foreach (KeyValuePair<string, Dictionary<string, string>> filterCollection in filterCollectionDictionary)
                {
                    // Holds one Filter per filter key for the current collection index; the whole
                    // dictionary is stored under that index at the end of the outer loop.
                    Dictionary<string, Filter> filters = new Dictionary<string, Filter>();
                    // This first pass only sizes each configured filter's value array: a key with
                    // a suffix after "___" gets two slots, a plain key one. It must finish before
                    // the fill pass below; otherwise, when a key has entries for both suffixes,
                    // reallocating for the second would wipe the value already written for the
                    // first.
                    foreach (KeyValuePair<string, string> filter in filterCollection.Value)
                    {
                        // Keys in the "All" collection are column access paths rather than
                        // configured filter keys, so no configured value array is prepared for
                        // them.
                        if (filterCollection.Key != "All")
                        {
                            string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                            string filterSuffix = FilterUtils.ParseFilterSuffixFromFilter(filter.Key, "___");
                            if (!StringUtils.IsEmpty(filterSuffix))
                            {
                                if (filterSuffix == "1")
                                {
                                    this.SearchConfig.Filters[filterKey].Value = new object[2];
                                }
                                else
                                {
                                    this.SearchConfig.Filters[filterKey].Value = new object[2];
                                }
                            }
                            else
                            {
                                this.SearchConfig.Filters[filterKey].Value = new object[1];
                            }
                        }
                    }
                    foreach (KeyValuePair<string, string> filter in filterCollection.Value)
                    {
                        string accessPath;
                        Veltatec.Data.Framework.Attributes.ColumnAttribute column;
                        Veltatec.Data.Framework.Enum.OperatorEnum filterOperator;
                        // A plain key writes slot 0; a suffix is read as the slot number, so a
                        // suffix of "1" writes the second slot of the two-slot array.
                        int valueIndex = 0;
                        string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                        string key = FilterUtils.ParseFilterSuffixFromFilter(filter.Key, "___");

                        if (!StringUtils.IsEmpty(key))
                        {
                            valueIndex = ConvertibleUtils.ToInteger(key);
                        }

                        // Verifica se é uma configuração de filtro customizado para adicionar no valor do filtro, caso contrário segue o fluxo normal
                        if (this.SearchConfig.Filters.ContainsKey(filterKey))
                        {
                            // A custom filter only gets its sanitized value stored on the search
                            // configuration and skips the rest of the loop, so no Filter for it is
                            // added to this set.
                            if (this.SearchConfig.Filters[filterKey].IsCustom)
                            {
                                ((object[])this.SearchConfig.Filters[filterKey].Value)[valueIndex] = Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value);
                                continue;
                            }
                        }

                        if (filterCollection.Key != "All")
                        {
                            // The access path is parsed out of the filter key and used to find the
                            // column metadata for the property being filtered.
                            accessPath = FilterUtils.ParseAccessPathFromFilter(filter.Key, "___");
                            column = ManagedEntityUtils.GetColumnAttribute(accessPath);
                            // A named filter uses the operator from its search configuration; in
                            // the "All" branch below the property's default operator is used
                            // instead.
                            filterOperator = this.SearchConfig.Filters[filterKey].Operation;
                            ((object[])this.SearchConfig.Filters[filterKey].Value)[valueIndex] = Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value);

                            // The value is written before this check, so an app-computed column
                            // still holds its value on the configuration even though no Filter is
                            // built for it.
                            if (column.IsAppComputed)
                            {
                                continue;
                            }

                            // Both suffixed entries of a two-value filter share one filterKey, and
                            // this guard keeps only one Filter for them.
                            if (!filters.ContainsKey(filterKey))
                            {
                                // The Filter receives the configured value array, the default
                                // junction and match mode, and the configured FilterConfig.
                                filters.Add(filterKey, new Filter("", ManagedEntityUtils.ParseDeclaringPath(accessPath), column, filterOperator, default(JunctionEnum), (object[])this.SearchConfig.Filters[filterKey].Value, default(MatchModeEnum)) { FilterConfig = this.SearchConfig.Filters[filterKey].FilterConfig });
                            }
                        }
                        else
                        {
                            // Verifica se o filtro é um que existe dentro do filtro "Todos".
                            accessPath = filter.Key;
                            // In the "All" collection, each key is already a full access path to a
                            // column that the global search covers.
                            column = ManagedEntityUtils.GetColumnAttribute(accessPath);

                            if (column.IsAppComputed)
                            {
                                continue;
                            }

                            // With no configured filter for the column, the operator comes from
                            // the property's default.
                            filterOperator = FilterUtils.GetPropertyDefaultOperation(column.Property);
                            if (!filters.ContainsKey(filterKey))
                            {
                                // The global search value goes into a new one-element array, so
                                // these filters never share the configured value arrays.
                                filters.Add(filterKey, new Filter("", ManagedEntityUtils.ParseDeclaringPath(accessPath), column, filterOperator, default(JunctionEnum), new object[] { Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value) }, default(MatchModeEnum)));
                            }
                        }
                    }
                    // Each collection index becomes one entry in FiltersSetCollection, holding the
                    // Filter objects built above.
                    this.SearchConfig.FiltersSetCollection.Add(filterCollection.Key, filters);
                }
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// Verifica o fluxo de aplicação do filtro de todos
        /// </summary>
        private static void CheckIfAllIsNotSelectedOnCustomFilters(Dictionary<string, Dictionary<string, string>> filterCollectionDictionary, KeyValuePair<string, Dictionary<string, string>> filterCollection, KeyValuePair<string, string> filter)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Transforma os filtros em configurações do controlador.
        /// </summary>
        protected static Dictionary<string, Dictionary<string, Filter>> TransformFilters(Dictionary<string, Dictionary<string, string>> filterCollectionDictionary, Dictionary<string, Filter> filters) 
        {
            // Mirrors SetFilters, but reads the filter definitions from the filters argument and
            // returns the sets instead of storing them on the search configuration.
            try
            {
                // A null collection is treated as empty, so the result is an empty dictionary.
                filterCollectionDictionary = filterCollectionDictionary ?? new Dictionary<string, Dictionary<string, string>>();
                Dictionary<string, Dictionary<string, Filter>> filtersSetCollection = new Dictionary<string, Dictionary<string, Filter>>();

                // For each filter on the collection
                foreach (KeyValuePair<string, Dictionary<string, string>> filterCollection in filterCollectionDictionary)
                {
                    // Collects the Filter objects for the current collection index; it is added to
                    // the result after both passes.
                    Dictionary<string, Filter> currentfilters = new Dictionary<string, Filter>();
                    // This sizing pass assigns new value arrays to the Filter objects inside the
                    // caller's filters dictionary, so the caller sees those Filter objects changed
                    // after the call.
                    foreach (KeyValuePair<string, string> filter in filterCollection.Value)
                    {
                        if (filterCollection.Key != "All")
                        {
                            string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                            string filterSuffix = FilterUtils.ParseFilterSuffixFromFilter(filter.Key, "___");
                            if (!StringUtils.IsEmpty(filterSuffix))
                            {
                                if (filterSuffix == "1")
                                {
                                    filters[filterKey].Value = new object[2];
                                }
                                else
                                {
                                    filters[filterKey].Value = new object[2];
                                }
                            }
                            else
                            {
                                filters[filterKey].Value = new object[1];
                            }
                        }
                    }
                    foreach (KeyValuePair<string, string> filter in filterCollection.Value)
                    {
                        string accessPath;
                        Veltatec.Data.Framework.Attributes.ColumnAttribute column;
                        Veltatec.Data.Framework.Enum.OperatorEnum filterOperator;
                        // Slot 0 for a plain key; a suffix is read as the slot number to write.
                        int valueIndex = 0;
                        string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                        string key = FilterUtils.ParseFilterSuffixFromFilter(filter.Key, "___");

                        if (!StringUtils.IsEmpty(key))
                        {
                            valueIndex = ConvertibleUtils.ToInteger(key);
                        }

                        // Verifica se é uma configuração de filtro customizado para adicionar no valor do filtro, caso contrário segue o fluxo normal
                        if (filters.ContainsKey(filterKey))
                        {
                            // A custom filter gets its sanitized value stored in the caller's
                            // Filter object, and no entry is added to the returned set.
                            if (filters[filterKey].IsCustom)
                            {
                                ((object[])filters[filterKey].Value)[valueIndex] = Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value);
                                continue;
                            }
                        }

                        if (filterCollection.Key != "All")
                        {
                            accessPath = FilterUtils.ParseAccessPathFromFilter(filter.Key, "___");
                            column = ManagedEntityUtils.GetColumnAttribute(accessPath);
                            // The operator and FilterConfig come from the matching entry in the
                            // filters argument.
                            filterOperator = filters[filterKey].Operation;
                            ((object[])filters[filterKey].Value)[valueIndex] = Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value);

                            // As in SetFilters, the value is stored before this check, so an
                            // app-computed column keeps its value but gets no Filter.
                            if (column.IsAppComputed)
                            {
                                continue;
                            }

                            if (!currentfilters.ContainsKey(filterKey))
                            {
                                currentfilters.Add(filterKey, new Filter("", ManagedEntityUtils.ParseDeclaringPath(accessPath), column, filterOperator, default(JunctionEnum), (object[])filters[filterKey].Value, default(MatchModeEnum)) {FilterConfig = filters[filterKey].FilterConfig});
                            }
                        }
                        else
                        {
                            // Verifica se o filtro é um que existe dentro do filtro "Todos".
                            accessPath = filter.Key;
                            column = ManagedEntityUtils.GetColumnAttribute(accessPath);

                            if (column.IsAppComputed)
                            {
                                continue;
                            }

                            // An "All" entry uses the property's default operator and a fresh
                            // one-element value array.
                            filterOperator = FilterUtils.GetPropertyDefaultOperation(column.Property);
                            if (!currentfilters.ContainsKey(filterKey))
                            {
                                currentfilters.Add(filterKey, new Filter("", ManagedEntityUtils.ParseDeclaringPath(accessPath), column, filterOperator, default(JunctionEnum), new object[] { Veltatec.Data.Framework.Util.SqlUtils.OnlyValidChars(filter.Value) }, default(MatchModeEnum)));
                            }
                        }
                    }
                    filtersSetCollection.Add(filterCollection.Key, currentfilters);
                }
                // Holds one inner dictionary for each collection index in the input, including an
                // empty one when every entry in it was skipped.
                return filtersSetCollection;
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Aplica os filtros passados no ExtraParams do Grid.
        /// </summary>
        public void ApplyFilters(IEnumerable<Parameter> extraParams)
        {
            try
            {
                // Setup must run before SearchConfig.Filters, FiltersAll or FiltersAtLeastOne are
                // read below, because OnPrepareGrid populates them.
                PrepareDataControls();
                // Both flags are reset on each call, so they reflect only the parameters of this
                // call.
                hasFilterAll = false;
                this.HasFiltersAtLeastOne = false;

                Dictionary<string, Dictionary<string, string>> filterCollectionDictionary = new Dictionary<string, Dictionary<string, string>>();
                // LINQ ToDictionary throws if two parameters share a name.
                Dictionary<string, Parameter> extraParamsDictionary = extraParams.ToDictionary(x => x.Name, v => v);
                // The global search parameter's name is derived from the entity type's name.
                string filterTodosAccessPath = FilterUtils.GetFilterAccessPathAll(this.EntityType.Name);

                // Verifica se foi aplicado algum filtro para o TxtFiltroTodos, caso positivo, aplica a todos as colunas que match o BeginsWith
                if (extraParamsDictionary.ContainsKey(filterTodosAccessPath))
                {
                    // A lone "%" is treated as no global search, just like an empty value or the
                    // text "null".
                    string filterValue = extraParamsDictionary[filterTodosAccessPath].Value == "%" ? "" : extraParamsDictionary[filterTodosAccessPath].Value;
                    if (!string.IsNullOrEmpty(filterValue) && filterValue != "null")
                    {
                        string filterAllIndex = FilterUtils.ParseFilterCollectionAllIndex(filterTodosAccessPath);
                        Dictionary<string, string> currentParamsCollection = new Dictionary<string, string>();
                        // The global value is copied to every access path in FiltersAll, all
                        // grouped under the "All" collection index.
                        foreach (string filterTodosKey in this.SearchConfig.FiltersAll)
                        {
                            currentParamsCollection.Add(filterTodosKey, filterValue);
                        }
                        filterCollectionDictionary.Add(filterAllIndex, currentParamsCollection);
                        hasFilterAll = true;
                    }
                    // The global parameter is removed even when its value was empty, so the loop
                    // below never treats it as a column filter.
                    extraParamsDictionary.Remove(filterTodosAccessPath);
                }

                // Busca os outros parametros que não sejam o filtro de todos.
                foreach (KeyValuePair<string, Parameter> filter in extraParamsDictionary)
                {
                    string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                    // Empty values and the literal text "null" count as absent.
                    if (!string.IsNullOrEmpty(filter.Value.Value) && filter.Value.Value != "null")
                    {
                        string accessPath = filter.Key;
                        // While a global search is active, only column filters marked
                        // IsConsiderOnFilterAll are kept. A dropped filter still counts toward the
                        // at-least-one check below.
                        if (!hasFilterAll || this.SearchConfig.Filters[filterKey].FilterConfig.IsConsiderOnFilterAll)
                        {
                            // The collection index parsed from the parameter name decides which
                            // filter set the value joins.
                            string filterCollectionIndex = FilterUtils.ParseFilterCollectionIndex(filter.Key);
                            if(!filterCollectionDictionary.ContainsKey(filterCollectionIndex)) filterCollectionDictionary.Add(filterCollectionIndex, new Dictionary<string, string>());
                            // Parameter names are unique keys here, so this Add cannot collide
                            // with an earlier column parameter.
                            filterCollectionDictionary[filterCollectionIndex].Add(accessPath, filter.Value.Value);
                        }
                        
                        // Caso exista a propriedade IsAtLeastOne, marca o flag HasFiltersAtLeastOne como true
                        if (this.SearchConfig.FiltersAtLeastOne.ContainsKey(accessPath))
                        {
                            // HasFiltersAtLeastOne is reset at the start of each call, so it only
                            // reflects the filters of this call.
                            this.HasFiltersAtLeastOne = true;
                        }
                    }
                    // Caso o filtro vazio seja obrigatório, throw new exception.
                    else if (this.SearchConfig.Filters[filterKey].Required)
                    {
                        // Only filters that arrive as parameters are checked here; a required
                        // filter missing from the parameters entirely raises nothing.
                        throw new Exception(string.Format("Filtro obrigatório: {0}", this.SearchConfig.Filters[filterKey].Name));
                    }
                }

                // Caso exista a propriedade IsAtLeastOne e os filtros não contenham pelo menos 1 dos filtros obrigatórios, throw new exception.
                if (this.SearchConfig.FiltersAtLeastOne.Count > 0 && !this.HasFiltersAtLeastOne)
                {
                    // Each name is prefixed with a newline, so with filters named A and B the
                    // message ends in "obrigatório:\n\nA\nB".
                    throw new Exception(string.Format("Pelo menos um desses filtros é obrigatório:\n{0}", this.SearchConfig.FiltersAtLeastOne.Values.Aggregate("", (current, x) => current + "\n" + x.Name)));
                }
                // Runs only when no validation failed, so an exception leaves the earlier hidden
                // value in place. SetFilters later reads this JSON as index, then access path,
                // then value.
                HiddenFilters.StatelessValue = JsonConvert.SerializeObject(filterCollectionDictionary);

                if (this.BtnFilters != null)
                {
                    // After filters are applied, the primary menu of the filter button is hidden.
                    this.BtnFilters.Menu.Primary.Hide();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A stateless version of ApplyFilters. It takes the filter definitions as an argument and
        /// derives the global-search columns and at-least-one filters from them. It also strips the
        /// paging parameters itself and returns the grouping instead of storing it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> ProcessFilters(Type entityType, Dictionary<string, string> extraParamsDictionary, Dictionary<string, Filter> filters)
        {
            try
            {
                bool hasFilterAll = false;
                bool hasFiltersAtLeastOne = false;

                Dictionary<string, Dictionary<string, string>> filterCollectionDictionary = new Dictionary<string, Dictionary<string, string>>();
                // The global search covers columns whose FilterConfig is marked IsAddOnFilterAll;
                // filters with no FilterConfig are left out. Duplicate access paths collapse to
                // one.
                HashSet<string> filterAllColumnsAccessPath = filters.Values.Where(x => x.FilterConfig?.IsAddOnFilterAll ?? false).ToHashSet(x => FilterUtils.ParseAccessPathFromFilter(x.FilterKey, "___"));
                // Keyed by FilterKey; two filters with the same FilterKey would make ToDictionary
                // throw.
                Dictionary<string, Filter> filtersAtLeastOne = filters.Values.Where(x => x.IsAtLeastOne).ToDictionary(x => x.FilterKey, y => y);
                // Rebuilding the dictionary leaves the caller's dictionary untouched by the Remove
                // below, and drops the start, limit, sort and dir paging keys.
                extraParamsDictionary = extraParamsDictionary.Where(x => x.Key != "start" && x.Key != "limit" && x.Key != "sort" && x.Key != "dir").ToDictionary(x => x.Key, x => x.Value);
                string filterTodosAccessPath = FilterUtils.GetFilterAccessPathAll(entityType.Name);

                // Verifica se foi aplicado algum filtro para o TxtFiltroTodos, caso positivo, aplica a todos as colunas que match o BeginsWith
                if (extraParamsDictionary.ContainsKey(filterTodosAccessPath))
                {
                    // As in ApplyFilters, a lone "%" counts as an empty global search.
                    string filterValue = extraParamsDictionary[filterTodosAccessPath] == "%" ? "" : extraParamsDictionary[filterTodosAccessPath];
                    if (!string.IsNullOrEmpty(filterValue) && filterValue != "null")
                    {
                        string filterAllIndex = FilterUtils.ParseFilterCollectionAllIndex(filterTodosAccessPath);
                        Dictionary<string, string> currentParamsCollection = new Dictionary<string, string>();
                        // The global value is written once for each access path collected above,
                        // all under the "All" collection index.
                        foreach (string filterTodosKey in filterAllColumnsAccessPath)
                        {
                            currentParamsCollection.Add(filterTodosKey, filterValue);
                        }
                        filterCollectionDictionary.Add(filterAllIndex, currentParamsCollection);
                        hasFilterAll = true;
                    }
                    // The global parameter is removed even when its value was empty, so the loop
                    // below does not treat it as a column filter.
                    extraParamsDictionary.Remove(filterTodosAccessPath);
                }

                // Busca os outros parametros que não sejam o filtro de todos.
                foreach (KeyValuePair<string, string> filter in extraParamsDictionary)
                {
                    string filterKey = FilterUtils.ParseFilterKeyFromFilter(filter.Key, "___");
                    // Empty values and the literal text "null" count as absent.
                    if (!string.IsNullOrEmpty(filter.Value) && filter.Value != "null")
                    {
                        string accessPath = filter.Key;
                        // While a global search is active, a column filter is kept only if its
                        // FilterConfig marks it IsConsiderOnFilterAll; any other column filter is
                        // silently dropped. Filters without a FilterConfig are treated as not
                        // marked.
                        if (!hasFilterAll || (filters[filterKey].FilterConfig?.IsConsiderOnFilterAll ?? false))
                        {
                            string filterCollectionIndex = FilterUtils.ParseFilterCollectionIndex(filter.Key);
                            if (!filterCollectionDictionary.ContainsKey(filterCollectionIndex)) filterCollectionDictionary.Add(filterCollectionIndex, new Dictionary<string, string>());
                            // The rebuilt dictionary has unique keys, so one access path cannot be
                            // added twice here.
                            filterCollectionDictionary[filterCollectionIndex].Add(accessPath, filter.Value);
                        }

                        // Caso exista a propriedade IsAtLeastOne, marca o flag hasFiltersAtLeastOne como true
                        if (filtersAtLeastOne.ContainsKey(accessPath))
                        {
                            // This matches only when the parameter name equals a filter's
                            // FilterKey exactly.
                            hasFiltersAtLeastOne = true;
                        }
                    }
                    // Caso o filtro vazio seja obrigatório, throw new exception.
                    else if (filters[filterKey].Required)
                    {
                        // Only filters that arrive as parameters are checked; a required filter
                        // missing from the parameters entirely raises nothing.
                        throw new Exception(string.Format("Filtro obrigatório: {0}", filters[filterKey].Name));
                    }
                }

                // Caso exista a propriedade IsAtLeastOne e os filtros não contenham pelo menos 1 dos filtros obrigatórios, throw new exception.
                if (filtersAtLeastOne.Count > 0 && !hasFiltersAtLeastOne)
                {
                    // Builds the same message as ApplyFilters, listing every at-least-one filter
                    // name on its own line.
                    throw new Exception(string.Format("Pelo menos um desses filtros é obrigatório:\n{0}", filtersAtLeastOne.Values.Aggregate("", (current, x) => current + "\n" + x.Name)));
                }

                // The result has the same shape that ApplyFilters serializes, so TransformFilters
                // can turn it into Filter objects.
                return filterCollectionDictionary;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Carrega os dados do Grid ao atualizar o Store e foca o filtro de todos.
        /// </summary>
        private void Store_RefreshData(object sender, StoreRefreshDataEventArgs e)
        {
            try
            {
                // The paging and sort values from the store request are passed on, together with
                // the event args, which carry the filter parameters and receive the total.
                this.RefreshData(e.Start, e.Limit, e.Dir, e.Sort, e);
                if (this.TxtFiltroTodos != null)
                {
                    this.TxtFiltroTodos.Focus();
                }
            }
            catch (FormatException)
            {
                ControlUtils.ShowApplicationError("Este filtro não suporta o formato inserido no campo de pesquisa.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
            // Runs after success and after either handled error, so the screen is unblocked in
            // both cases.
            ControlUtils.Call(ExtHelper.UnblockScreen());
        }

        /// <summary>
        /// Carrega os dados do Grid.
        /// </summary>
        public int RefreshData(int start, int limit, SortDirection dir, string sort, StoreRefreshDataEventArgs e, bool isBulk = false, bool isUpdate = false)
        {
            try
            {
                // The paging and sort parameters are left out so they are not treated as filter
                // values.
                this.ApplyFilters(e.Parameters.Where(x => x.Name != "start" && x.Name != "limit" && x.Name != "sort" && x.Name != "dir"));
                PaginationConfig paginationConfig = new PaginationConfig(this) { Start = start, Limit = limit, Sort = sort, Dir = dir };
                // FillData's total is placed on the event args for the store's paging and also
                // returned to the caller.
                e.Total = this.FillData(paginationConfig, isBulk, isUpdate);
                // Set only after filters and data both succeed; an exception leaves it unchanged.
                this.AlreadyLoaded = true;
                return e.Total;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Invoca os eventos delegate que populam o UcGridPanel com as colunas, os filtros e os campos obrigatórios
        /// </summary>
        public void PrepareDataControls()
        {
            try
            {
                // ApplyFilters calls this on every refresh, and the flag limits the setup to once
                // per instance. It is set only at the end, so a failed setup is retried on the
                // next call.
                if (!this.IsDataControlsReady)
                {

                    // Instancia o leitor JSON da configuração de pesquisa
                    this.SearchConfig.JsonReader = new JsonReader();

                    // Instancia o objeto
                    ConsultaEventArgs queryEvent = new ConsultaEventArgs();

                    // Adiciona o GridPanel atual e a página ao qual pertence nas configurações de definição das colunas, filtros e campos obrigatórios
                    queryEvent.GridPanel = this;
                    // The page and menu identifiers are passed to the prepare event along with the
                    // grid.
                    queryEvent.PageId = PageId;
                    queryEvent.MenuId = MenuId;

                    // Invoca os métodos que irão setar a entidade, filtros e campos obrigatórios
                    OnPrepareGrid(queryEvent);

                    // Caso necessite paginar o Grid, define as configurações de paginação.
                    if (!HasPagination)
                    {
                        if (!Page.IsPostBack)
                        {
                            // Without pagination, the page size int.MaxValue puts every row on one
                            // page. The listeners set markedAll and clear the selection around a
                            // page change.
                            this.PagingToolbar.PageSize = int.MaxValue;
                            this.PagingToolbar.Listeners.BeforeChange.Handler = string.Format(@"{0}.markedAll = true; {0}.clearSelections();", RowSelecionModel.ClientID);
                            this.PagingToolbar.Listeners.Change.Handler = string.Format("{0}.markedAll = false;", RowSelecionModel.ClientID);
                        }
                    }
                    else
                    {
                        if (PageSize == null)
                        {
                            // A grid with pagination but no page size uses 100 rows per page.
                            PageSize = 100;
                        }

                        if (!Page.IsPostBack)
                        {
                            string pageSizeString = FormaterUtils.FormatInteger(PageSize);
                            // The configured page size is added to the page-size combo if it is
                            // not already an option.
                            IEnumerable<Ext.Net.ListItem> exist = PagingComboBox.Items.Where(x => x.Value == pageSizeString);
                            if (!exist.Any())
                            {
                                PagingComboBox.Items.Add(new Ext.Net.ListItem(pageSizeString, pageSizeString));
                            }
                            SetPageLimit(ConvertibleUtils.ToInteger(PageSize));
                        }

                        if (!SearchConfig.UseClientSideRenderer)
                        {
                            this.Store.Primary.BaseParams.Add(new Parameter("start", "0"));
                            // The limit refers to the grid's client-side pageSizeCustom property
                            // rather than a fixed number.
                            this.Store.Primary.BaseParams.Add(new Parameter("limit", $"{ClientID}.pageSizeCustom"));   
                        }
                        // Gives the store the paging toolbar's client ID.
                        this.StorePrimary.CustomConfig.Add(new ConfigItem("pagingToolbarId", this.PagingToolbar.ClientID, ParameterMode.Raw));
                    }

                    ControlUtils.AddIdProperty(SearchConfig);
                    // Marks setup as done so later calls skip it.
                    this.IsDataControlsReady = true;
                }
            }
            catch
            {
                throw;
            }
        }

        private void PrepareClientSideConfig()
        {
            // The grid's access paths are collected and sent to the store as accessPaths below.
            HashSet<string> accessPaths = this.SearchConfig.GetAccessPathsForGrid(true);

            // The original reload is saved before being replaced, so the replacement can still
            // reach it.
            ControlUtils.Call($"{ClientID}.baseReload = {ClientID}.reload");

            if (SearchConfig.GetGridDataFn != null)
            {
                // A configured data function replaces reload, and the store is told about it
                // through isCustomGetGridDataFn.
                ControlUtils.Call($"{ClientID}.reload = {SearchConfig.GetGridDataFn}");
                StorePrimary.CustomConfig.Add(new ConfigItem("isCustomGetGridDataFn", "true"));
            }
            else
            {
                ControlUtils.Call($"{ClientID}.reload = veltatecGridReloadOverride");
            }

            this.CustomConfig.Add(new ConfigItem("getGridData", "getGridData"));
            StorePrimary.CustomConfig.Add(new ConfigItem("gridId", this.ClientID, ParameterMode.Raw));
            StorePrimary.CustomConfig.Add(new ConfigItem("pageComboBoxId", this.PagingComboBox.ClientID, ParameterMode.Raw));
            StorePrimary.CustomConfig.Add(new ConfigItem("hasPagination", FormaterUtils.FormatBoolean(HasPagination)));
            StorePrimary.CustomConfig.Add(new ConfigItem("entityTypeName", EntityType.FullName, ParameterMode.Raw));
            StorePrimary.CustomConfig.Add(new ConfigItem("accessPaths", JSON.Serialize(accessPaths)));
            StorePrimary.CustomConfig.Add(new ConfigItem("orderBy", JSON.Serialize(this.SearchConfig.Order)));
            StorePrimary.CustomConfig.Add(new ConfigItem("useClientSideRenderer", JSON.Serialize(this.SearchConfig.UseClientSideRenderer)));
            // Without a configured RestUrl, the store uses GET_GRID_DATA_DEFAULT_API_URL.
            StorePrimary.CustomConfig.Add(new ConfigItem("restUrl", JSON.Serialize(this.SearchConfig.RestUrl ?? GET_GRID_DATA_DEFAULT_API_URL)));

            if (this.TxtFiltroTodos != null)
            {
                StorePrimary.CustomConfig.Add(new ConfigItem("filterAllTextId", this.TxtFiltroTodos.ClientID, ParameterMode.Raw));
            }

            ReplaceStorePrimaryCustomParameters();

            // The filter definitions are sent to the store as JSON.
            string filters = JSON.Serialize(this.SearchConfig.Filters);
            StorePrimary.CustomConfig.Add(new ConfigItem("filters", filters));

            // With no pre-filter field, the ID passed is null.
            this.CustomConfig.Add(new ConfigItem("hiddenPreFiltersId", this.HiddenPreFilters?.ClientID, ParameterMode.Raw));

            Dictionary<string, string> columnToAccessPathMap = new Dictionary<string, string>();
            // Maps each column's DataIndex to its access path for the client. Columns without an
            // access path, or whose access path is the entity type's own name, are skipped. A
            // repeated DataIndex would make Add throw.
            foreach (ColumnBase column in this.ColumnModel.Columns)
            {
                ConfigItem accessPathCustomConfig = column.CustomConfig.FirstOrDefault(x => x.Name == ACCESS_PATH);
                if (accessPathCustomConfig != null)
                {
                    if (accessPathCustomConfig.Value.ToString() != SearchConfig.EntityInstance.GetType().Name)
                    {
                        columnToAccessPathMap.Add(column.DataIndex, accessPathCustomConfig.Value.ToString());
                    }
                }
            }

            StorePrimary.CustomConfig.Add(new ConfigItem("columnToAccessPathMap", JSON.Serialize(columnToAccessPathMap)));
            StorePrimary.CustomConfig.Add(new ConfigItem("start", "0"));
            // The store's initial limit is the page size formatted as an integer.
            StorePrimary.CustomConfig.Add(new ConfigItem("limit", FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(PageSize))));
        }
        #endregion
    }
}
