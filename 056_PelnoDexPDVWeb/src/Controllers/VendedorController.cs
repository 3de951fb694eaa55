/*
 * Exposes one GET endpoint that returns the repository's VendedoresCsv result after
 * ValidateResquest, and turns any exception into a 500 response.
 */
using System;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{

    [RoutePrefix("api/vendedor")]
    public class VendedorController : BaseApiController
    {
        private readonly IVendedorRepository _vendedodorRepository;

        public VendedorController(
            IDbContext dbContext,
            IVendedorRepository vendedorRepository)
        {
            DbContext = dbContext;
            _vendedodorRepository = vendedorRepository;
        }

        [Route("vendedores")]
        [HttpGet]
        public IHttpActionResult Vendedores()
        {
            try
            {
                // Validation runs before the query, so a throw from ValidateResquest reaches the
                // catch without touching the repository.
                ValidateResquest(DbContext, _vendedodorRepository);

                return Ok(_vendedodorRepository.VendedoresCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
