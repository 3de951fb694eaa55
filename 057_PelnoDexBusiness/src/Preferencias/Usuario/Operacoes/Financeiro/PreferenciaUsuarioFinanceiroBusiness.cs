/*
 * Answers the financial screens' per-user preference questions for one company and user. Each
 * method reads a fixed key string through PreferenciaUsuarioBusiness.GetParametroConfig. It then
 * either converts the stored string with ToBoolean or treats it as the primary key of a register,
 * treasury or bank account entity and loads that entity. Methods that call GetParametroConfig
 * without an em rely on the user parameter cache being loaded. Those that pass one let it read the
 * database when the cache is empty. Several keys come as a pair, where the em-less overload opens
 * a PelnoDexEntity entity manager, delegates to the other and disposes the manager.
 */
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Core;

namespace PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro
{
	public static class PreferenciaUsuarioFinanceiroBusiness
	{
		/// <summary>
		/// No em is passed here, so GetParametroConfig reads only the in-memory user parameter
		/// cache and throws if that cache has not been loaded.
		/// </summary>
		public static bool IsDocumentoRecebimento(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "DocumentoRecebimento";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsBoletoRemessa(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "BoletoRemessa";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsBoletoRetorno(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "BoletoRetorno";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsBoletoImprimir(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "BoletoImprimir";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsIncluirContasReceber(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "IncluirContasReceber";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsEditarContasReceber(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "EditarContasReceber";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsIncluirSPC(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "IncluirSPC";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsRealizarTransferenciaFinanceira(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "RealizarTransferenciaFinanceira";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsTodasRegistradoras(EmpresaVO empresa, UsuarioVO usuario)
		{
			// Unlike most keys in this class, this one keeps the Is prefix. The string must match
			// the stored parameter key exactly, so it cannot be renamed to match the others
			// without also changing the stored data.
			var key = "IsTodasRegistradoras";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		/// <summary>
		/// Opens a PelnoDexEntity entity manager just for this lookup, and the using block disposes
		/// it after the register has been loaded. A caller that already holds a manager should use
		/// the overload that takes one.
		/// </summary>
		public static FinanceiroRegistradoraVO GetRegistradoraPadrao(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return GetRegistradoraPadrao(em, empresa, usuario);
			}
		}

		public static FinanceiroRegistradoraVO GetRegistradoraPadrao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "RegistradoraPadrao";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			// The stored value is treated as a primary key. The entity overload of
			// SetParametroConfig stores entity.PrimaryKey, and this call resolves that string back
			// into a FinanceiroRegistradoraVO through the same em.
			FinanceiroRegistradoraVO financeiroRegistradora = EntityUtils.GetEntityByKeys<FinanceiroRegistradoraVO>(em, value);

			return financeiroRegistradora;
		}

		/// <summary>
		/// IsTodasTesourarias and GetTesourariaPadrao read separate keys. This method yields only
		/// the stored flag and does not look at whether a default treasury has been set.
		/// </summary>
		public static bool IsTodasTesourarias(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "IsTodasTesourarias";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static FinanceiroTesourariaVO GetTesourariaPadrao(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return GetTesourariaPadrao(em, empresa, usuario);
			}
		}

		public static FinanceiroTesourariaVO GetTesourariaPadrao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "TesourariaPadrao";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			// This lookup goes through the overload that takes an instance, and the entity it
			// returns replaces the empty one created on this line.
			FinanceiroTesourariaVO financeiroTesouraria = new FinanceiroTesourariaVO();
			financeiroTesouraria = EntityUtils.GetEntityByKeys(em, financeiroTesouraria, value);

			return financeiroTesouraria;
		}

		public static bool IsTodasContasBancarias(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "IsTodasContasBancarias";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		/// <summary>
		/// Unlike the register and treasury lookups, this one has no em overload. Both the
		/// preference read and GetEntityByKeys run without an entity manager, so the cache must be
		/// loaded.
		/// </summary>
		public static FinanceiroContaBancariaVO GetContaBancariaPadrao(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "ContaBancariaPadrao";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			FinanceiroContaBancariaVO financeiroContaBancaria = new FinanceiroContaBancariaVO();
			financeiroContaBancaria = EntityUtils.GetEntityByKeys(financeiroContaBancaria, value);

			return financeiroContaBancaria;
		}

		public static bool IsCancelarContasReceber(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "CancelarContasReceber";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsCancelarRecebimento(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "CancelarRecebimento";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsFiltroClienteObrigatorio(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "FiltroClienteObrigatorio";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		public static bool IsMostrarTotaisContasReceber(EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "MostrarTotaisContasReceber";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);

			return value.ToBoolean();
		}

		/// <summary>
		/// Only an em overload exists for this key, so callers must supply an entity manager. If
		/// the cache is already loaded, GetParametroConfig ignores that manager.
		/// </summary>
		public static bool IsCancelarRecebimentoOutraData(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "IsCancelarRecebimentoOutraData";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		/// <summary>
		/// This wrapper and the ones below share one pattern: open a manager, call the em overload,
		/// and dispose the manager when the using block ends, even if an exception is thrown.
		/// </summary>
		public static bool IsAlterarDataRecebimento(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsAlterarDataRecebimento(em, empresa, usuario);
			}
		}

		/// <summary>
		/// While the cache is empty, this reads the user's config row for AlterarDataRecebimento
		/// and falls back to the parameter's DefaultValue when no row exists.
		/// </summary>
		public static bool IsAlterarDataRecebimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "AlterarDataRecebimento";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		public static bool IsEscolherDataTransferencia(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsEscolherDataTransferencia(em, empresa, usuario);
			}
		}

		public static bool IsEscolherDataTransferencia(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "EscolherDataTransferencia";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		public static bool IsEditarExcluirDevolucoesCheque(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsEditarExcluirDevolucoesCheque(em, empresa, usuario);
			}
		}

		public static bool IsEditarExcluirDevolucoesCheque(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			// One key covers both editing and deleting, so a single stored value answers both
			// questions for returned cheques.
			var key = "EditarExcluirDevolucoesCheque";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		public static bool IsEditarTesourariaNaMovimentacao(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsEditarTesourariaNaMovimentacao(em, empresa, usuario);
			}
		}

		public static bool IsEditarTesourariaNaMovimentacao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "EditarTesourariaNaMovimentacao";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		public static bool IsPedirSupervisorInclusaoRegistradora(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsPedirSupervisorInclusaoRegistradora(em, empresa, usuario);
			}
		}

		/// <summary>
		/// Only reports the stored flag; nothing here asks for or checks a supervisor.
		/// </summary>
		public static bool IsPedirSupervisorInclusaoRegistradora(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "PedirSupervisorInclusaoRegistradora";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}

		public static bool IsMostrarTotaisDeTodasContasReceber(EmpresaVO empresa, UsuarioVO usuario)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
			{
				return IsMostrarTotaisDeTodasContasReceber(em, empresa, usuario);
			}
		}

		/// <summary>
		/// Shares the MostrarTotais prefix with IsMostrarTotaisContasReceber but reads its own key,
		/// MostrarTotaisDeTodasContasReceber, so the two settings are independent.
		/// </summary>
		public static bool IsMostrarTotaisDeTodasContasReceber(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
		{
			var key = "MostrarTotaisDeTodasContasReceber";
			string value = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

			return value.ToBoolean();
		}
	}
}
