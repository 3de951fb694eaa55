using PelnoDex.Web.MVC.Extensions;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Filters
{
    /// <summary>
    /// Turns unhandled action exceptions into a VeltatecResult JSON error. Earlier filters that
    /// already handled the exception are left alone.
    /// </summary>
    public class ExceptionFilterAttribute : FilterAttribute, IExceptionFilter
    {
        //Pipeline de exceptions
        public void OnException(ExceptionContext filterContext)
        {
            if (!filterContext.ExceptionHandled)
            {
                filterContext.Result = VeltatecResult.Exception(filterContext.Exception);
                // Marking the exception as handled stops the standard error page from replacing
                // the JSON.
                filterContext.ExceptionHandled = true;
            }
        }
    }
}
