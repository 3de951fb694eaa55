/*
 * Reads the UsaQualquerCredenciado user preference for one company and user through
 * PreferenciaUsuarioBusiness.GetParametroConfig and converts the stored string into a bool with
 * ToBoolean.
 */
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Usuario;

namespace PelnoDex.Business.Preferencias.Usuario.Operacoes.CentralCredito
{
	public static class PreferenciaUsuarioCentralCreditoBusiness
	{
		public static bool IsUsaQualquerCredenciado(EmpresaVO empresa, UsuarioVO usuario, IEntityManager em = null)
		{
			var key = "UsaQualquerCredenciado";
			// Both branches end in the same four-argument GetParametroConfig, because the
			// three-argument overload forwards null for em. With no em, the user parameter cache
			// must already be loaded.
			string value = em == null ? PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key) : PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}
	}
}
