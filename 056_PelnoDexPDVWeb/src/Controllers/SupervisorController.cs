/*
 * Exposes one GET endpoint that returns the repository's SupervisoresCsv result after
 * ValidateResquest, and turns any exception into a 500 response.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/supervisor")]
    public class SupervisorController : BaseApiController
    {
        private readonly ISupervisorRepository _supervisorRepository;

        public SupervisorController(
            DbContext dbContext,
            ISupervisorRepository supervisorRepository)
        {
            DbContext = dbContext;
            _supervisorRepository = supervisorRepository;
        }

        [Route("supervisores")]
        [HttpGet]
        public IHttpActionResult Supervisores()
        {
            try
            {
                // The query runs only if validation returns normally. A throw at either step ends
                // in the catch below.
                ValidateResquest(DbContext, _supervisorRepository);

                return Ok(_supervisorRepository.SupervisoresCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
