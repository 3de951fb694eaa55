/*
 * Returns promotion data as a list of CSV results from two separate sets of repository methods,
 * one used by Promocoes and one by PromocoesScanntech. Each action validates first and then
 * fetches its main promotion CSV. The two dependent CSVs are appended after it only when its Count
 * is above zero; otherwise an empty list is returned.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/promocao")]
    public class PromocaoController : BaseApiController
    {
        private readonly IPromocaoRepository _promocaoRepository;

        public PromocaoController(
            DbContext dbContext,
            IPromocaoRepository promocaoRepository)
        {
            DbContext = dbContext;
            _promocaoRepository = promocaoRepository;
        }

        [Route("promocoes")]
        [HttpGet]
        public IHttpActionResult Promocoes()
        {
            try
            {
                ValidateResquest(DbContext, _promocaoRepository);
                var list = new List<CsvResult>();
                var promocoes = _promocaoRepository.PromocoesCsv();
                // Checking Count first keeps the product and plan queries from running when there
                // are no promotions. The client still receives a list, which is empty in that
                // case.
                if (promocoes.Count > 0)
                {
                    list.Add(promocoes);
                    list.Add(_promocaoRepository.PromocoesProdutosCsv());
                    list.Add(_promocaoRepository.PromocoesPlanosCsv());
                }

                return Ok(list);
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }

        [Route("promocoesScanntech")]
        [HttpGet]
        public IHttpActionResult PromocoesScanntech()
        {
            try
            {
                ValidateResquest(DbContext, _promocaoRepository);
                var list = new List<CsvResult>();

                var promocoes = _promocaoRepository.PromocoesScanntechCsv();
                // This uses the same rule as Promocoes. When the main CSV has no rows, the items
                // and products CSVs are not fetched and an empty list is returned.
                if (promocoes.Count > 0)
                {
                    list.Add(promocoes);
                    list.Add(_promocaoRepository.PromocoesScanntechItensCsv());
                    list.Add(_promocaoRepository.PromocoesScanntechProdutosCsv());
                }

                return Ok(list);
            }
            catch (Exception e)
            {
                return InternalServerError(e);
            }
        }
    }
}
