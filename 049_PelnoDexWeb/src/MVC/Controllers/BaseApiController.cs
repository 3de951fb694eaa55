using System.Web.Http;

namespace PelnoDex.Web.MVC.Controllers
{
    /// <summary>
    /// Base of the site's Web API controllers (the grid data and widget routes under /api).
    /// </summary>
    public abstract class BaseApiController : ApiController
    {
    }
}
