/*
 * Gives MVC controllers an abstract common base; its constructor adds no behavior.
 */
using PelnoDex.PDV.Web.Config;
using System.Web.Mvc;

namespace PelnoDex.PDV.Web.Controllers.Generic
{
    public abstract class BaseController : Controller
    {
        protected BaseController()
        {
            
        }
    }
}
