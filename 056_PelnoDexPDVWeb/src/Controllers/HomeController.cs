/*
 * Renders the default Index view after placing a fixed caption in ViewBag.Mensagem.
 */
using PelnoDex.PDV.Web.Controllers.Generic;
using System.Web.Mvc;

namespace PelnoDex.PDV.Web.Controllers
{
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            ViewBag.Mensagem = "PDV Web - API";

            return View();
        }
    }
}
