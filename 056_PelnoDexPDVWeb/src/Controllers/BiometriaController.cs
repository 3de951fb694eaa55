/*
 * Exposes one GET endpoint under api/biometria that runs the shared request check and then returns
 * whatever the repository's BiometriasCsv call yields as a 200 response. Any exception from the
 * check or the repository becomes a 500 response.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/biometria")]
    public class BiometriaController : BaseApiController
    {
        private readonly IBiometriaRepository _biometriaRepository;
        public BiometriaController(DbContext dbContext, IBiometriaRepository biometriaRepository)
        {
            DbContext = dbContext;
            _biometriaRepository = biometriaRepository;
        }

        [Route("biometrias")]
        [HttpGet]
        public IHttpActionResult Biometrias()
        {
            try
            {
                // The check runs before the repository call, so if it throws, no query is made.
                ValidateResquest(DbContext, _biometriaRepository);
                var result = _biometriaRepository.BiometriasCsv();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
