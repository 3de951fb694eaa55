/*
 * Web API controller under api/bandeiraCartao with a single GET route, bandeiras. It validates the
 * request through the inherited ValidateResquest and returns the repository's BandeirasCsv result
 * through Ok. Any exception from validation or from the query is returned as InternalServerError.
 */
using PelnoDex.PDV.Web.Data;
using System;
using System.Web.Http;
using PelnoDex.PDV.Web.Repositories.Contracts;

using PelnoDex.Web.MVC.Controllers;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/bandeiraCartao")]
    public class BandeiraCartaoController : BaseApiController
    {
        private readonly IBandeiraCartaoRepository _bandeiraCartaoRepository;

        /// <summary>
        /// Assigns the inherited DbContext that ValidateResquest receives.
        /// </summary>
        public BandeiraCartaoController(DbContext dbContext, IBandeiraCartaoRepository bandeiraCartaoRepository)
        {
            DbContext = dbContext;
            _bandeiraCartaoRepository = bandeiraCartaoRepository;
        }

        [Route("bandeiras")]
        [HttpGet]
        public IHttpActionResult Bandeiras()
        {
            try
            {
                ValidateResquest(DbContext, _bandeiraCartaoRepository);
                return Ok(_bandeiraCartaoRepository.BandeirasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
