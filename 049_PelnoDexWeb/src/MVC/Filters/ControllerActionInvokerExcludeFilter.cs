using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Filters
{
    /// <summary>
    /// Modification of the Standard MVC ControllerActionInvoker, to allow for the exlusion of specific filters.
    /// The base implementation is used and the output filtered for any filters that have been marked as excluded.
    /// </summary>
    public class ControllerActionInvokerExcludeFilter
            : ControllerActionInvoker
    {
        /// <summary>
        /// Excluded types are read only from action filters, which is where ExcludeFilterAttribute
        /// is registered because it is an ActionFilterAttribute.
        /// </summary>
        protected override FilterInfo GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            var filterInfo = base.GetFilters(controllerContext, actionDescriptor);

            // ToArray takes a snapshot before the removals below change ActionFilters.
            var excludedTypes = filterInfo.ActionFilters
                .OfType<ExcludeFilterAttribute>()
                .Select(f => f.FilterToExclude)
                .ToArray();

            for (int toExclude = 0; toExclude < excludedTypes.Length; toExclude++)
            {
                var typeToExclude = excludedTypes[toExclude];

                // An exclusion that matches ExcludeFilterAttribute itself removes the marker too.
                // The snapshot keeps the loop working anyway.
                RemoveWhere(
                    filterInfo.ActionFilters,
                    filter => typeToExclude.IsAssignableFrom(filter.GetType()));

                RemoveWhere(
                    filterInfo.AuthenticationFilters,
                    filter => typeToExclude.IsAssignableFrom(filter.GetType()));

                RemoveWhere(
                    filterInfo.AuthorizationFilters,
                    filter => typeToExclude.IsAssignableFrom(filter.GetType()));

                RemoveWhere(
                    filterInfo.ExceptionFilters,
                    filter => typeToExclude.IsAssignableFrom(filter.GetType()));

                RemoveWhere(
                    filterInfo.ResultFilters,
                    filter => typeToExclude.IsAssignableFrom(filter.GetType()));
            }

            return filterInfo;
        }

        /// <summary>
        /// Removes matching items in place and returns the same list. A null or empty list is
        /// returned unchanged.
        /// </summary>
        private static System.Collections.Generic.IList<T> RemoveWhere<T>(System.Collections.Generic.IList<T> list, System.Predicate<T> predicate)
        {
            if (list == null || list.Count == 0)
            {
                return list;
            }

            for (int i = 0; i < list.Count; i++)
            {
                T item = list[i];
                if (predicate(item))
                {
                    // remove the item, then back up one, since the list just got smaller
                    list.RemoveAt(i--);
                }
            }
            return list;
        }
    }
}
