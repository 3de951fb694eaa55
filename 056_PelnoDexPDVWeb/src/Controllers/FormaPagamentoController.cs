/*
 * Provides two read-only GET endpoints under api/formaPagamento, meiosPagamentos and
 * formasPagamentos. Each validates the request against the same payment repository and returns the
 * result of one repository call as 200. An error in either action surfaces as a 500 response
 * carrying the exception.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/formaPagamento")]
    public class FormaPagamentoController : BaseApiController
    {
        private readonly IFormaPagamentoRepository _formaPagamentoRepository;
        public FormaPagamentoController(DbContext dbContext, IFormaPagamentoRepository formaPagamentoRepository)
        {
            DbContext = dbContext;
            _formaPagamentoRepository = formaPagamentoRepository;
        }
        
        /// <summary>
        /// Calls MeiosPagamentosCsv; the action below differs only in calling FormasPagamentosCsv.
        /// </summary>
        [Route("meiosPagamentos")]
        [HttpGet]
        public IHttpActionResult MeiosPagamentos()
        {
            try
            {
                // Validation comes before the query in both actions. If the check throws, the
                // query is skipped and a 500 is returned.
                ValidateResquest(DbContext, _formaPagamentoRepository);
                return Ok(_formaPagamentoRepository.MeiosPagamentosCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [Route("formasPagamentos")]
        [HttpGet]
        public IHttpActionResult FormasPagamentos()
        {
            try
            {
                ValidateResquest(DbContext, _formaPagamentoRepository);
                return Ok(_formaPagamentoRepository.FormasPagamentosCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
