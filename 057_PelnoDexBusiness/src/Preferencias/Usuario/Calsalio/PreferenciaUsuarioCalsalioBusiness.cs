/*
 * Reads four per-user flags from the user preferences, covering Calsalio contracts and releases.
 * Each method passes a fixed key with the company and user to
 * PreferenciaUsuarioBusiness.GetParametroConfig, without an entity manager, and converts the
 * result with ConvertibleUtils.ToBoolean. In this file EU aliases the Veltatec.Base.Utils
 * namespace, which is why calls are written EU.ConvertibleUtils.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using Veltatec.Data.Utils;
using EU = Veltatec.Base.Utils;


namespace PelnoDex.Business.Preferencias.Usuario.Calsalio
{
	public static class PreferenciaUsuarioCalsalioBusiness
	{
		public static System.Boolean IsEnviarContratoCalsalio(EmpresaVO empresa, UsuarioVO usuario)
		{
			// The key is a plain local rather than a const. It is never reassigned, so each method
			// still reads one fixed key.
			System.String key = "EnviarContratoCalsalio";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsAssinarContratoCalsalio(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "AssinarContratoCalsalio";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}
		/// <summary>
		/// Including and editing a release are separate keys, so a user may hold one without the
		/// other.
		/// </summary>
		public static System.Boolean IsIncluirRelease(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "IncluirRelease";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsEditarRelease(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "EditarRelease";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}
	}
}
