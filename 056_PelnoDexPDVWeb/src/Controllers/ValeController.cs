/*
 * Serves lookups keyed by control id strings: a validity check and a balance for a single id taken
 * from the URL, and details for many ids posted as a JSON list. Each action calls ValidateResquest
 * first, passes its input unchanged to the repository, returns the result with Ok, and turns any
 * exception into a 500 response.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/vale")]
    public class ValeController : BaseApiController
    {
        private readonly IValeRepository _valeRepository;

        public ValeController(
            DbContext dbContext,
            IValeRepository valeRepository)
        {
            DbContext = dbContext;
            _valeRepository = valeRepository;
        }
        
        /// <summary>
        /// controleId has no route constraint, so any single path segment is accepted and passed to
        /// the repository as text.
        /// </summary>
        [Route("checarValidade/{controleId}")]
        [HttpGet]
        public IHttpActionResult ChecarValidade(string controleId)
        {
            try
            {
                ValidateResquest(DbContext, _valeRepository);

                return Ok(_valeRepository.ChecarValidade(controleId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        /// <summary>
        /// The control ids come in the JSON body as a list of strings, so one request covers many
        /// ids.
        /// </summary>
        [Route("detalhes")]
        [HttpPost]
        public IHttpActionResult Detalhes([FromBody] IList<string> controleIds)
        {
            try
            {
                ValidateResquest(DbContext, _valeRepository);

                return Ok(_valeRepository.Detalhes(controleIds));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("saldo/{controleId}")]
        [HttpGet]
        public IHttpActionResult Saldo(string controleId)
        {
            try
            {
                ValidateResquest(DbContext, _valeRepository);

                return Ok(_valeRepository.Saldo(controleId));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
