/*
 * Builds the data queries behind a server-side grid panel and fills its client store with the
 * results. Request parameters are split into paging values (start, limit, sort, dir) and filter
 * values. The filters, an optional "All" filter set, query-string pre-filters and pre-filters kept
 * in a protected hidden field are combined into one DetachedCriteria, then ordered and paged into
 * a QueryCommand. Callers can hook in at fixed points: before paging settings are read, while the
 * "All" disjunction is built, after the criteria are assembled, before execution and after the
 * query exists. FillData runs that query, counts rows, renders JSON and pushes it to the store,
 * while the PreFilter methods serialize, protect and store filter expressions for later queries to
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;

using Ext.Net;

using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using Veltatec.Serialization.Serializers;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    public partial class UcGridPanel : PGridPanel
    {
        #region METHODS
        /// <summary>
        /// Emits a client-side script that overwrites the browser store's customParameters with the
        /// current CustomParameters as JSON, so later store requests send the server's values.
        /// </summary>
        public void ReplaceStorePrimaryCustomParameters()
        {
            ControlUtils.Call(StorePrimary.ClientID + ".customParameters = " + CustomParameters.ToJson() + ";");
        }

        /// <summary>
        /// Applies one page size to the server property, the paging toolbar and a client-side
        /// field, then selects the matching entry in the page-size combo.
        /// </summary>
        public void SetPageLimit(int limit)
        {
            PageSize = limit;
            PagingToolbar.Set("pageSize", limit);
            // Set limit on store.
            ControlUtils.Call(string.Format("{0}.pageSizeCustom = {1};",
                this.ClientID, limit));

            // The Where predicate records the position of the combo item whose value equals the
            // formatted limit. If no item matches, comboIndex stays 0 and the first entry is
            // selected. For example, with items 10, 25, 50 and limit 25, index 1 is chosen.
            int comboIndex = 0;
            List<ListItem> itemList = PagingComboBox.Items.Where((x, i) =>
            {
                if (x.Value == limit.FormatInteger())
                {
                    comboIndex = i;
                    return true;
                }
                else return false;
            }).ToList();

            PagingComboBox.SelectedIndex = comboIndex;
        }

        #region GetQueryCommand Public
        /// <summary>
        /// Returns the SQL text of the grid query for the given request parameters instead of a
        /// QueryCommand; the build path is the same as in the QueryCommand overload below.
        /// </summary>
        public string GetSqlQuery(ParameterCollection extraParameters, bool hasPagination = false)
        {
            try
            {
                // start, limit, sort and dir are paging and sorting values read into the
                // PaginationConfig below, so they are kept out of the filters.
                ApplyFilters(extraParameters.Where(x => x.Name != "start" && x.Name != "limit" &&
                    x.Name != "sort" && x.Name != "dir"));

                String result;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Start and limit come from the request, but the sort field and direction come
                    // from the store's current SortInfo, not from the sort and dir parameters.
                    PaginationConfig paginationConfig = new PaginationConfig(this)
                    {
                        Start = extraParameters["start"].ToInteger(),
                        Limit = extraParameters["limit"].ToInteger(),
                        Sort = StorePrimary.SortInfo.Field,
                        Dir = StorePrimary.SortInfo.Direction
                    };

                    //Include Pagination.
                    var query = GetQueryCommand(em, paginationConfig, hasPagination);
                    // Rendered while the entity manager is still open, before the using block
                    // disposes it.
                    result = query.ToSqlString();
                }

                return result;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as GetSqlQuery but returns the QueryCommand itself; inMethodAlterCriteria is
        /// passed through and runs on the entity and criteria just before BeforeExecuteQuery.
        /// </summary>
        public QueryCommand GetQueryCommand(ParameterCollection extraParameters, bool hasPagination = false, Action<IEntity, DetachedCriteria> inMethodAlterCriteria = null)
        {
            try
            {
                ApplyFilters(extraParameters.Where(x => x.Name != "start" && x.Name != "limit" &&
                    x.Name != "sort" && x.Name != "dir"));

                QueryCommand result;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    PaginationConfig paginationConfig = new PaginationConfig(this)
                    {
                        Start = extraParameters["start"].ToInteger(),
                        Limit = extraParameters["limit"].ToInteger(),
                        Sort = StorePrimary.SortInfo.Field,
                        Dir = StorePrimary.SortInfo.Direction
                    };

                    result = GetQueryCommand(em, paginationConfig, hasPagination, inMethodAlterCriteria);
                }

                return result;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetQueryCommand Private
        /// <summary>
        /// Core query builder for the control. Order matters: BeforeSetPaginationConfig may replace
        /// the paging settings before sort and dir are captured, filters are assembled before
        /// AlterCriteria sees them, and BeforeExecuteQuery sees the final access paths, criteria,
        /// order and window before em.Query runs.
        /// </summary>
        public QueryCommand GetQueryCommand(IEntityManager em, PaginationConfig paginationConfig, bool hasPagination, Action<IEntity, DetachedCriteria> inMethodAlterCriteria = null)
        {
            try
            {
                DetachedCriteria criteria = new DetachedCriteria();
                Conjunction preFilterConjunction = null;
                Conjunction customPreFilterConjunction = null;
                Conjunction conjunctionFilterAll = null;

                // Runs before any filter set in SearchConfig is read below.
                SetFilters();

                #region Before
                //Change Settings Pagination Temporary.
                if (BeforeSetPaginationConfig != null)
                {
                    paginationConfig = BeforeSetPaginationConfig(paginationConfig);
                }

                String sort = paginationConfig.Sort;
                SortDirection dir = paginationConfig.Dir;

                // This instance of EntityType is what em.Query reads from and what the FilterAll
                // and inMethodAlterCriteria hooks receive.
                PelnoDexEntity entity = EntityUtils.InitializeEntity<PelnoDexEntity>(EntityType);

                //Aplica Filtro Todos.
                if (SearchConfig.FiltersSetCollection.ContainsKey("All"))
                {
                    conjunctionFilterAll = Restrictions.Conjunction();
                    Disjunction disjunctionFilterAll = Restrictions.Disjunction();

                    hasFilterAll = true;
                    foreach (var item in SearchConfig.FiltersSetCollection["All"])
                    {
                        // A filter whose expression cannot be built is skipped, so one bad entry
                        // leaves the rest of the OR intact.
                        try
                        {
                            disjunctionFilterAll.Add(item.Value.GetExpression());
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    if (AlterCriteriaFilterAll != null)
                    {
                        AlterCriteriaFilterAll(em, entity, disjunctionFilterAll);
                    }

                    // Removed from the shared SearchConfig so GetCriteriaDisjunctionBased below
                    // does not add the same filters again as ordinary ones; the removal outlasts
                    // this call.
                    SearchConfig.FiltersSetCollection.Remove("All");

                    conjunctionFilterAll.Add(disjunctionFilterAll);
                }

                // Define Pre-Condições Construtor Query por Web
                if (preFiltersQueryString != null)
                {
                    preFilterConjunction = PEntitySearchField.GetPreFilterConjunction(preFiltersQueryString);
                }

                // The hidden field holds protected Base64 text; after unprotecting and
                // deserializing, the list replaces PreFilters, so the property matches what the
                // client sent back. All of them are ANDed together.
                if (HiddenPreFilters != null && Veltatec.Base.Utils.StringUtils.IsNotEmpty((string)HiddenPreFilters.StatelessValue))
                {
                    PreFilters = (List<Veltatec.Data.Framework.Criteria.AbstractExpression>)BinarySerializer.Base64StringDeserialize(UnprotectPreFilters((string)HiddenPreFilters.StatelessValue));
                    customPreFilterConjunction = Restrictions.Conjunction();
                    customPreFilterConjunction.Add(PreFilters.ToArray());
                }
                #endregion

                // Definir Filters
                if (this.SearchConfig.FiltersSetCollection.Count > 0)
                {
                    criteria = Veltatec.Data.Framework.Filtering.Filter.GetCriteriaDisjunctionBased(criteria, this.SearchConfig.FiltersSetCollection);
                    criteria.Conjunction.Add(customPreFilterConjunction);
                    criteria.Conjunction.Add(preFilterConjunction);
                    criteria.Conjunction.Add(conjunctionFilterAll);
                }
                else
                {
                    criteria.Conjunction = criteria.Conjunction ?? Restrictions.Conjunction();
                    criteria.Conjunction.Add(customPreFilterConjunction);
                    criteria.Conjunction.Add(preFilterConjunction);
                    criteria.Conjunction.Add(conjunctionFilterAll);
                }

                if (AlterCriteria != null)
                {
                    AlterCriteria(em, criteria, paginationConfig);
                }

                // Default direction uses SearchConfig.Order. DESC with no sort column uses
                // DefaultSortAccessPath descending; with a column, its ExpressionOrder path if
                // set, else its AccessPath. Any other direction does the same ascending, except
                // that an empty sort falls back to SearchConfig.Order. Example: dir DESC and a
                // sort column whose metadata has no ExpressionOrder give a descending order on
                // that column's AccessPath.
                List<OrderBy> orderBy = null;
                if (dir == SortDirection.Default)
                {
                    orderBy = this.SearchConfig.Order;
                }
                else if (dir == SortDirection.DESC)
                {
                    if (sort == "")
                        orderBy = OrderByDesc.NewList(this.SearchConfig.DefaultSortAccessPath);
                    else
                        // Permite ordering do que é mostrato no grid.
                        if (this.SearchConfig.ColumnsMetaData[sort].ExpressionOrder != null)
                        orderBy = OrderByDesc.NewList(this.SearchConfig.ColumnsMetaData[sort].ExpressionOrder.GetFullQualifiedAccessPath());
                    else
                        orderBy = OrderByDesc.NewList(this.SearchConfig.ColumnsMetaData[sort].AccessPath);
                }
                else
                {
                    if (sort == "")
                        orderBy = this.SearchConfig.Order;
                    else
                        // Permite ordering do que é mostrato no grid.
                        if (this.SearchConfig.ColumnsMetaData[sort].ExpressionOrder != null)
                        orderBy = OrderBy.NewList(this.SearchConfig.ColumnsMetaData[sort].ExpressionOrder.GetFullQualifiedAccessPath());
                    else
                        orderBy = OrderBy.NewList(this.SearchConfig.ColumnsMetaData[sort].AccessPath);
                }

                // An empty order list, such as an empty SearchConfig.Order, is replaced by an
                // ascending order on DefaultSortAccessPath when one is configured; a null list is
                // left as is.
                if (orderBy != null && orderBy.Count == 0 && this.SearchConfig.DefaultSortAccessPath.IsNotEmpty())
                {
                    orderBy = OrderBy.NewList(this.SearchConfig.DefaultSortAccessPath);
                }

                // Without pagination both Start and Limit are set to -1 instead of the request
                // values, so the requested window is not passed to em.Query.
                if (!hasPagination)
                {
                    paginationConfig.Start = -1;
                    paginationConfig.Limit = -1;
                }

                // The set comes from SearchConfig; the entity type's own name is removed from it
                // before it is handed to the query and to BeforeExecuteQuery.
                HashSet<String> accessPaths = this.SearchConfig.GetAccessPaths(true);
                if (accessPaths.Contains(EntityType.Name))
                {
                    accessPaths.Remove(EntityType.Name);
                }
                if (inMethodAlterCriteria != null)
                {
                    inMethodAlterCriteria(entity, criteria);
                }


                #region After
                if (BeforeExecuteQuery != null)
                {
                    BeforeExecuteQuery(accessPaths, criteria, orderBy, paginationConfig.Start, paginationConfig.Limit);
                }

                // The query gets clones of the OrderBy items rather than the instances held by
                // SearchConfig.Order or built from column metadata.
                var localOrderBy = orderBy.Select(item => item.Clone()).ToArray();
                var query = em.Query(entity, accessPaths, criteria, localOrderBy, paginationConfig.Start, paginationConfig.Limit);
                // Runs after the query exists, so the hook can read or adjust both the criteria
                // and the built command.
                if (AlterCriteriaAfterQuery != null)
                {
                    AlterCriteriaAfterQuery(em, criteria, query);
                }
                #endregion

                return query;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetQueryCommand
        /// <summary>
        /// Static counterpart of the instance builder: every input the control otherwise reads from
        /// its own state is passed in, and every hook also receives the presentation object.
        /// Filters are built from extraParams and the filter definitions rather than from a
        /// SearchConfig.
        /// </summary>
        public static QueryCommand GetQueryCommand(EmpresaVO empresa, UsuarioVO usuario,
            UcGridPanelPresentation ucGridPanelPresentation, IEntityManager em, Type entityType, IEnumerable<String> accessPaths,
            PaginationConfig paginationConfig, Dictionary<String, ColumnMetaDataPresentation> columnMetaDataInfo,
            String hiddenPreFiltersValue, Dictionary<String, String> extraParams, Dictionary<String, Veltatec.Data.Framework.Filtering.Filter> filters,
            List<OrderBy> orderByParam, String preFiltersQueryString, DetachedCriteria customDetachedCriteria,
            Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig,
            Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll,
            Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, PaginationConfig> alterCriteria,
            Action<UcGridPanelPresentation> beforeExecuteQuery,
            Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, QueryCommand> alterCriteriaAfterQuery,
            Action<UcGridPanelPresentation, Dictionary<String, Dictionary<String, Veltatec.Data.Framework.Filtering.Filter>>> beforeProcessFilters,
            bool hasPagination)
        {
            try
            {
                DetachedCriteria criteria = new DetachedCriteria();
                Conjunction preFilterConjunction = null;
                Conjunction customPreFilterConjunction = null;
                Conjunction conjunctionFilterAll = null;

                // extraParams are mapped to filter ids per set, then turned into Filter objects;
                // beforeProcessFilters may edit these sets before the "All" set is split out.
                Dictionary<String, Dictionary<String, String>> filterIds = ProcessFilters(entityType, extraParams, filters);
                Dictionary<String, Dictionary<String, Veltatec.Data.Framework.Filtering.Filter>> filterObjects =
                    TransformFilters(filterIds, filters);
                if (beforeProcessFilters != null)
                {
                    beforeProcessFilters(ucGridPanelPresentation, filterObjects);
                }

                #region Before
                //Change Settings Pagination Temporary.
                if (beforeSetPaginationConfig != null)
                {
                    paginationConfig = beforeSetPaginationConfig(ucGridPanelPresentation, paginationConfig);
                }

                String sort = paginationConfig.Sort;
                SortDirection dir = paginationConfig.Dir;

                PelnoDexEntity entity = EntityUtils.InitializeEntity<PelnoDexEntity>(entityType);

                //Aplica Filtro Todos.
                if (filterObjects.ContainsKey("All"))
                {
                    conjunctionFilterAll = Restrictions.Conjunction();
                    Disjunction disjunctionFilterAll = Restrictions.Disjunction();

                    foreach (var item in filterObjects["All"])
                    {
                        try
                        {
                            disjunctionFilterAll.Add(item.Value.GetExpression());
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    if (alterCriteriaFilterAll != null)
                    {
                        alterCriteriaFilterAll(ucGridPanelPresentation, em, entity, disjunctionFilterAll);
                    }

                    filterObjects.Remove("All");

                    conjunctionFilterAll.Add(disjunctionFilterAll);
                }

                // Define Pre-Condições Construtor Query por Web
                if (!Veltatec.Base.Utils.StringUtils.IsEmpty(preFiltersQueryString))
                {
                    preFilterConjunction = PEntitySearchField.GetPreFilterConjunction(preFiltersQueryString);
                }

                // The hidden value is unprotected and deserialized into a local list; nothing on
                // the control is updated.
                if (!Veltatec.Base.Utils.StringUtils.IsEmpty(hiddenPreFiltersValue))
                {
                    List<AbstractExpression> preFilters = (List<AbstractExpression>)BinarySerializer.Base64StringDeserialize(UnprotectPreFilters(hiddenPreFiltersValue));
                    customPreFilterConjunction = Restrictions.Conjunction();
                    customPreFilterConjunction.Add(preFilters.ToArray());
                }
                #endregion

                // Definir Filters
                if (filterObjects.Count > 0)
                {
                    criteria = Veltatec.Data.Framework.Filtering.Filter.GetCriteriaDisjunctionBased(criteria, filterObjects);
                    criteria.Conjunction.Add(customPreFilterConjunction);
                    criteria.Conjunction.Add(preFilterConjunction);
                    criteria.Conjunction.Add(conjunctionFilterAll);
                }
                else
                {
                    criteria.Conjunction = criteria.Conjunction ?? Restrictions.Conjunction();
                    criteria.Conjunction.Add(customPreFilterConjunction);
                    criteria.Conjunction.Add(preFilterConjunction);
                    criteria.Conjunction.Add(conjunctionFilterAll);
                }

                // A caller-supplied criteria contributes its AND and OR groups only when each
                // holds at least one criterion.
                if(customDetachedCriteria != null)
                {
                    if(customDetachedCriteria.Conjunction != null && customDetachedCriteria.Conjunction.Criteria?.Count > 0)
                    {
                        criteria.Conjunction.Add(customDetachedCriteria.Conjunction);
                    }
                    if (customDetachedCriteria.Disjunction != null && customDetachedCriteria.Disjunction.Criteria?.Count > 0)
                    {
                        criteria.Disjunction.Add(customDetachedCriteria.Disjunction);
                    }
                }

                if (alterCriteria != null)
                {
                    alterCriteria(ucGridPanelPresentation, em, criteria, paginationConfig);
                }

                // Same idea as the instance builder, with differences: Default direction copies
                // orderByParam into a new list, an empty sort uses orderByParam itself in both
                // directions, a column's OrderAccessPath takes the place of ExpressionOrder, and
                // no DefaultSortAccessPath fallback applies.
                List<OrderBy> orderBy = null;
                if (dir == SortDirection.Default)
                {
                    orderBy = orderByParam.ToList();
                }
                else if (dir == SortDirection.DESC)
                {
                    if (sort == "")
                        orderBy = orderByParam;
                    else
                        // Permite ordering do que é mostrato no grid.
                        if (columnMetaDataInfo[sort].OrderAccessPath != null)
                        orderBy = OrderByDesc.NewList(columnMetaDataInfo[sort].OrderAccessPath);
                    else
                        orderBy = OrderByDesc.NewList(columnMetaDataInfo[sort].AccessPath);
                }
                else
                {
                    if (sort == "")
                        orderBy = orderByParam;
                    else
                        // Permite ordering do que é mostrato no grid.
                        if (columnMetaDataInfo[sort].OrderAccessPath != null)
                        orderBy = OrderBy.NewList(columnMetaDataInfo[sort].OrderAccessPath);
                    else
                        orderBy = OrderBy.NewList(columnMetaDataInfo[sort].AccessPath);
                }

                // A limit of 0 also turns paging off here; for example, hasPagination true with
                // limit 0 still gives Start and Limit of -1.
                if (!hasPagination || paginationConfig.Limit == 0)
                {
                    paginationConfig.Start = -1;
                    paginationConfig.Limit = -1;
                }

                #region Before
                // This hook receives only the presentation object, not the criteria or order.
                if (beforeExecuteQuery != null)
                {
                    beforeExecuteQuery(ucGridPanelPresentation);
                }
                #endregion

                //Fill List Data.
                QueryCommand query = QueryCommand.Of(em, entity)
                                                 .Select(accessPaths)
                                                 .OrderBy(orderBy.ToArray())
                                                 .Skip(paginationConfig.Start)
                                                 .Max(paginationConfig.Limit);

                #region After
                // The criteria is attached only after this hook runs, by query.Where below, so
                // changes the hook makes to the criteria still reach the query.
                if (alterCriteriaAfterQuery != null)
                {
                    alterCriteriaAfterQuery(ucGridPanelPresentation, em, criteria, query);
                }
                #endregion

                query.Where(criteria);

                return query;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Loads one page, or without pagination up to 1000 rows, into the store and returns the
        /// total row count, which AddRangeGrid also receives in bulk mode. When FillDataCustom is
        /// set the query path is skipped, its list is rendered instead and the returned count stays
        /// 0.
        /// </summary>
        public int FillData(PaginationConfig paginationConfig, bool isBulk = false, bool isUpdate = false)
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(EntityType))
                {
                    PrepareDataControls();
                    int result = 0;

                    IList<IEntity> list = null;
                    if (FillDataCustom == null)
                    {
                        if (!this.HasPagination)
                        {
                            // Without pagination the query has no window, so the entity manager's
                            // MaxRows caps the load at 1000 rows.
                            em.MaxRows = 1000;
                        }

                        QueryCommand query = this.GetQueryCommand(em, paginationConfig, this.HasPagination);

                        HashSet<String> accessPaths = this.SearchConfig.GetAllAccessPaths();

                        // FillDataComplete sees the criteria with table names printed as aliases;
                        // the flag is reset right after so the count and list queries below use
                        // the normal form.
                        if (this.FillDataComplete != null)
                        {
                            DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, true);
                            this.FillDataComplete(query.Criteria);
                            DetachedCriteria.SetPrintTableNameAsAlias(query.Criteria, false);
                        }

                        // The count runs on a connection opened for it and closed in finally even
                        // when counting fails; the list is then loaded through the query itself.
                        try
                        {
                            em.OpenConnection();

                            //Get total Entity count.
                            result = em.Count(query);
                        }
                        finally
                        {
                            em.CloseConnection();
                        }

                        //Fill List Data.
                        list = query.ToList<IEntity>();
                        if (this.BeforeFillStore != null)
                        {
                            this.BeforeFillStore(list);
                        }

                        //Render Json Data from Entity List.
                        if (list.Count > 0)
                        {
                            String json = GetJsonData(this.SearchConfig, list, accessPaths);

                            if (isBulk)
                            {
                                //Adiciona ao Store.
                                AddRangeGrid(this, json, result);
                            }
                            else
                            {
                                //Adiciona ao Store.
                                SetJsonData(json);
                            }
                        }
                        else
                        {
                            StorePrimary.RemoveAll();
                            ClearSelectionModel();
                        }
                    }
                    else
                    {
                        // Custom fill: the list comes from FillDataCustom and JSON is rendered
                        // without access paths; result is not set on this path.
                        list = FillDataCustom();

                        //Render Json Data from Entity List.
                        if (list.Count > 0)
                        {
                            String json = GetJsonData(SearchConfig, list);

                            if (isBulk)
                            {
                                //Adiciona ao Store.
                                AddRangeGrid(this, json, result);
                            }
                            else
                            {
                                //Adiciona ao Store.
                                SetJsonData(json);
                            }
                        }
                        else
                        {
                            StorePrimary.RemoveAll();
                            ClearSelectionModel();
                        }
                    }

                    //Custom Event AfterFillStore
                    if (this.AfterFillStore != null)
                    {
                        this.AfterFillStore(list);
                    }

                    // When the "All" text box exists, its current text is sent to the client as
                    // the last query text.
                    if (this.TxtFiltroTodos != null)
                    {
                        ControlUtils.Call(ExtHelper.SetUltimaConsultaText(this, this.TxtFiltroTodos.Text));
                    }

                    return result;
                }
            }
            catch
            {
                throw;
            }
        }

        #region ClearData

        /// <summary>
        /// Empties the hidden filters and the store; the hidden pre-filters are kept when
        /// IgnoreClearPreFiltersOnRefresh is true.
        /// </summary>
        public override void ClearData()
        {
            if (HiddenFilters != null)
            {
                HiddenFilters.Clear();
            }

            if (HiddenPreFilters != null && !IgnoreClearPreFiltersOnRefresh)
            {
                HiddenPreFilters.Clear();
            }

            if (base.Store.Primary != null)
            {
                base.Store.Primary.RemoveAll();
            }
        }
        #endregion

        #region PreFilter
        /// <summary>
        /// Clears only the hidden field, not the PreFilters list.
        /// </summary>
        public void ClearPreFilters()
        {
            if (HiddenPreFilters != null)
            {
                HiddenPreFilters.Clear();
            }
        }

        /// <summary>
        /// Adds a pre-filter whose value is given separately; the table name comes from the table
        /// attribute of what GetFullQualifiedDeclarator returns for the expression. The whole
        /// PreFilters list is reserialized, so the field holds the full current list, not only the
        /// new entry. isStatelessValue picks between setting the stateless value and a client-side
        /// value call.
        /// </summary>
        public void AddPreFilter(System.Linq.Expressions.Expression<Func<Object>> expression, Object value, bool isStatelessValue = true)
        {
            // Pre-filters need the hidden field to travel between requests, so adding one without
            // it throws.
            if (HiddenPreFilters == null)
            {
                throw new Exception("Requisitos dos Pré-Filtros não definidos.");
            }

            AbstractExpression expr = ExpressionProcessor.ProcessExpression(expression);
            expr.Value = value;
            expr.TableName = ExpressionProcessor.GetFullQualifiedDeclarator(expression).GetTableAttribute().Name;

            PreFilters.Add(expr);
            if (isStatelessValue)
            {
                HiddenPreFilters.StatelessValue = ProtectPreFilters(BinarySerializer.Base64StringSerialize(PreFilters));
            }
            else
            {
                HiddenPreFilters.SetValueCall(ProtectPreFilters(BinarySerializer.Base64StringSerialize(PreFilters)));
            }
        }

        /// <summary>
        /// Boolean-expression form: the expression carries its own condition and value, and the
        /// table name comes from its TypeAlias. The list is stored as the field's stateless value.
        /// </summary>
        public void AddPreFilter(System.Linq.Expressions.Expression<Func<Boolean>> expression)
        {
            if (HiddenPreFilters == null)
            {
                throw new Exception("Requisitos dos Pré-Filtros não definidos.");
            }

            AbstractExpression expr = ExpressionProcessor.ProcessExpression(expression);
            expr.TableName = expr.TypeAlias.GetTableAttribute().Name;

            PreFilters.Add(expr);
            HiddenPreFilters.StatelessValue = ProtectPreFilters(BinarySerializer.Base64StringSerialize(PreFilters));
        }

        /// <summary>
        /// Same as the Boolean overload, but the serialized list is written through SetValueCall
        /// instead of StatelessValue.
        /// </summary>
        public void AddPreFilterWithCall(System.Linq.Expressions.Expression<Func<Boolean>> expression)
        {
            if (HiddenPreFilters == null)
            {
                throw new Exception("Requisitos dos Pré-Filtros não definidos.");
            }

            AbstractExpression expr = ExpressionProcessor.ProcessExpression(expression);
            expr.TableName = expr.TypeAlias.GetTableAttribute().Name;

            PreFilters.Add(expr);
            HiddenPreFilters.SetValueCall(ProtectPreFilters(BinarySerializer.Base64StringSerialize(PreFilters)));
        }

        // The hidden field goes to the browser and comes back: it is read only as the grid wrote it.
        private static string ProtectPreFilters(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            // MachineKey.Protect encrypts and signs the UTF-8 text under a purpose equal to this
            // class's full name, so only Unprotect with that purpose and the same machine key
            // reads it back; the output is Base64 for the hidden field.
            return Convert.ToBase64String(System.Web.Security.MachineKey.Protect(data, typeof(UcGridPanel).FullName));
        }

        private static string UnprotectPreFilters(string value)
        {
            // The value is URL-unescaped first, undoing escaping picked up on the way back from
            // the client, then Base64-decoded and unprotected with the same purpose string.
            byte[] data = System.Web.Security.MachineKey.Unprotect(Convert.FromBase64String(Uri.UnescapeDataString(value)), typeof(UcGridPanel).FullName);
            // A null result becomes an exception, so the caller's deserialization step is never
            // reached with it.
            if (data == null)
                throw new System.Security.Cryptography.CryptographicException();
            return Encoding.UTF8.GetString(data);
        }
        #endregion

        #region JsonData
        // GetJsonData : Devolve uma String do Objeto JSon de Todos os Campus e suas respectivas Unidades de acordo com a Listagem da Base
        public static String GetJsonData(SearchConfig searchConfig, IEnumerable<IEntity> entityList, HashSet<String> accessPaths = null)
        {
            try
            {
                // Builds a JSON array by letting ControlUtils append each entity's object, each
                // followed by a comma. The last character is then dropped: with rows it is the
                // trailing comma, so two entities give "[ {...},{...}]"; with none it is the space
                // after "[", giving "[]".
                StringBuilder builder = new StringBuilder();

                builder.Append("[ ");

                foreach (IEntity entity in entityList)
                {
                    ControlUtils.GetJsonData(searchConfig, entity, null, accessPaths, builder);
                    builder.Append(",");
                }

                // Removendo última virgula do array jSon.
                builder.Remove(builder.Length - 1, 1);
                builder.Append("]");

                return builder.ToString();
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion
    }
}
