/*
 * Answers two pre-sale requests from the web PDV for one company, each returning a WsResult
 * instead of letting exceptions escape. The cancel check loads the requested pre-sales and stops
 * at the first whose state is not Pendente, turning that into an invalid result with a message;
 * other errors go through ResultComErro. The return-to-counter operation runs in one
 * entity-manager transaction: it loads the pre-sale with selected fields, requires it to exist and
 * be Pendente, passes it to PreVendaBusiness.RetornarPreVenda, then commits.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using log4net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;

namespace PelnoDex.PDV.Web.Importer
{
	public partial class PelnoDexImporter : Importer
	{
		public override WsResult ChecarSePodeCancelarPreVendas(int empresaId, double[] preVendaIds)
		{
			var result = new WsResult();
			try
			{
				var preVendas = PelnoDexIntegratorBusiness.GetAllPreVendasNaoPendentes(preVendaIds, empresaId, null);
				foreach (var preVenda in preVendas)
				{
					// If no pre-sales come back, the loop does nothing and the result is still
					// true.
					if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
						throw new InvalidOperationException(String.Format("A pré-venda '{0}' encontra-se {1} no Sistema Gestor.{2}Não é possível cancelar.", preVenda.Id,
																 EnumUtils.Description(preVenda.Estado), NewLine(1)));
				}
				result.Result = true;
			}
			catch (InvalidOperationException invalidOpExc)
			{
				// A pre-sale in the wrong state yields an invalid result carrying the message, not
				// an error result.
				result.Invalid(invalidOpExc);
			}
			catch (Exception exc)
			{
				return ResultComErro("ChecarSePodeCancelarPreVendas", exc);
			}
			return result;
		}

		public override WsResult RetornarPreVendaParaBalcao(int empresaId, double preVendaId, double operadorId)
		{
			try
			{
				using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				{
					try
					{
						manager.BeginTransaction();



						PreVendaVO preVenda = new PreVendaVO();

						// The lambdas name the pre-sale properties passed to GetPreVenda and refer
						// to the variable declared just above.
						preVenda = PelnoDexIntegratorBusiness.GetPreVenda(manager, preVendaId, empresaId, ExpressionList.New(
							() => preVenda.Id,
							() => preVenda.Empresa.Id,
							() => preVenda.Estado,
							() => preVenda.Atendimento.Id,
							() => preVenda.Atendimento.Empresa.Id,
							() => preVenda.Atendimento.Cliente.Id,
							() => preVenda.Atendimento.Vendedor.Id,
							() => preVenda.Atendimento.Tipo
						));

						if (preVenda == null)
							throw new InvalidOperationException(String.Format("Pré-Venda '{0}' inválida no Sistema Gestor.", preVendaId));

						if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
							throw new InvalidOperationException(String.Format("Pré-Venda '{0}' não está pendente para ser retornada ao balcão.", preVendaId));

						EmpresaVO empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
						UsuarioVO usuario = PelnoDexIntegratorBusiness.NewUsuarioLoaded(operadorId);

						PreVendaBusiness.RetornarPreVenda(manager, preVenda, usuario, empresa);

						manager.CommitTransaction();
					}
					catch
					{
						// Any failure, including the validation exceptions above, rolls back and
						// is rethrown, so the outer catch reports it through ResultComErro rather
						// than as an invalid result.
						manager.RollbackTransaction();
						throw;
					}
				}
				// Reached only after the commit succeeded.
				WsResult result = new WsResult();
				return result;
			}
			catch(Exception exc)
			{
				return ResultComErro("RetornarPreVendaParaBalcao", exc);
			}
		}
	}
}
