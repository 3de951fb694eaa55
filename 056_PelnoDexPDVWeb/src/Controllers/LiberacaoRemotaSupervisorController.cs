/*
 * Handles remote supervisor release under api/liberacaoRemotaSupervisor. The POST builds a request
 * from the body DTO and returns, unchanged, the value the repository's GerarSolicitacao produces.
 * The GET takes a numeric id in its path and returns the repository's ChecarSolicitacao answer for
 * it. Both actions validate first and answer 500 on any exception.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/liberacaoRemotaSupervisor")]
    public class LiberacaoRemotaSupervisorController : BaseApiController
    {
        private readonly ILiberacaoRemotaSupervisorRepository _liberacaoRemotaSupervisorRepository;
        public LiberacaoRemotaSupervisorController(DbContext dbContext, ILiberacaoRemotaSupervisorRepository liberacaoRemotaSupervisorRepository)
        {
            DbContext = dbContext;
            _liberacaoRemotaSupervisorRepository = liberacaoRemotaSupervisorRepository;
        }

        /// <summary>
        /// The DTO is read from the request body and handed to the repository exactly as bound.
        /// </summary>
        [Route("gerarSolicitacao")]
        [HttpPost]
        public IHttpActionResult GerarSolicitacao([FromBody]LiberacaoRemotaSupervisorDtoRequest solicitacaoDto)
        {
            try
            {
                ValidateResquest(DbContext, _liberacaoRemotaSupervisorRepository);
                var solicitacaoLiberacaoRemotaId = _liberacaoRemotaSupervisorRepository.GerarSolicitacao(solicitacaoDto);
                return Ok(solicitacaoLiberacaoRemotaId);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// The double constraint limits the segment to numeric text: checarSolicitacao/15 matches,
        /// while checarSolicitacao/abc never reaches this action.
        /// </summary>
        [Route("checarSolicitacao/{solicitacaoLiberacaoRemotaId:double}")]
        [HttpGet]
        public IHttpActionResult ChecarSolicitacao(double solicitacaoLiberacaoRemotaId)
        {
            try
            {
                ValidateResquest(DbContext, _liberacaoRemotaSupervisorRepository);
                return Ok(_liberacaoRemotaSupervisorRepository.ChecarSolicitacao(solicitacaoLiberacaoRemotaId));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
