/*
 * Offers two lookup endpoints: one by CPF with an extra data argument, and one by CNPJ. Each calls
 * ValidarRequest with the matching service type and strips symbols from the document number. It
 * then queries through PessoaServiceUtils and returns the result through JsonResult. Any
 * exception, including one from validation, becomes a result with Status false and the exception
 * message in Erro, so callers get the same result type on failure.
 */
using PelnoDex.Business.Services.Pessoa.Enum;
using PelnoDex.Business.Services.Pessoa.Results;
using Veltatec.Base.Utils;
using PelnoDex.Web.Util.Services.Pessoa;
using System;
using System.Web.Mvc;
using FromUriAttribute = System.Web.Http.FromUriAttribute;
using HttpGetAttribute = System.Web.Mvc.HttpGetAttribute;
using RoutePrefixAttribute = System.Web.Mvc.RoutePrefixAttribute;
using RouteAttribute = System.Web.Mvc.RouteAttribute;
using PelnoDex.Web.Controllers.Generic;

namespace PelnoDex.Web.Controllers.Services.Pessoa
{
    /// <summary>
    /// The prefix and routes give the paths Services/Pessoa/Cpf and Services/Pessoa/Cnpj.
    /// </summary>
    [RoutePrefix("Services")]
    [Route("{action=Pessoa}")]
    public class PessoaServiceController : ServiceController
    {
        [Route("Pessoa/Cpf")]
        public ActionResult Cpf(string cpf, string data)
        {
            PessoaFisicaServiceResult result;

            try
            {
                this.ValidarRequest(ServiceTipoEnum.ConsultaCpf);

                result = PessoaServiceUtils.ConsultarCpf(cpf.RemoveSimbols(), data, true);
            }
            catch (Exception ex)
            {
                result = new PessoaFisicaServiceResult
                {
                    Status = false,
                    Erro = ex.Message
                };
            }

            return this.JsonResult(result);
        }

        [Route("Pessoa/Cnpj")]
        public ActionResult Cnpj(string cnpj)
        {
            PessoaJuridicaServiceResult result;

            try
            {
                this.ValidarRequest(ServiceTipoEnum.ConsultaCnpj);

                result = PessoaServiceUtils.ConsultarCnpj(cnpj.RemoveSimbols(), true);
            }
            catch (Exception ex)
            {
                result = new PessoaJuridicaServiceResult
                {
                    Status = false,
                    Erro = ex.Message
                };
            }

            return this.JsonResult(result);
        }
    }
}
