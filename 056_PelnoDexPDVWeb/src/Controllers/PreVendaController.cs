/*
 * Serves pre-sale data over two POST endpoints that follow the same steps: call ValidateResquest,
 * query the repositories, wrap the result in Ok, and turn any exception into a 500 response.
 * PreVendasDto filters pre-sales by the request's ids and date range, and loads their items and
 * billings only when rows come back. PreVendas builds an ordered list of CSV results for the
 * pre-sales named in the request, then adds client and product CSVs for the ids those pre-sales
 * reference.
 */
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/preVenda")]
    public class PreVendaController : BaseApiController
    {
        private readonly IPreVendaRepository _preVendaRepository;
        private readonly IClienteRepository _clienteRepository;
        private readonly IProdutoRepository _produtoRepository;

        public PreVendaController(
            IDbContext dbContext,
            IPreVendaRepository preVendaRepository,
            IClienteRepository clienteRepository,
            IProdutoRepository produtoRepository)
        {
            DbContext = dbContext;
            _preVendaRepository = preVendaRepository;
            _clienteRepository = clienteRepository;
            _produtoRepository = produtoRepository;
        }

        [Route("preVendasDtos")]
        [HttpPost]
        public IHttpActionResult PreVendasDto([FromBody] ObterPreVendasDtosRequest obterPreVendas)
        {
            try
            {
                // Validation runs before any query, so if it throws, the catch answers 500 and no
                // repository call is made.
                ValidateResquest(DbContext, _preVendaRepository);

                var result = new ObterPreVendasDtosResponse();
                var preVendas = _preVendaRepository.PreVendasDto(
                    obterPreVendas.PreVendaId, 
                    obterPreVendas.VendedorId, 
                    obterPreVendas.ClienteId,
                    obterPreVendas.DataInicial,
                    obterPreVendas.DataFinal);

                // With no matching pre-sales, the response is returned without item or billing
                // lookups, and its three lists keep whatever the response constructor set.
                if (preVendas.Count > 0)
                {
                    // Duplicate ids are dropped before the child lookups, so each pre-sale is
                    // asked for once. For example, rows with ids 5, 5 and 7 give [5, 7].
                    var preVendaIds = preVendas.Select(preVenda => preVenda.Id).Distinct().ToArray();
                    result.PreVendas = preVendas;
                    result.PreVendasItens = _preVendaRepository.PreVendasItensDto(preVendaIds);
                    result.PreVendasFaturamentos = _preVendaRepository.PreVendasFaturamentosDto(preVendaIds);
                }                

                return Ok(result);
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("preVendas")]
        [HttpPost]
        public IHttpActionResult PreVendas([FromBody] ObterPreVendasRequest obterPreVendas)
        {
            try
            {
                ValidateResquest(DbContext, _preVendaRepository);

                var preVendas = obterPreVendas.PreVendas;

                // The list keeps a fixed order: pre-sales, items, billings, then installments,
                // clients and products. Each of the last three is appended only when its check
                // passes.
                var csvResults = new List<CsvResult>
                {
                    _preVendaRepository.PreVendasCsv(preVendas),
                    _preVendaRepository.PreVendasItensCsv(preVendas),
                    _preVendaRepository.PreVendasFaturamentosCsv(preVendas)                    
                };

                if (obterPreVendas.IsExportarFaturamentoParcela)
                {
                    csvResults.Add(_preVendaRepository.PreVendasFaturamentosParcelasCsv(preVendas));
                }


                // Only clients referenced by the given pre-sales are exported. A null or empty id
                // list skips both the repository configuration and the CSV query.
                var clienteIds = _preVendaRepository.ClienteIds(preVendas);
                if (clienteIds != null && clienteIds.Count > 0)
                {
                    // The client repository is configured from the pre-sale repository before
                    // ClientesCsv runs, and the product branch below uses the same order.
                    _clienteRepository.ConfigureFromRepository(_preVendaRepository);
                    csvResults.Add(_clienteRepository.ClientesCsv(clienteIds));
                }

                var produtoIds = _preVendaRepository.ProdutoIds(preVendas);
                if (produtoIds != null && produtoIds.Count > 0)
                {
                    _produtoRepository.ConfigureFromRepository(_preVendaRepository);
                    csvResults.Add(_produtoRepository.ProdutosCsv(obterPreVendas.TabelaPrecoId, produtoIds));
                }
                
                return Ok(csvResults);
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
