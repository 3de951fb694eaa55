/*
 * Exposes one GET endpoint that checks the request with ValidateResquest and then returns
 * TesourariasCsv wrapped in Ok.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/tesouraria")]
    public class TesourariaController : BaseApiController
    {
        private readonly ITesourariaRepository _tesourariaRepository;

        public TesourariaController(
            DbContext dbContext,
            ITesourariaRepository tesourariaRepository)
        {

            DbContext = dbContext;
            _tesourariaRepository = tesourariaRepository;
        }

        [Route("tesourarias")]
        [HttpGet]
        public IHttpActionResult Tesourarias()
        {
            try
            {
                // Validation comes first, so a failure there skips TesourariasCsv. Any exception
                // from either call becomes a 500 response.
                ValidateResquest(DbContext, _tesourariaRepository);

                return Ok(_tesourariaRepository.TesourariasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
