/*
 * Looks up a CEP, a CPF or a CNPJ on the HubDev API and returns the parsed XML result. Each public
 * method builds a resource path from the input and fetches it through
 * HubDevHttpClientUtils.GetXmlAsync. All three then pass the result to one shared check, which
 * throws if the lookup failed.
 */
using System;
using System.Threading.Tasks;
using Veltatec.Api.HubDev.Client.Results.Cep;
using Veltatec.Api.HubDev.Client.Results.Cpf;
using Veltatec.Api.HubDev.Client.Results.Cnpj;
using Veltatec.Api.HubDev.Client.Results.Contracts;
using Veltatec.Base.Utils;

namespace Veltatec.Api.HubDev.Client.Helpers
{
	public static class ConsultaHelper
	{
		public static async Task<ConsultaCepResult> ConsultarCep(string cep)
		{
			string resource = $"cep/{cep.OnlyNumericChars()}";
			ConsultaCepResult consulta = await HubDevHttpClientUtils.GetXmlAsync<ConsultaCepResult>(resource);
			ValidarConsultaResult(consulta, $"CEP '{cep}' inválido.");
			return consulta;
		}

		public static async Task<ConsultaCpfResult> ConsultarCpf(string cpf, DateTime dataNascimento)
		{
			// The CPF and the birth date are joined with no separator. A birth date of 5 March
			// 1990 adds 05031990 after the CPF part.
			string resource = $"cpf/{cpf.OnlyNumericChars()}{dataNascimento.FormatDate("ddMMyyyy")}";
			ConsultaCpfResult consulta = await HubDevHttpClientUtils.GetXmlAsync<ConsultaCpfResult>(resource);
			ValidarConsultaResult(consulta, $"CPF '{cpf}' inválido.");
			return consulta;
		}

		public static async Task<ConsultaCnpjResult> ConsultarCnpj(string cnpj)
		{
			string resource = $"cnpj/{cnpj.OnlyNumericChars()}";
			ConsultaCnpjResult consulta = await HubDevHttpClientUtils.GetXmlAsync<ConsultaCnpjResult>(resource);
			ValidarConsultaResult(consulta, $"CNPJ '{cnpj}' inválido.");
			return consulta;
		}
		

		private static void ValidarConsultaResult<T>(IConsultaResult<T> consulta, string msg)
		{
			// A null result comes from GetXmlAsync when the request fails. Status must be exactly
			// "OK", and the comparison is case-sensitive. The message shows the caller's original
			// input, not the stripped form sent in the path.
			if (consulta is null || consulta.Status != "OK" || consulta.Result is null)
			{
				throw new InvalidOperationException(msg);
			}
		}
	}
}
