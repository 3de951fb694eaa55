/*
 * Web API controller under api/atendimento that serves six routes, each backed by an
 * IAtendimentoRepository method. Every action first validates the request with the inherited
 * ValidateResquest, passing the context set in the constructor together with the repository. It
 * then wraps the repository result in Ok. Any exception from validation or from the query becomes
 * InternalServerError. The two comanda routes share one repository method and differ only in the
 * id list they pass to it.
 */
using PelnoDex.PDV.Web.Data;
using System;
using System.Collections.Generic;
using System.Web.Http;
using PelnoDex.PDV.Web.Repositories.Contracts;

using PelnoDex.Web.MVC.Controllers;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/atendimento")]
    public class AtendimentoController : BaseApiController
    {
        private readonly IAtendimentoRepository _atendimentoRepository;

        /// <summary>
        /// The concrete DbContext is assigned to the inherited property that every action passes to
        /// ValidateResquest.
        /// </summary>
        public AtendimentoController(DbContext dbContext, IAtendimentoRepository atendimentoRepository)
        {
            DbContext = dbContext;
            _atendimentoRepository = atendimentoRepository;
        }

        [Route("pontosDeVendas")]
        [HttpGet]
        public IHttpActionResult PontosDeVendas()
        {
            try
            {
                // Validation runs first and inside the try, so its exceptions also map to a 500
                // response and the query is skipped.
                ValidateResquest(DbContext, _atendimentoRepository);
                return Ok(_atendimentoRepository.PontosDeVendasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("canaisDeVenda")]
        [HttpGet]
        public IHttpActionResult CanaisDeVenda()
        {
            try
            {
                ValidateResquest(DbContext, _atendimentoRepository);
                return Ok(_atendimentoRepository.CanaisDeVendasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("localizacoesDeComandas")]
        [HttpGet]
        public IHttpActionResult LocalizacoesDeComandas()
        {
            try
            {
                ValidateResquest(DbContext, _atendimentoRepository);
                return Ok(_atendimentoRepository.LocalizacoesDeComandasCsv());
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("entregadores")]
        [HttpGet]
        public IHttpActionResult Entregadores()
        {
            try
            {
                ValidateResquest(DbContext, _atendimentoRepository);
                return Ok(_atendimentoRepository.EntregadoresCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("comandas")]
        [HttpGet]
        public IHttpActionResult Comandas()
        {
            try
            {
                ValidateResquest(DbContext, _atendimentoRepository);
                // This GET route passes an empty id array to the same ComandasCsv call used by
                // comandasPorIds. What an empty list selects is decided by the repository.
                return Ok(_atendimentoRepository.ComandasCsv(new double[0]));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("comandasPorIds")]
        [HttpPost]
        public IHttpActionResult ComandasPorIds([FromBody] IList<double> comandaIds)
        {
            try
            {
                ValidateResquest(DbContext, _atendimentoRepository);
                return Ok(_atendimentoRepository.ComandasCsv(comandaIds));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
