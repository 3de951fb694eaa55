/*
 * Serves GET api/centroCusto/centrosCustos. The shared request check runs against the context and
 * the repository, and the repository's CentrosCustosCsv result is then returned as 200; any
 * exception turns into a 500 response.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/centroCusto")]
    public class CentroCustoController : BaseApiController
    {
        private readonly ICentroCustoRepository _centroCustoRepository;
        public CentroCustoController(DbContext dbContext, ICentroCustoRepository centroCustoRepository)
        {
            DbContext = dbContext;
            _centroCustoRepository = centroCustoRepository;
        }

        [Route("centrosCustos")]
        [HttpGet]
        public IHttpActionResult CentrosCustos()
        {
            try
            {
                // The same repository instance goes to the check and to the query that follows it.
                ValidateResquest(DbContext, _centroCustoRepository);
                return Ok(_centroCustoRepository.CentrosCustosCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
