/*
 * Reads the DesfazerCancelamento user preference for one company and user from the user parameter
 * cache and converts it to a bool.
 */
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Core;

namespace PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal
{
	public static class PreferenciaUsuarioNotaFiscalBusiness
	{
		/// <summary>
		/// Passes no em, so the cache must already be loaded or GetParametroConfig throws.
		/// </summary>
		public static bool DesfazerCancelamento(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "DesfazerCancelamento";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}
	}
}
