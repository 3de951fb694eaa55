/*
 * Maps developer-area permissions and the user's default project to user preference values. The
 * permissions cover change requests, tasks, releases and attachments. The boolean methods each
 * read one fixed key, equal to the method name without Is, through
 * PreferenciaUsuarioBusiness.GetParametroConfig, without an entity manager. They convert the
 * result with ConvertibleUtils.ToBoolean, reached through the EU namespace alias. GetProjetoPadrao
 * instead treats the stored value as a project key and loads the matching ProjetoVO.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework;
using EU = Veltatec.Base.Utils;


namespace PelnoDex.Business.Preferencias.Usuario.Dev
{
	public static class PreferenciaUsuarioDeveloperBusiness
	{
		/// <summary>
		/// Including, editing, serving and authorizing a change request are four independent keys.
		/// The code does not derive any one of them from another.
		/// </summary>
		public static System.Boolean IsIncluirSolicitacaoMudanca(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "IncluirSolicitacaoMudanca";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static bool IsEditarSolicitacaoMudanca(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "EditarSolicitacaoMudanca";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsAtenderSolicitacaoMudanca(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "AtenderSolicitacaoMudanca";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		/// <summary>
		/// Attaching files is checked per area. This key covers change requests, and
		/// AnexarArquivoTarefa below covers tasks.
		/// </summary>
		public static bool IsAnexarArquivoSolicitacaoMudanca(EmpresaVO empresa, UsuarioVO usuario)
		{

			System.String key = "AnexarArquivoSolicitacaoMudanca";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsIncluirTarefa(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "IncluirTarefa";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		public static System.Boolean IsEditarTarefa(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "EditarTarefa";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		/// <summary>
		/// Reads ReleaseTarefa, which is separate from the release keys checked in the Calsalio
		/// preferences.
		/// </summary>
		public static System.Boolean IsReleaseTarefa(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "ReleaseTarefa";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);
		}


		public static System.Boolean IsAnexarArquivoTarefa(EmpresaVO empresa, UsuarioVO usuario)
		{

			System.String key = "AnexarArquivoTarefa";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}

		/// <summary>
		/// Authorizing is its own key, read apart from AtenderSolicitacaoMudanca.
		/// </summary>
		public static System.Boolean IsAutorizarSolicitacaoMudanca(EmpresaVO empresa, UsuarioVO usuario)
		{
			System.String key = "AutorizarSolicitacaoMudanca";
			var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
			return EU.ConvertibleUtils.ToBoolean(parametro);

		}


        /// <summary>
        /// Returns the project whose key is stored under ProjetoPadrao. The empty ProjetoVO tells
        /// GetEntityByKeys the entity type and is replaced by the loaded entity. Unlike the comanda
        /// printer lookup, no column list or entity manager is passed here.
        /// </summary>
        public static ProjetoVO GetProjetoPadrao(EmpresaVO empresa, UsuarioVO usuario)
        {
            var key = "ProjetoPadrao";
            var projeto = new ProjetoVO();
            
            var idProjeto = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            projeto = EntityUtils.GetEntityByKeys<ProjetoVO>(projeto, idProjeto);
			return projeto;
        }
	}

}
