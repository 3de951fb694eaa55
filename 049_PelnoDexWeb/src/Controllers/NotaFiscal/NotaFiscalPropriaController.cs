/*
 * Exposes a POST action that passes the view model from the request body to
 * NotaFiscalPropriaUtils.GetNotaFiscalPropriaInfos and returns that result through Json, adding no
 * logic of its own.
 */
using PelnoDex.Web.Controllers.Generic;
using PelnoDex.Web.Models.NotaFiscal;
using PelnoDex.Web.ViewModels.Operacoes.NotaFiscal;
using System.Security.AccessControl;
using System.Web.Http;

namespace PelnoDex.Web.Controllers.NotaFiscal
{
    public class NotaFiscalPropriaController : UcGridPanelBaseController
    {
        [HttpPost]
        public IHttpActionResult GetNotaFiscalPropriaInfos([FromBody] NotaFiscalPropriaInfosRequestViewModel notaFiscalPropriaInfosRequestViewModel)
        {
            var response = NotaFiscalPropriaUtils.GetNotaFiscalPropriaInfos(notaFiscalPropriaInfosRequestViewModel);
            return Json(response);
        }
    }
}
