/*
 * Abstract MVC controller bases. Every derived controller inherits the authentication filter
 * applied with Order 0, and an overridable ViewPath that returns null unless a subclass overrides
 * it. The generic variant builds a new page view model of type T in its constructor, so each
 * controller instance gets its own Page. This requires T to have a parameterless constructor.
 */
using System;
using System.Web.Mvc;
using PelnoDex.Web.Models;
using PelnoDex.Web.MVC.Filters;

namespace PelnoDex.Web.MVC.Controllers
{
    [AuthenticationFilter(Order = 0)]
    public abstract class BaseController : Controller
    {
        #region Constants
        public const string DEFAULT_ACTION = "{action=Index}";
        #endregion

        #region Properties
        public virtual string ViewPath { get; }
        #endregion

        #region Methods
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            

        }

        protected override void OnResultExecuted(ResultExecutedContext filterContext)
        {

        }
        #endregion
    }
    public abstract class BaseController<T> : BaseController where T : PageViewModel, new()
    {
        #region Properties

        public T Page { get; set; }
        #endregion

        #region Constructors
        public BaseController()
        {
            Page = new T();
        }

        #endregion
    }
}
