/*
 * Serves a register's Kendo grid rows as JSON. CadastroController binds the grid request, the grid
 * model and a filter text, then hands them to GridHelper.Read. GridHelper.Read builds criteria
 * from the filter and queries one page of the model's columns through an entity manager. It then
 * reshapes each row into a dictionary keyed by the grid's member paths.
 */
using System.Web.Mvc;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Kendo.Mvc.UI;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Models;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.MVC.Controllers
{
    public class CadastroController<T,E>: BaseController where T : GridViewModel<E>,new() where E : PelnoDexEntity , new()
    {
        public ActionResult Read_GridCadastro([DataSourceRequest] DataSourceRequest request, T model, string filterText)
        {
            return GridHelper.Read<E>(request, model, filterText);
        }

    }
    
    /// <summary>
    /// The rows of a register's Kendo grid: the model's columns of the entity, one page at a time,
    /// ordered by the first column; a filter text keeps the rows whose text columns hold it. Each
    /// row carries its PrimaryKey and its columns under the member paths the grid binds
    /// ("Descricao", "Grupo.Descricao").
    /// </summary>
    public static class GridHelper
    {
        public static ActionResult Read<E>(DataSourceRequest request, GridViewModel<E> model, string filterText) where E : PelnoDexEntity, new()
        {
            var entity = model.Entity;
            var expressions = model.ColumnData.Columns.Select(x => x.Expression).ToList();
            var accessPaths = expressions.Select(x => x.GetFullQualifiedAccessPath()).ToList();

            DetachedCriteria criteria = new DetachedCriteria();
            criteria.Conjunction = Restrictions.Conjunction();

            // The manager is disposed at the end of this block. Because of that, rows are
            // materialized with ToList and counted inside it.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Blank or whitespace filter text keeps the initial conjunction criteria. Any
                // other text replaces it with a LIKE_ANY search.
                if (!string.IsNullOrWhiteSpace(filterText))
                {
                    // Only string-typed columns take part in the text search.
                    var textPaths = expressions.Where(x => ExpressionProcessor.GetPropertyInfo(x).PropertyType == typeof(string))
                                               .Select(x => x.GetFullQualifiedAccessPath());
                    criteria = PEntitySearchField.GetDetachedCriteriaGenericStatic(em, entity, filterText, null, textPaths, null, OperatorEnum.LIKE_ANY, MatchModeEnum.ANY, null);
                }

                // For example, Page 3 with PageSize 20 skips 40 rows and takes 20. A PageSize of 0
                // or less reads from the first row with no upper limit.
                int skip = request.PageSize > 0 ? (request.Page - 1) * request.PageSize : 0;
                int max = request.PageSize > 0 ? request.PageSize : int.MaxValue;
                // Rows are ordered by the first column expression, so First throws if the model
                // has no columns.
                QueryCommand query = em.Query(entity, expressions, criteria, OrderBy.New(expressions.First()), skip, max);

                var rows = query.ToList<IEntity>().Select(row =>
                {
                    var data = new Dictionary<string, object> { { "PrimaryKey", row.PrimaryKey } };
                    foreach (var accessPath in accessPaths)
                    {
                        // A path shaped like X__Grupo__Descricao drops everything up to and
                        // including its first double underscore. The remaining double underscores
                        // become dots, giving Grupo.Descricao.
                        data[accessPath.Substring(accessPath.IndexOf("__") + 2).Replace("__", ".")] = ((IManagedEntity)row).GetPropertyValue(accessPath);
                    }
                    return data;
                }).ToList();

                // Total comes from counting the same query, and the grid uses it for its pager.
                var result = new DataSourceResult { Data = rows, Total = em.Count(query) };
                // AllowGet is needed because MVC refuses to return a JsonResult to a GET request
                // otherwise.
                return new JsonResult { Data = result, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            }
        }
    }
}
