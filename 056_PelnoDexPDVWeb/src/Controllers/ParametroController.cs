/*
 * Returns configuration under api/parametro. empresa returns the repository's EmpresaParametrosCsv
 * result, and pdv returns PdvParametrosJson for an optional numeric config id. Both actions
 * validate the request first and map any exception to a 500.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/parametro")]
    public class ParametroController : BaseApiController
    {
        private readonly IParametroRepository _parametroRepository;
        /// <summary>
        /// Like OperadorController, it takes the context as IDbContext and stores it on the
        /// inherited DbContext property.
        /// </summary>
        public ParametroController(IDbContext dbContext, IParametroRepository parametroRepository)
        {
            DbContext = dbContext;
            _parametroRepository = parametroRepository;
        }
        
        [Route("empresa")]
        [HttpGet]
        public IHttpActionResult EmpresaParametros()
        {
            try
            {
                ValidateResquest(DbContext, _parametroRepository);
                return Ok(_parametroRepository.EmpresaParametrosCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// configId is optional and must be an int when present. pdv/3 passes 3, while plain pdv
        /// passes null to PdvParametrosJson.
        /// </summary>
        [Route("pdv/{configId:int?}")]
        [HttpGet]
        public IHttpActionResult PdvParametros(int? configId = null)
        {
            try
            {
                ValidateResquest(DbContext, _parametroRepository);
                return Ok(_parametroRepository.PdvParametrosJson(configId));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
