/*
 * Serves paged rows for a generic grid control. The POST action resolves an entity type by its
 * full name, builds a pagination config from the request's ExtraParams and hands everything to
 * UcGridPanel.GetQueryCommand together with optional hook callbacks. It then counts and lists the
 * rows inside one transaction and flattens each entity into a key/value row. The GetEntityQuery
 * overloads form a chain, each adding one more hook and passing null for the rest, and all of them
 * end in the full overload. The static helpers read and write positional values in filter
 * dictionaries, matched by CustomName.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Presentation.Generic;
using PelnoDex.Web.ViewModels.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.Generic
{
    /// <summary>
    /// Base API controller for grid endpoints. Subclasses can override GetGridData to call a richer
    /// GetEntityQuery overload with their own criteria or hooks.
    /// </summary>
    public class UcGridPanelBaseController : MVC.Controllers.BaseAuthenticatedApiController
    {        
        public UcGridPanelBaseController()
        {

        }

        [HttpPost]
        public virtual IHttpActionResult GetGridData(UcGridPanelPresentation ucGridPanelPresentation)
        {
            // The base view model type is used here, so no subclass-specific fields are filled.
            var model = this.GetEntityQuery<UcGridPanelViewModel>(ucGridPanelPresentation);
            return Json(model);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation) where T : UcGridPanelViewModel, new()
        {
            // Each shorter overload forwards to the next longer one, passing null for every hook
            // it does not take.
            return GetEntityQuery<T>(ucGridPanelPresentation, null, null, null, null, null, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, null, null, null, null, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation requestPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(requestPresentation, customDetachedCriteria, processEntityList, null, null, null, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList, Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, processEntityList, beforeSetPaginationConfig, null, null, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList, Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig, Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, processEntityList, beforeSetPaginationConfig, alterCriteriaFilterAll, null, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList, Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig, Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll, Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, PaginationConfig> alterCriteria) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, processEntityList, beforeSetPaginationConfig, alterCriteriaFilterAll, alterCriteria, null, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList, Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig, Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll, Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, PaginationConfig> alterCriteria, Action<UcGridPanelPresentation> beforeExecuteQuery) where T : UcGridPanelViewModel, new()
        {
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, processEntityList, beforeSetPaginationConfig, alterCriteriaFilterAll, alterCriteria, beforeExecuteQuery, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation, DetachedCriteria customDetachedCriteria, Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList, Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig, Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll, Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, PaginationConfig> alterCriteria, Action<UcGridPanelPresentation> beforeExecuteQuery, Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, QueryCommand> alterCriteriaAfterQuery) where T : UcGridPanelViewModel, new()
        {
            // This is the last forwarding overload, and it passes null for beforeProcessFilters.
            return GetEntityQuery<T>(ucGridPanelPresentation, customDetachedCriteria, processEntityList, beforeSetPaginationConfig, alterCriteriaFilterAll, alterCriteria, beforeExecuteQuery, alterCriteriaAfterQuery, null);
        }

        protected T GetEntityQuery<T>(UcGridPanelPresentation ucGridPanelPresentation,
                                      DetachedCriteria customDetachedCriteria,
                                      Action<UcGridPanelPresentation, T, IList<IEntity>, QueryCommand> processEntityList,
                                      Func<UcGridPanelPresentation, PaginationConfig, PaginationConfig> beforeSetPaginationConfig,
                                      Action<UcGridPanelPresentation, IEntityManager, IEntity, Disjunction> alterCriteriaFilterAll,
                                      Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, PaginationConfig> alterCriteria,
                                      Action<UcGridPanelPresentation> beforeExecuteQuery,
                                      Action<UcGridPanelPresentation, IEntityManager, DetachedCriteria, QueryCommand> alterCriteriaAfterQuery,
        Action<UcGridPanelPresentation, Dictionary<string, Dictionary<string, Filter>>> beforeProcessFilters) where T : UcGridPanelViewModel, new()
        {
            // The lambda runs with the transaction's entity manager, and its return value becomes
            // dataPrepare. The processEntityList hook and serialization run only after the lambda
            // has returned.
            var dataPrepare = typeof(PelnoDex.Domain.Contracts.PelnoDexEntity).DoTransaction(emInside =>
            {
                // The type is looked up by full name in the assembly that holds PelnoDexEntity.
                // Assembly.GetType(string) returns null for an unknown name, and that null is
                // passed on to GetQueryCommand unchanged.
                var type = Assembly.GetAssembly(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)).GetType(ucGridPanelPresentation.EntityTypeName);

                // A missing "sort" key becomes an empty string rather than null.
                var sort = DictionaryUtils.Get(ucGridPanelPresentation.ExtraParams, "sort") ?? "";
                SortDirection sortDirection = SortDirection.ASC;
                var dir = DictionaryUtils.Get(ucGridPanelPresentation.ExtraParams, "dir");
                if (!String.IsNullOrEmpty(dir))
                {
                    // The parse ignores case, so "asc" and "Asc" both give ASC. A value that
                    // matches no member makes Enum.Parse throw an ArgumentException.
                    sortDirection = (SortDirection)Enum.Parse(typeof(SortDirection), dir, true);
                }
                int start = ConvertibleUtils.ToInteger(DictionaryUtils.Get(ucGridPanelPresentation.ExtraParams, "start") ?? "");
                int limit = ConvertibleUtils.ToInteger(DictionaryUtils.Get(ucGridPanelPresentation.ExtraParams, "limit") ?? "");

                PaginationConfig paginationConfig = new PaginationConfig
                {
                    Start = start,
                    Limit = limit,
                    Sort = sort,
                    Dir = sortDirection
                };

                // The null after OrderBy fills a parameter that this controller never supplies.
                // Every hook is handed on unchanged, so all of them except processEntityList are
                // applied inside GetQueryCommand.
                QueryCommand query = UcGridPanel.GetQueryCommand(
                    Empresa, Usuario,
                    ucGridPanelPresentation, emInside, type, ucGridPanelPresentation.AccessPaths,
                    paginationConfig,
                    ucGridPanelPresentation.ColumnMetaDataInfo,
                    ucGridPanelPresentation.HiddenPreFiltersValue,
                    ucGridPanelPresentation.ExtraParams,
                    ucGridPanelPresentation.Filters,
                    ucGridPanelPresentation.OrderBy, null,
                    customDetachedCriteria,
                    beforeSetPaginationConfig,
                    alterCriteriaFilterAll, alterCriteria,
                    beforeExecuteQuery, alterCriteriaAfterQuery, 
                    beforeProcessFilters, 
                    ucGridPanelPresentation.HasPagination);


                int count = 0;
                // With pagination, the total comes from a separate count of the full query. The
                // transaction is flushed before the page itself is listed.
                if (ucGridPanelPresentation.HasPagination)
                {
                    count = emInside.Count(query);
                    emInside.FlushTransaction();
                }



                var clientList = query.ToList<IEntity>();
                // Without pagination, the total is simply the number of rows returned, so a 37-row
                // result reports Total 37.
                if (!ucGridPanelPresentation.HasPagination)
                {
                    count = clientList.Count;
                }

                // The DTO carries the presentation, the entities, the total and the query out of
                // the transaction, and GetJsonData consumes it.
                return new UcGridPanelDataPrepareDTO<T>(ucGridPanelPresentation, clientList, count, query);
            });

            if (processEntityList != null)
            {
                // This hook receives the view model before serialization. GetJsonData later
                // overwrites Data, Total, Start and Limit, so any changes the hook makes to those
                // fields are lost.
                processEntityList(ucGridPanelPresentation, dataPrepare.ViewModel, dataPrepare.EntityList, dataPrepare.Query);
            }

            var model = GetJsonData(dataPrepare);
            return model;
        }


        /// <summary>
        /// Turns the prepared DTO into the response model: one row per entity, plus the paging
        /// figures.
        /// </summary>
        protected static T GetJsonData<T>(UcGridPanelDataPrepareDTO<T> ucGridPanelDataPrepareDTO) where T : UcGridPanelViewModel, new()
        {
            var list = new List<UcGridPanelRowViewModel>();
            foreach (var entity in ucGridPanelDataPrepareDTO.EntityList)
            {
                // Each entity is flattened only along the requested AccessPaths, keeping the inner
                // Value of each item. ToDictionary throws if two items share the same key.
                var entityJson = EntitySerializer.EntityPlainSerialize(entity, ucGridPanelDataPrepareDTO.UcGridPanelPresentation.AccessPaths).EntityPlainItems.ToDictionary(x => x.Key, y => y.Value.Value);

                var ucGridPanelRowViewModel = new UcGridPanelRowViewModel();
                ucGridPanelRowViewModel.Entity = entityJson;
                // The primary key is kept beside the flattened fields so the client can identify
                // each row.
                ucGridPanelRowViewModel.PrimaryKey = entity.PrimaryKey;

                list.Add(ucGridPanelRowViewModel);
            }

            ucGridPanelDataPrepareDTO.ViewModel.Data = list;
            ucGridPanelDataPrepareDTO.ViewModel.Total = ucGridPanelDataPrepareDTO.Total;
            // Start and Limit are taken back from the DTO's Skip and Max.
            ucGridPanelDataPrepareDTO.ViewModel.Start = ucGridPanelDataPrepareDTO.Skip;
            ucGridPanelDataPrepareDTO.ViewModel.Limit = ucGridPanelDataPrepareDTO.Max;

            return ucGridPanelDataPrepareDTO.ViewModel;
        }


        /// <summary>
        /// Finds the first filter whose CustomName, not its dictionary key, equals filterName. Its
        /// Value is cast to object[] and the element at pos is converted to T. For example, with
        /// values {5, 10}, pos 1 yields 10 converted to T, while pos 2 yields default(T).
        /// </summary>
        public static T GetFilterValue<T>(Dictionary<string, Filter> filterDictionary, string filterName, int pos = 0)
        {
            var pair = filterDictionary.FirstOrDefault(x => x.Value.CustomName == filterName);

            Filter filter = pair.Value;
            // FirstOrDefault on the pairs returns a default pair with a null Value when nothing
            // matches, and that is how a missing filter is detected.
            if (filter == null)
            {
                throw new Exception(String.Format("O filtro {0} não existe.", filterName));
            }
            // The cast throws InvalidCastException if Value is set to something other than an
            // object array. A null array gives default(T).
            if (((object[])filter.Value) == null)
            {
                return default(T);
            }
            if (((object[])filter.Value).Length > pos)
            {
                return (T)ConvertUtils.ConvertType(((object[])filter.Value)[pos], typeof(T));
            }
            return default(T);
        }

        /// <summary>
        /// This instance overload always writes position 0.
        /// </summary>
        public void SetFilterValue<T>(Dictionary<string, Filter> filterDictionary, string filterName, T value)
        {
            SetFilterValue(filterDictionary, filterName, value, 0);
        }

        /// <summary>
        /// Matches the filter by CustomName in the same way as GetFilterValue and throws if it is
        /// absent.
        /// </summary>
        public static void SetFilterValue<T>(Dictionary<string, Filter> filterDictionary, string filterName, T value, int pos)
        {
            var pair = filterDictionary.FirstOrDefault(x => x.Value.CustomName == filterName);

            Filter filter = pair.Value;
            if (filter == null)
            {
                throw new Exception(String.Format("O filtro {0} não existe.", filterName));
            }
            // When there is no array yet, a one-element array holding value is created and pos is
            // ignored. Otherwise value replaces the element at pos, and a pos at or past the
            // array's length throws IndexOutOfRangeException.
            if (((object[])filter.Value) == null)
            {
                filter.Value = new object[] { value };
            }
            else ((object[])filter.Value)[pos] = value;
        }
    }
}
