/*
 * Serves receivables data under api/contasReceber: the portadores list, and open titles optionally
 * limited to one client. Only the receivables repository is validated. When a client id is given,
 * the client repository is first configured from the receivables repository and adds its
 * ClienteCsv result, so one response carries both results. An exception at any step becomes a 500.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/contasReceber")]
    public class ContasReceberController : BaseApiController
    {
        private readonly IContasReceberRepository _contasReceberRepository;
        private readonly IClienteRepository _clienteRepository;
        public ContasReceberController(DbContext dbContext, IContasReceberRepository contasReceberRepository, IClienteRepository clienteRepository)
        {
            DbContext = dbContext;
            _contasReceberRepository = contasReceberRepository;
            _clienteRepository = clienteRepository;
        }

        [Route("portadores")]
        [HttpGet]
        public IHttpActionResult Portadores()
        {
            try
            {
                ValidateResquest(DbContext, _contasReceberRepository);
                return Ok(_contasReceberRepository.PortadoresCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        /// <summary>
        /// The id segment is optional and must parse as a double when present; when it is absent,
        /// clienteId is null.
        /// </summary>
        [Route("titulosEmAberto/{clienteId:double?}")]
        [HttpGet]
        public IHttpActionResult TitulosEmAberto(double? clienteId = null)
        {
            try
            {
                ValidateResquest(DbContext, _contasReceberRepository);

                // Results are added in order. With an id, as in /titulosEmAberto/42, the list
                // holds the ClienteCsv result first and the ContasReceber result second; without
                // an id it holds only the ContasReceber result.
                var info = new List<Model.Results.CsvResult>();

                if (clienteId.HasValue)
                {
                    // Only the receivables repository went through ValidateResquest, so the client
                    // repository is configured from it before it is used here.
                    _clienteRepository.ConfigureFromRepository(_contasReceberRepository);
                    info.Add(_clienteRepository.ClienteCsv(clienteId.Value));
                }

                // clienteId is passed as is, so when no id is given, ContasReceber receives null.
                info.Add(_contasReceberRepository.ContasReceber(clienteId));

                return Ok(info);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
