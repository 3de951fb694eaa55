using System;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Filters
{
    /// <summary>
    /// Attribute that can be used to exclude filters that would normally be applied to an Action.
    /// This Attribute can be used on a Class in which case it will exclude this filter for all actions within this Controller or on an individual Action
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method,
        AllowMultiple = true)
    ]
    public class ExcludeFilterAttribute
        : ActionFilterAttribute
    {
        /// <summary>
        /// Any filter whose type is assignable to this type is removed, which includes subclasses.
        /// </summary>
        public ExcludeFilterAttribute(Type toExclude)
        {
            this.FilterToExclude = toExclude;
        }

        /// <summary>
        /// This only takes effect when the controller uses ControllerActionInvokerExcludeFilter.
        /// </summary>
        public Type FilterToExclude { get; private set; }
    }
}
