/*
 * Answers GET api/liberacaoSistema/checarLiberacao with the repository's release check. The
 * configuration, authentication and invalid-operation exceptions become 500 responses. Any other
 * exception becomes a 200 whose body is a NaoLiberado response built from the exception message,
 * and that message is logged through a lazily created static logger.
 */
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Exceptions;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Utils;
using PelnoDex.Web.MVC.Controllers;
using log4net;
using System;
using System.Reflection;
using System.Web.Http;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;

namespace PelnoDex.PDV.Web.Controllers
{
    [RoutePrefix("api/liberacaoSistema")]
    public class LiberacaoSistemaController : BaseApiController
    {
        private readonly ILiberacaoSistemaRepository _liberacaoSistemaRepository;
        public LiberacaoSistemaController(DbContext dbContext, ILiberacaoSistemaRepository liberacaoSistemaRepository)
        {
            DbContext = dbContext;
            _liberacaoSistemaRepository = liberacaoSistemaRepository;
        }

        private static ILog _logger;
        /// <summary>
        /// Creates the logger on the first call and reuses it after that.
        /// MethodBase.GetCurrentMethod() supplies this GetLogger method's metadata to LoggerUtils.
        /// </summary>
        private static ILog GetLogger()
        {
            return _logger ??(_logger = LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()));
        }
        
        [Route("checarLiberacao")]
        [HttpGet]
        public IHttpActionResult ChecarLiberacao()
        {
            try
            {
                ValidateResquest(DbContext, _liberacaoSistemaRepository);
                var result = _liberacaoSistemaRepository.ChecarLiberacao();
                return Ok(result);
            }
            catch (InvalidConfigurationException ex)
            {
                return InternalServerError(ex);
            }
            catch (InvalidAuthenticatedException ex)
            {
                return InternalServerError(ex);
            }
            catch (InvalidOperationException ex)
            {
                return InternalServerError(ex);
            }
            catch (Exception ex)
            {
                // An unexpected error therefore yields HTTP 200 with a NaoLiberado body whose
                // message is ex.Message, so the outcome has to be read from the body, not the
                // status code. The second argument is null.
                var result = LiberacaoSistemaDtoResponse.NaoLiberado(ex.Message, null);
                LoggerUtils.LogError(GetLogger(), result.Mensagem);
                return Ok(result);
            }
        }
    }
}
