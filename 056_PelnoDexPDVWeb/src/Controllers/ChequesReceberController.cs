/*
 * Answers GET api/chequesReceber/checarSeContemChequeDevolvido/{cpfCnpj}. It validates the request
 * and returns the repository's answer for that document number as 200; failures become 500.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/chequesReceber")]
    public class ChequesReceberController : BaseApiController
    {
        private readonly IChequesReceberRepository _chequeReceberRepository ;
        public ChequesReceberController(DbContext dbContext, IChequesReceberRepository chequeReceberRepository)
        {
            DbContext = dbContext;
            _chequeReceberRepository = chequeReceberRepository;
        }
        
        /// <summary>
        /// The cpfCnpj segment has no route constraint, so any text reaches the repository
        /// unchanged. A raw slash inside the value would split it into extra segments, and the
        /// request would not match this route.
        /// </summary>
        [Route("checarSeContemChequeDevolvido/{cpfCnpj}")]
        [HttpGet]
        public IHttpActionResult ChecarSeContemChequeDevolvido(string cpfCnpj)
        {
            try
            {
                ValidateResquest(DbContext, _chequeReceberRepository);

                var result = _chequeReceberRepository.ChecarSeContemChequeDevolvido(cpfCnpj);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
