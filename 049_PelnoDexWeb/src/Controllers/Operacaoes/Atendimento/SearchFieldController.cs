/*
 * Serves the web API behind a client-side entity search field. It has a dropdown search that
 * returns Kendo-style JSON pages of matching entities, a lookup of one entity by key that answers
 * with a client script, and two image path lookups. Both search endpoints build the same access
 * path list from the entity's default text expressions plus any the client asks for. They may turn
 * the request into a criteria delegate, then hand everything to PEntitySearchField to filter and
 * serialize. Failures never reach the caller as exceptions: the dropdown returns an empty result
 * and the key lookup returns an alert script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using Kendo.DynamicLinq;
using log4net.Util;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.MVC.Controllers;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Image;
using Veltatec.Data;

namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento {
    public class SearchFieldController : BaseAuthenticatedApiController {
        [System.Web.Http.HttpPost]
        public string DropDownSearch(KendoDataSourceRequest dataSourceRequest) {
            try {
                var data = dataSourceRequest.Data;
                var searchValue = data.SearchValue;
                // A blank search value skips entity setup and the database, giving Data as an
                // empty array and Total 0.
                if (searchValue.IsEmpty()) {
                    return EmptyKendoDataSourceResult();
                }

                if (!data.PrimaryKey.IsEmpty()) {
                    data.ControlClientID = $"getRoot(parent)['{data.WindowId}'].result_triggerBoxId";
                }

                PelnoDexEntity entity = ManagedEntityUtils.InitializeEntity<PelnoDexEntity>(data.EntityType);

                // Entities without default text expressions start from an empty list, so only
                // client-supplied paths are used.
                IEnumerable<string> accessPathList = entity.DefaultTextExpressions?.GetFullQualifiedAccessPaths() ??
                                                     new string[] { };

                // Union drops duplicates, so a path sent by the client that is already a default
                // one is queried and serialized only once.
                if (data.AccessPathList?.Any() == true)
                    accessPathList = accessPathList.Union(data.AccessPathList);

                IEnumerable<IEntity> entityResult;
                int total = 0;

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(entity)) {
                    // The finally block closes the connection even when building the criteria,
                    // querying or counting throws, before the using block disposes the manager.
                    try {
                        entityManager.OpenConnection();

                        Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string>
                            alterCriteriaGeneric = GetAlterCriteriaGeneric(data);

                        DetachedCriteria searchCriterias = PEntitySearchField.GetDetachedCriteriaGenericStatic(
                            entityManager, entity, searchValue, data.PreFilters, data.SearchAccessPathList,
                            data.UniqueKeyAccessPathList,
                            data.Operator, data.MatchMode, alterCriteriaGeneric);

                        // The query is given the arguments 0 and 10, so the dropdown never
                        // receives more entities than that call yields.
                        var query = entityManager.Query(entity, accessPathList, searchCriterias, 0, 10);

                        // Total is taken from entityManager.Count on the query, separately from
                        // the rows materialized below.
                        total = entityManager.Count(query);

                        entityResult = query.ToList<IEntity>();
                    }
                    finally {
                        entityManager.CloseConnection();
                    }
                }

                // The same access path list and unique key paths are passed on, so the serialized
                // fields match the columns that were queried.
                var result = PEntitySearchField.EntitySerializeListStatic(entityResult, accessPathList,
                    data.UniqueKeyAccessPathList);

                return JsonConvert.SerializeObject(new DataSourceResult { Data = result, Total = total });
            }
            catch {
                return EmptyKendoDataSourceResult();
            }
        }

        [System.Web.Http.HttpPost]
        public DirectResponse SpecialKeyLogic(KendoDataSourceRequest dataSourceRequest) {
            var directResponse = new DirectResponse();

            try {
                var data = dataSourceRequest.Data;

                var postResultScript = string.Empty;

                var uniqueKey = data.UniqueKey;

                // A non-empty PrimaryKey takes precedence over UniqueKey. It also redirects the
                // script target to result_triggerBoxId of the window named by WindowId and adds a
                // focus call that runs after the entity is set.
                if (!data.PrimaryKey.IsEmpty()) {
                    uniqueKey = data.PrimaryKey;
                    data.ControlClientID = $"getRoot(parent)['{data.WindowId}'].result_triggerBoxId";
                    postResultScript = $@"{data.ControlClientID}.focus();";
                }

                var entity = (PelnoDexEntity)ManagedEntityUtils.InitializeEntity<PelnoDexEntity>(data.EntityType);

                Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string> alterCriteriaGeneric =
                    GetAlterCriteriaGeneric(data);

                IEnumerable<string> accessPathList = entity.DefaultTextExpressions?.GetFullQualifiedAccessPaths() ??
                                                     new string[] { };

                if (data.AccessPathList?.Any() == true)
                    accessPathList = accessPathList.Union(data.AccessPathList);

                entity = (PelnoDexEntity)PEntitySearchField.GetEntityWithoutSearchStatic(entity, uniqueKey,
                    accessPathList, data.PreFilters, data.SearchAccessPathList, data.UniqueKeyAccessPathList,
                    data.Operator, data.MatchMode, alterCriteriaGeneric);

                // With no match, only the primary key path gets a script that clears the control;
                // a plain unique key lookup returns a response without a script.
                if (entity == null) {
                    if (!data.PrimaryKey.IsEmpty()) {
                        directResponse.Script = $@"
                            {data.ControlClientID}.clearEntity();
                            {data.ControlClientID}.clear();";
                    }

                    return directResponse;
                }

                var dataSerialized = PEntitySearchField.EntitySerializeStatic(entity, accessPathList,
                    data.UniqueKeyAccessPathList);

                dynamic jsonData = JSON.Serialize(dataSerialized);

                // Placeholder {0} is the control reference, {1} the entity JSON and {2} the
                // optional focus script, which is empty unless PrimaryKey was given.
                directResponse.Script = string.Format(@"                    
                    var entityResult = {1};
                    {0}.setEntity(entityResult);
                    {2}",
                    data.ControlClientID, jsonData, postResultScript);

                return directResponse;
            }
            catch (KeyNotFoundException e) {
                directResponse.Script =
                    $"window.alert(\"{e.Message}\\n\\n{dataSourceRequest.Data.ControlClientID}\");";
                return directResponse;
            }
            catch (Exception e) {

                directResponse.Script = $"window.alert(\"{e.Message.EscapeString()}\");";
                return directResponse;
            }
        }

        /// <summary>
        /// Builds the optional criteria-altering delegate. It decrypts AlterCriteriaGeneric, splits
        /// the result on '|', resolves the type named by the first part, and binds its method named
        /// by the second part to the five-argument Action signature.
        /// </summary>
        private Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string> GetAlterCriteriaGeneric(
            SearchFieldParams data) {
            if (!data.AlterCriteriaGeneric.IsEmpty()) {
                var encryptedFuncString = data.AlterCriteriaGeneric;
                string classFuncString = Veltatec.Base.Utils.EncryptUtils.Decrypt(encryptedFuncString);
                string[] funcParts = classFuncString.Split('|');
                // Only the first two parts are read. GetMethod without binding flags finds public
                // methods, and CreateDelegate without a target requires a matching static method.
                Type classType = Type.GetType(funcParts[0]);
                var methodInfo = classType.GetMethod(funcParts[1]);
                Type funcType = typeof(Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string>);
                var funcDelegate = methodInfo.CreateDelegate(funcType);
                return (Action<IEntityManager, IEntity, DetachedCriteria, Disjunction, string>)funcDelegate;
            }

            // Null means no alteration; this value is passed on unchanged to PEntitySearchField.
            return null;
        }

        [System.Web.Http.HttpPost]
        public ImageEntityResponse GetProdutoImage(ImageEntityRequest imageEntityRequest) {
            // EntityId is converted with ToInteger, then the stored product image path for that id
            // is returned.
            int entityId = imageEntityRequest.EntityId.ToInteger();

            string imagePath = ProdutoImageUtils.GetProdutoImagePath(entityId);

            return new ImageEntityResponse { ImagePath = imagePath };
        }

        [System.Web.Http.HttpPost]
        public ImageEntityResponse GetClienteImage(ImageEntityRequest imageEntityRequest) {
            // Follows the same steps as the product endpoint, but uses the client image utility.
            int entityId = imageEntityRequest.EntityId.ToInteger();

            string imagePath = ClienteImageUtils.GetClienteImagePath(entityId);

            return new ImageEntityResponse { ImagePath = imagePath };
        }

        /// <summary>
        /// Serializes a DataSourceResult with an empty int array and Total 0, the shape the
        /// dropdown returns for blank input or failure.
        /// </summary>
        internal static string EmptyKendoDataSourceResult() {
            var emptyResult = new DataSourceResult {
                Data = new int[0],
                Total = 0
            };
            return JsonConvert.SerializeObject(emptyResult);
        }

        #region Classes internas

        /// <summary>
        /// Adds the search field parameters to the standard Kendo request, so one posted body
        /// carries both.
        /// </summary>
        public class KendoDataSourceRequest : DataSourceRequest {
            public SearchFieldParams Data { get; set; }
        }

        /// <summary>
        /// Parameters that the client control posts to both search endpoints. The access path lists
        /// select the queried and serialized fields, while PreFilters, Operator and MatchMode shape
        /// the search criteria.
        /// </summary>
        public class SearchFieldParams {
            public string PrimaryKey { get; set; }
            public string SearchValue { get; set; }
            public string UniqueKey { get; set; }
            public string ControlClientID { get; set; }
            public string WindowId { get; set; }
            public string EntityType { get; set; }
            public IEnumerable<string> AccessPathList { get; set; }
            public IEnumerable<string> UniqueKeyAccessPathList { get; set; }
            public IEnumerable<string> SearchAccessPathList { get; set; }
            public Dictionary<string, PreFilter> PreFilters { get; set; }
            public OperatorEnum Operator { get; set; }
            public MatchModeEnum MatchMode { get; set; }
            public string AlterCriteriaGeneric { get; set; }
        }

        public class ImageEntityRequest {
            public string EntityId { get; set; }
        }
        
        public class ImageEntityResponse {
            public string ImagePath { get; set; }
        }

        #endregion
    }
}
