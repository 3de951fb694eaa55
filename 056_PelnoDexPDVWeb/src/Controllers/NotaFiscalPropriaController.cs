/*
 * Exposes two GET queries under api/notaFiscalPropria, each of which validates the request first.
 * ultimoNumero takes a modelo and a serie from the path and returns the repository's UltimoNumero
 * for them. nfesPendentes takes a modelo and returns NFesPendentes. Any exception becomes a 500
 * response.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/notaFiscalPropria")]
    public class NotaFiscalPropriaController : BaseApiController
    {
        private readonly INotaFiscalPropriaRepository _notaFiscalPropriaRepository;
        public NotaFiscalPropriaController(DbContext dbContext, INotaFiscalPropriaRepository notaFiscalPropriaRepository)
            
        {
            DbContext = dbContext;
            _notaFiscalPropriaRepository = notaFiscalPropriaRepository;
        }
        
        /// <summary>
        /// Both segments are unconstrained strings. A request to ultimoNumero/x/y passes "x" as
        /// modelo and "y" as serie, with no parsing.
        /// </summary>
        [Route("ultimoNumero/{modelo}/{serie}")]
        [HttpGet]
        public IHttpActionResult UltimoNumero(string modelo, string serie)
        {
            try
            {
                ValidateResquest(DbContext, _notaFiscalPropriaRepository);
                return Ok(_notaFiscalPropriaRepository.UltimoNumero(modelo, serie));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
        
        [Route("nfesPendentes/{modelo}")]
        [HttpGet]
        public IHttpActionResult NFesPendentes(string modelo)
        {
            try
            {
                ValidateResquest(DbContext, _notaFiscalPropriaRepository);
                return Ok(_notaFiscalPropriaRepository.NFesPendentes(modelo));
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
