/*
 * Groups the client lookups under api/cliente. Each action runs ValidateResquest with the shared
 * context and the client repository, returns the result of one repository call as 200, and maps
 * any exception to a 500. Clients can be looked up by numeric id, by a list of ids posted in the
 * body, by CPF/CNPJ, by phone, or by a last-update timestamp. Further actions serve addresses,
 * address types, financial data, cheque history and the client image.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Collections.Generic;
using System.Web.Http;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/cliente")]
    public class ClienteController : BaseApiController
    {
        private readonly IClienteRepository _clienteRepository;
        public ClienteController(DbContext dbContext, IClienteRepository clienteRepository)
        {
            DbContext = dbContext;
            _clienteRepository = clienteRepository;
        }

        /// <summary>
        /// The double constraint lets only numeric text match this route, so a non-numeric id never
        /// reaches this action.
        /// </summary>
        [Route("clientePorId/{clienteId:double}")]
        [HttpGet]
        public IHttpActionResult ClientePorId(double clienteId)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.ClienteCsv(clienteId));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// The trailing segment is optional. Omitting it leaves dataHoraUltimaAtualizacao null,
        /// which selects the full listing below.
        /// </summary>
        [Route("clientes/{dataHoraUltimaAtualizacao?}")]
        [HttpGet]
        public IHttpActionResult Clientes(string dataHoraUltimaAtualizacao = null)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);

                // Null and empty both lead to the full load. Otherwise the text is read in the
                // yyyyMMddHHmmss layout (four-digit year, then two digits each for month, day,
                // hour, minute and second), and the result goes to ClientesAlteradosCsv. Any
                // exception thrown by the conversion also ends as a 500.
                if (!string.IsNullOrEmpty(dataHoraUltimaAtualizacao))
                    return Ok(_clienteRepository.ClientesAlteradosCsv(dataHoraUltimaAtualizacao.ToDateTime("yyyyMMddHHmmss")));

                return Ok(_clienteRepository.ClientesCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// POST lets a list of ids travel in the JSON body, for example [12, 57]. The list goes to
        /// the ClientesCsv overload that takes ids, not the parameterless one used for the full
        /// listing.
        /// </summary>
        [Route("clientesPorIds")]
        [HttpPost]
        public IHttpActionResult ClientesPorIds([FromBody]IList<double> clienteIds)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.ClientesCsv(clienteIds));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Unlike the id routes, the cpfCnpj and fone segments are unconstrained strings. They are
        /// passed to the repository exactly as they arrive in the path.
        /// </summary>
        [Route("clientesPorCpfCnpj/{cpfCnpj}")]
        [HttpGet]
        public IHttpActionResult ClientesPorCpfCnpj(string cpfCnpj)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.ClientesPorCpfCnpjCsv(cpfCnpj));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("clientesPorFone/{fone}")]
        [HttpGet]
        public IHttpActionResult ClientesPorFone(string fone)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.ClientesPorFoneCsv(fone));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Takes the same phone input as ClientesPorFone but calls a different repository method,
        /// CompradoresPorFone.
        /// </summary>
        [Route("compradoresPorFone/{fone}")]
        [HttpGet]
        public IHttpActionResult CompradoresPorFone(string fone)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.CompradoresPorFone(fone));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Like ClientesPorIds, this is a POST with an id list in the body, but the repository's
        /// Financeiros call answers it.
        /// </summary>
        [Route("financeiros")]
        [HttpPost]
        public IHttpActionResult Financeiros([FromBody]IList<double> clienteIds)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.Financeiros(clienteIds));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("historicosChequesPorCpfCnp/{cpfCnpj}")]
        [HttpGet]
        public IHttpActionResult HistoricosChequesPorCpfCnp(string cpfCnpj)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.HistoricosChequesPorCpfCnp(cpfCnpj));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Returns addresses for one numeric client id; EnderecosTipos below takes no id.
        /// </summary>
        [Route("enderecos/{clienteId:double}")]
        [HttpGet]
        public IHttpActionResult Enderecos(double clienteId)
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.Enderecos(clienteId));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("enderecosTipos")]
        [HttpGet]
        public IHttpActionResult EnderecosTipos()
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.EnderecosTipos());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// The checksum segment is optional. When it is absent, the parameter default, an empty
        /// string, is passed to the repository together with the id.
        /// </summary>
        [Route("imagem/{clienteId:double}/{checksum?}")]
        [HttpGet]
        public IHttpActionResult Imagem(double clienteId, string checksum = "")
        {
            try
            {
                ValidateResquest(DbContext, _clienteRepository);
                return Ok(_clienteRepository.Imagem(clienteId, checksum));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
