/*
 * Base MVC controller for service endpoints. JsonResult writes any object as JSON through Json.NET
 * and leaves out null properties. ValidarRequest requires a Token header and passes it, with the
 * service type and the request's absolute URL, to PessoaServiceUtils.ValidarService.
 */
using Newtonsoft.Json;
using PelnoDex.Business.Services.Pessoa.Enum;
using PelnoDex.Web.Util.Services.Pessoa;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelnoDex.Web.Controllers
{
    public class ServiceController : Controller
    {

        public const string VIEW_PATH = "Services";

        public ActionResult JsonResult(
            object objectResult)
        {
            var jsonString = JsonConvert.SerializeObject(objectResult, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            return Content(jsonString, "application/json");
        }

        public void ValidarRequest(ServiceTipoEnum serviceTipoEnum)
        {
            var token = this.HttpContext.Request.Headers["Token"];
            // A header that is present but empty still passes this check and reaches
            // ValidarService.
            if (token == null)
                throw new InvalidOperationException("Token não informado na requisição.");

            PessoaServiceUtils.ValidarService(token, serviceTipoEnum, this.HttpContext.Request.Url.AbsoluteUri);
        }
    }
}
