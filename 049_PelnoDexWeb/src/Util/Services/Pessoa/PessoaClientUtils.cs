/*
 * Queries a remote person service for an individual by CPF and birth date, or for a company by
 * CNPJ. Each public method checks that the base URL is configured and that the number validates,
 * fills the URL template with the number stripped of symbols, and sends an empty-bodied POST with
 * a token tied to the given company. A result whose Status is false becomes an
 * InvalidOperationException carrying the service's error text or a default hint.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Util.Services.Pessoa
{
    public static class PessoaClientUtils
    {
        /// <summary>
        /// Read once when the class is first used; the templates below double their braces so that
        /// {0} and {1} stay as placeholders for string.Format.
        /// </summary>
        private static readonly string UrlBase = WebConfigUtils.PessoaServiceURL;
        private static readonly string UrlCpf = $"{UrlBase}/cpf?cpf={{0}}&data={{1}}";
        private static readonly string UrlCnpj = $"{UrlBase}/cnpj?cnpj={{0}}";

        private static void CheckService()
        {
            if (StringUtils.IsEmpty(UrlBase))
            {
                throw new InvalidOperationException("Endereço do Serviço não configurado.");
            }
        }

        /// <summary>
        /// HttpWebRequest.GetResponse throws a WebException for error statuses, so only successful
        /// responses reach the JSON parsing.
        /// </summary>
        private static T ExecPost<T>(string requestUriString, EmpresaVO empresa)
        {
            var httpRequest = (HttpWebRequest) WebRequest.Create(requestUriString);
            httpRequest.Method = "POST";
            httpRequest.Headers.Add("Token", GetToken(empresa));
            httpRequest.ContentLength = 0;
            var httpResponse = (HttpWebResponse) httpRequest.GetResponse();
            using (var reader = new StreamReader(httpResponse.GetResponseStream()))
            {
                var responseText = reader.ReadToEnd();
                return JsonSerializer.ToObject<T>(responseText);
            }
        }
        
        
        public static PessoaFisicaServiceResult ConsultarCpf(string cpf, DateTime nascimento, EmpresaVO empresa)
        {
            CheckService();
            if (!ValidatorHelper.ValidarCpf(cpf))
            {
                throw new InvalidOperationException("CPF Inválido.");
            }

            // The birth date is sent as day/month/year, e.g. 5 March 1990 becomes 05/03/1990.
            var ret = ExecPost<PessoaFisicaServiceResult>(
                string.Format(UrlCpf, StringUtils.RemoveSimbols(cpf), nascimento.ToString("dd/MM/yyyy")), empresa);
            if (ret.Status)
            {
                return ret;
            }

            throw new InvalidOperationException($"Erro ao consultar CPF: {(StringUtils.IsEmpty(ret.Erro) ? "Verifique o CPF digitado." : ret.Erro)}");
        }

        public static PessoaJuridicaServiceResult ConsultarCnpj(string cnpj, EmpresaVO empresa)
        {
            CheckService();
            if (!ValidatorHelper.ValidarCnpjCpf(cnpj))
            {
                throw new InvalidOperationException("CNPJ Inválido.");
            }
            
            var ret = ExecPost<PessoaJuridicaServiceResult>(
                string.Format(UrlCnpj, StringUtils.RemoveSimbols(cnpj)), empresa);
            if (ret.Status)
            {
                return ret;
            }

            throw new InvalidOperationException($"Erro ao consultar CNPJ: {(StringUtils.IsEmpty(ret.Erro) ? "Verifique o CNPJ digitado." : ret.Erro)}");
        }
        
        
        /// <summary>
        /// If the company's CpfCnpj was not loaded, the company is fetched again by Id with only
        /// that path selected. The token is the encrypted text of the service password and the
        /// company's CpfCnpj joined by a pipe.
        /// </summary>
        private static string GetToken(EmpresaVO empresa)
        {
            if (string.IsNullOrEmpty(empresa.PessoaJuridica?.Pessoa?.CpfCnpj))
            {
                var empresaVO = new EmpresaVO();
                empresa = EntityUtils.GetEntityByCriteria<EmpresaVO>(empresaVO,
                    ExpressionList.New(() => empresaVO.PessoaJuridica.Pessoa.CpfCnpj),
                    DetachedCriteria.New(() => empresaVO.Id == empresa.Id));
            }

            return EncryptUtils.Encrypt($"{UsuarioBusiness.GetVeltatecPassword()}|{empresa.PessoaJuridica.Pessoa.CpfCnpj}");
        }
        
    }
}
