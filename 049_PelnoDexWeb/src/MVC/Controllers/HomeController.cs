/*
 * Home controller with GridFilter applied at Order 1, next to the authentication filter it
 * inherits at Order 0. Clientes and Error render the views matching their action names.
 */
using System;
using System.Web.Mvc;
using PelnoDex.Web.MVC.Filters;
using PelnoDex.Web.Models;
using PelnoDex.Web.Models.Cadastros;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using Veltatec.Data.Utils;
using Kendo.Mvc.UI;
using PelnoDex.Domain.Entities;

namespace PelnoDex.Web.MVC.Controllers
{
    [GridFilter(Order = 1)]
    public class HomeController : BaseController
    {
        // GET: /Home/
        public ActionResult Index()
        {
            return null;
        }
        public ActionResult Clientes()
        {
            return View();
        }


        public ActionResult Error()
        {
            return View();
        }
    }
}
