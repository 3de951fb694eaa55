/*
 * Offers GET api/contaBancaria/contasBancarias. The action validates the request with the context
 * and the account repository, then returns the repository's ContasBancariasCsv result as 200, or a
 * 500 carrying any exception raised along the way.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.Web.MVC.Controllers;
using System;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/contaBancaria")]
    public class ContaBancariaController : BaseApiController
    {
        private readonly IContaBancariaRepository _contaBancariaRepository;

        /// <summary>
        /// Both dependencies arrive through the constructor. DbContext is stored on the inherited
        /// property that ValidateResquest later receives.
        /// </summary>
        public ContaBancariaController(DbContext dbContext, IContaBancariaRepository contaBancariaRepository)
        {
            DbContext = dbContext;
            _contaBancariaRepository = contaBancariaRepository;
        }
        
        [Route("contasBancarias")]
        [HttpGet]
        public IHttpActionResult ContasBancarias()
        {
            try
            {
                ValidateResquest(DbContext, _contaBancariaRepository);
                return Ok(_contaBancariaRepository.ContasBancariasCsv());
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
