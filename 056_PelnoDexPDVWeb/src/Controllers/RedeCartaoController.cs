/*
 * Exposes one GET endpoint that returns the repository's RedesCsv result after ValidateResquest,
 * turning any exception into a 500 response.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/redeCartao")]
    public class RedeCartaoController : BaseApiController
    {
        private readonly IRedeCartaoRepository _redeCartaoRepository;

        public RedeCartaoController(
            DbContext dbContext,
            IRedeCartaoRepository redeCartaoRepository)
        {
            DbContext = dbContext;
            _redeCartaoRepository = redeCartaoRepository;
        }

        [Route("redes")]
        [HttpGet]
        public IHttpActionResult Redes()
        {
            try
            {
                // Validation comes before the query, so if it throws, the catch answers 500 and
                // RedesCsv is never called.
                ValidateResquest(DbContext, _redeCartaoRepository);

                return Ok(_redeCartaoRepository.RedesCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
