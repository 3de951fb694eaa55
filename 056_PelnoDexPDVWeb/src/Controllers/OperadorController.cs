/*
 * Serves operator data and a load workflow under api/operador. Two GET actions return the operator
 * list and the load data. gerarCarga posts a list of OperadorCarga to the repository. checarCarga
 * and confirmarCarga act on the id returned by the inherited GetOperadorIdFromHeaders. Every
 * action validates first with the injected context and repository, and every exception becomes a
 * 500.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Collections.Generic;
using System.Web.Http;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/operador")]
    public class OperadorController : BaseApiController
    {
        private readonly IOperadorRepository _operadorRepository;
        /// <summary>
        /// Receives the context through the IDbContext interface and stores it on the inherited
        /// DbContext property.
        /// </summary>
        public OperadorController(IDbContext dbContext, IOperadorRepository operadorRepository)
        {
            DbContext = dbContext;
            _operadorRepository = operadorRepository;
        }
        
        [Route("operadores")]
        [HttpGet]
        public IHttpActionResult Operadores()
        {
            try
            {
                ValidateResquest(DbContext, _operadorRepository);
                return Ok(_operadorRepository.OperadoresCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("operadoresCarga")]
        [HttpGet]
        public IHttpActionResult OperadoresCarga()
        {
            try
            {
                ValidateResquest(DbContext, _operadorRepository);
                return Ok(_operadorRepository.OperadoresCarga());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// The operator list arrives as the JSON body. Nothing from the GerarCarga call is sent
        /// back; success is an empty 200.
        /// </summary>
        [Route("gerarCarga")]
        [HttpPost]
        public IHttpActionResult GerarCarga([FromBody] IList<OperadorCarga> operadoresCarga)
        {
            try
            {
                ValidateResquest(DbContext, _operadorRepository);
                _operadorRepository.GerarCarga(operadoresCarga);
                return Ok();
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("checarCarga")]
        [HttpGet]
        public IHttpActionResult ChecarCarga()
        {
            try
            {
                ValidateResquest(DbContext, _operadorRepository);
                // The id is read after validation, so a failing check stops the request before
                // GetOperadorIdFromHeaders runs.
                var id = GetOperadorIdFromHeaders();
                var result = _operadorRepository.ChecarCarga(id);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("confirmarCarga")]
        [HttpPost]
        public IHttpActionResult ConfirmarCarga()
        {
            try
            {
                ValidateResquest(DbContext, _operadorRepository);
                // Uses the same id source as ChecarCarga. As in GerarCarga, success returns an
                // empty 200, and any exception from the id lookup or the confirmation becomes a
                // 500.
                _operadorRepository.ConfirmarCarga(GetOperadorIdFromHeaders());
                return Ok();
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
