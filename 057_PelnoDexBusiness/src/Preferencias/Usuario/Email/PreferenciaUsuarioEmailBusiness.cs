/*
 * Reads four per-user options for e-mailing and printing reports, returning each as a bool. Each
 * method passes a fixed key, equal to its name without the Is prefix, to
 * PreferenciaUsuarioBusiness.GetParametroConfig for the company and user. It converts the result
 * with ConvertibleUtils.ToBoolean, reached through the EU namespace alias. No entity manager is
 * passed, and nothing is cached between calls.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using EU = Veltatec.Base.Utils;


namespace PelnoDex.Business.Preferencias.Usuario.Email
{
	public static class PreferenciaUsuarioEmailBusiness
	{
		public static System.Boolean IsEnviarMailPelaImpressaoRelatorio(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "EnviarMailPelaImpressaoRelatorio";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static bool IsEnviarMailParaPessoasDiferentes(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "EnviarMailParaPessoasDiferentes";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		/// <summary>
		/// Printing on the server and opening the browser print dialog automatically are
		/// independent keys. This code does not check one against the other.
		/// </summary>
		public static System.Boolean IsImprimirRelatoriosPeloServidor(EmpresaVO empresa, UsuarioVO usuario)
		{

			System.String key = "ImprimirRelatoriosPeloServidor";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsAbrirTelaImpressaoBrowserAutomaticamente(EmpresaVO empresa, UsuarioVO usuario)
		{

			System.String key = "AbrirTelaImpressaoBrowserAutomaticamente";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);
		}
	}
}
