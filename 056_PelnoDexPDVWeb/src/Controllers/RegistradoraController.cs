/*
 * Exposes one GET endpoint that validates the request against the shared context and repository,
 * then returns RegistradorasCsv wrapped in Ok.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/registradora")]
    public class RegistradoraController : BaseApiController
    {
        private readonly IRegistradoraRepository _registradoraRepository;

        public RegistradoraController(
            DbContext dbContext,
            IRegistradoraRepository registradoraRepository)
        {
            DbContext = dbContext;
            _registradoraRepository = registradoraRepository;
        }

        [Route("registradoras")]
        [HttpGet]
        public IHttpActionResult Registradoras()
        {
            try
            {
                // Any exception, whether raised during validation or by the repository call, is
                // returned by the catch as a 500 response.
                ValidateResquest(DbContext, _registradoraRepository);

                return Ok(_registradoraRepository.RegistradorasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
