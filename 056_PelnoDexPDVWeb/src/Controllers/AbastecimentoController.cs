/*
 * Web API controller under api/abastecimento that exposes four repository queries over HTTP. Each
 * action follows the same pattern. It first calls the inherited ValidateResquest with the context
 * and the repository, then returns the repository's result through Ok. Any exception thrown by
 * either step is caught and returned as InternalServerError carrying the exception. The context
 * and the repository come in through the constructor, and no action keeps any state of its own
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;

using PelnoDex.Web.MVC.Controllers;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Web;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/abastecimento")]
    public class AbastecimentoController : BaseApiController
    {
        private readonly IAbastecimentoRepository _abastecimentoRepository;

        /// <summary>
        /// Stores the context in the inherited DbContext property, so that ValidateResquest in
        /// every action receives it.
        /// </summary>
        public AbastecimentoController(IDbContext dbContext, IAbastecimentoRepository abastecimentoRepository)
        {
            DbContext = dbContext;
            _abastecimentoRepository = abastecimentoRepository;
        }

        [Route("bicos")]
        [HttpGet]
        public IHttpActionResult Bicos()
        {
            try
            {
                // Validation runs inside the try, before the query, so a failed check becomes a
                // 500 response instead of ever reaching the repository.
                ValidateResquest(DbContext, _abastecimentoRepository);
                return Ok(_abastecimentoRepository.BicosCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("abastecimentos")]
        [HttpPost]
        public IHttpActionResult Abastecimentos([FromBody] IList<double> abastecimentoIds)
        {
            try
            {
                ValidateResquest(DbContext, _abastecimentoRepository);
                return Ok(_abastecimentoRepository.AbastecimentosCsv(abastecimentoIds));
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("abastecimentosDtos")]
        [HttpGet]
        public IHttpActionResult AbastecimentosDtos()
        {
            try
            {
                ValidateResquest(DbContext, _abastecimentoRepository);
                return Ok(_abastecimentoRepository.AbastecimentosDtos());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("checarSeContemAbastecimentoPendente")]
        [HttpGet]
        public IHttpActionResult ChecarSeContemAbastecimentoPendente()
        {
            try
            {
                ValidateResquest(DbContext, _abastecimentoRepository);
                return Ok(_abastecimentoRepository.ChecarSeContemAbastecimentoPendente());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
