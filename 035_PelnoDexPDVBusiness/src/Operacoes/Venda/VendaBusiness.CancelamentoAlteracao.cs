/*
 * Handles cancelling and abandoning sales, changing a sale's model, series, number, state and
 * type, confirming that a sale or its cancellation was sent, and recomputing and saving item
 * taxes. Each public method without an IEntityManager opens its own, runs the work in a
 * transaction, commits, and on any exception rolls back and rethrows. Overloads that take an
 * IEntityManager leave transaction control to the caller. Cancel and abandon share one private
 * path that saves an operation record, updates the sale's cancellation columns, then cleans up
 * fuelings, accepted orders, register movements and gourmet service on that same manager, so all
 * of it commits or rolls back together.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Enums;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using Veltatec.Base;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
	public static partial class VendaBusiness
	{
		/// <summary>
		/// Lists the sale item columns, including ICMS, PIS, COFINS and approximate-tax fields, for
		/// selective loading. With no argument a new empty VendaItemVO is used, so the lambdas
		/// capture a non-null object.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> GetVendaItemImpostoExpressionList(VendaItemVO vendaItem = null)
		{
			vendaItem = vendaItem ?? new VendaItemVO();
			return ExpressionList.New(
				() => vendaItem.Venda.Id,
				() => vendaItem.Id,
				() => vendaItem.Produto.Id,
				() => vendaItem.TabelaPreco.Id,
				() => vendaItem.Descricao,
				() => vendaItem.TipoPreco,
				() => vendaItem.Preco,
				() => vendaItem.PrecoNaoPromocional,
				() => vendaItem.PrecoVenda,
				() => vendaItem.PrecoAtacado,
				() => vendaItem.QuantidadeAtacado,
				() => vendaItem.Quantidade,
				() => vendaItem.DescontoValor,
				() => vendaItem.AcrescimoValor,
				() => vendaItem.PrecoTotal,
				() => vendaItem.Cfop,
				() => vendaItem.IcmsCst,
				() => vendaItem.IcmsAliquota,
				() => vendaItem.IcmsReducaoBaseCalculo,
				() => vendaItem.PisCst,
				() => vendaItem.PisAliquota,
				() => vendaItem.CofinsCst,
				() => vendaItem.CofinsAliquota,
				() => vendaItem.ImpostoAproximadoFederalAliquota,
				() => vendaItem.ImpostoAproximadoEstadualAliquota,
				() => vendaItem.ImpostoAproximadoMunicipalAliquota
			);
		}

		/// <summary>
		/// Finds one non-cancelled item of the sale whose product is flagged for delivery-coupon
		/// printing. It returns true, with that product, only when such an item exists.
		/// </summary>
		public static bool ContemProdutoImprimirCupomEntrega(VendaVO venda, out ProdutoVO produto)
		{
			// The out parameter must be assigned before the early return below.
			produto = null;

			// A sale without an Id has no persisted items, so the query is skipped.
			if (venda == null || !venda.Id.HasValue)
				return false;

			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				var vendaItem = new VendaItemVO();
				var criteria = DetachedCriteria.New(
					() => vendaItem.Venda.Id == venda.Id,
					() => vendaItem.Cancelado == false,
					() => vendaItem.Produto.IsImprimirCupomEntrega == true
				);

				// Only the item Id and the product's Id and description are listed for loading, so
				// any other product field read from the result comes from this partial load.
				var item = em.Query(vendaItem, ExpressionList.New(
					() => vendaItem.Id,
					() => vendaItem.Produto.Id,
					() => vendaItem.Produto.Descricao), criteria, 0, 1).ToArray<VendaItemVO>().FirstOrDefault();

				if (item != null)
				{
					produto = item.Produto;
				}

				return produto != null;
			}
		}

		/// <summary>
		/// Uses the same filter as ContemProdutoImprimirCupomEntrega but returns every matching
		/// item with description and quantity, on the caller's manager. A null or unsaved sale
		/// gives an empty array.
		/// </summary>
		public static IList<VendaItemVO> GetVendaItensAImprimirCupomEntrega(IEntityManager em, VendaVO venda)
		{
			if (venda == null || !venda.Id.HasValue)
				return new VendaItemVO[0];

			var vendaItem = new VendaItemVO();
			var exps = ExpressionList.New(() => vendaItem.Descricao, () => vendaItem.Quantidade);
			var criteria = DetachedCriteria.New
			(
			() => vendaItem.Venda.Id == venda.Id,
			() => vendaItem.Cancelado == false,
			() => vendaItem.Produto.IsImprimirCupomEntrega == true
			);

			return em.GetAllArray<VendaItemVO>(vendaItem, exps, criteria);
		}

		/// <summary>
		/// Abandoning is stored as AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO, with the operator's text
		/// as the cancelling user and no reason.
		/// </summary>
		public static void AbandonarVenda(VendaVO venda)
		{
			if (venda == null) return;

			// A sale without an operator records a null user.
			var operador = venda.Operador?.DefaultText;

			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					CancelarOuAbandonarVenda(em, venda, VendaEstadoEnum.AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO, operador, null);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Cancels in its own transaction, recording the given supervisor and reason.
		/// </summary>
		public static void CancelarVenda(VendaVO venda, string supervisor, string motivo)
		{
			if (venda == null) return;

			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					CancelarOuAbandonarVenda(em, venda, VendaEstadoEnum.CANCELADA, supervisor, motivo);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Caller-transaction variant that records the sale's own operator as the cancelling user.
		/// The sale must not be null, since its Operador is read without a check.
		/// </summary>
		public static void CancelarVenda(IEntityManager em, VendaVO venda, string motivo)
		{
			var cancelarVenda = venda;
			var supervisor = cancelarVenda.Operador?.DefaultText;

			CancelarOuAbandonarVenda(em, venda, VendaEstadoEnum.CANCELADA, supervisor, motivo);
		}

		/// <summary>
		/// Shared cancel/abandon path; every write goes through the given manager.
		/// </summary>
		private static void CancelarOuAbandonarVenda(IEntityManager em, VendaVO venda, VendaEstadoEnum estado, string supervisor, string motivo)
		{
			// Any other state throws here, before anything is written.
			var estadosAceitos = new[] { VendaEstadoEnum.CANCELADA, VendaEstadoEnum.AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO };
			if (!estado.In(estadosAceitos))
			{
				throw new InvalidOperationException("Estado '" + estado.Description() + "' inválido.");
			}

			// Only abandoning is refused when the sale already has an NF-e; cancelling does not
			// run this check.
			if (estado == VendaEstadoEnum.AGUARDANDO_FINALIZACAO_COM_CONFIRMACAO)
			{
				var nfe = new NfeVO();
				// A null result means no NF-e is linked to the sale; otherwise the message reports
				// its model, series and number.
				nfe = NfeBusiness.GetNFe(em, venda, ExpressionList.New(
					() => nfe.Modelo,
					() => nfe.Serie,
					() => nfe.NumeroNf));
				if (nfe != null)
				{
					throw new InvalidOperationException(string.Format("A venda '{0}' contém NF-e (modelo: {1} - série: {2} - número: {3}).\n\nNão é possível efetuar essa operação.", venda.Id, nfe.Modelo, nfe.Serie, nfe.NumeroNf));
				}
			}

			// Casting the nullable Id throws when it is null, so the sale must already be
			// persisted; this happens before any save.
			var vendaId = (double)venda.Id;
			// For example, sale 123 being cancelled gives "Venda 123 - " followed by the CANCELADA
			// description.
			var operacao = OperacaoBusiness.GerarOperacao(venda.Operador, string.Format("Venda {0} - {1}", vendaId, estado.Description()));

			em.Save(operacao);

			venda.Estado = estado;
			venda.DataHoraCancelamento = DateTime.Now;
			venda.UsuarioCancelamento = supervisor;
			venda.MotivoCancelamento = motivo;
			// EstadoCancelamento is cleared first, so an abandoned sale, or a cancelled one with a
			// PreVendaId, ends with null.
			venda.EstadoCancelamento = null;

			if (venda.PreVendaId == null && venda.Estado == VendaEstadoEnum.CANCELADA)
			{
				// Only a cancelled sale with no pre-sale is marked PENDENTE.
				venda.EstadoCancelamento = (int)VendaEstadoCancelamento.PENDENTE;
			}

			// Only these five columns are written; other in-memory changes to the sale are not
			// saved here.
			em.Save(venda, () => venda.Estado, () => venda.DataHoraCancelamento, () => venda.UsuarioCancelamento, () => venda.MotivoCancelamento, () => venda.EstadoCancelamento);

			// Cancela abastecimentos associados
			CancelarVendaItemAbastecimentos(em, venda);
			// The follow-up steps run after the sale row is saved and share the manager, so a
			// failure in any of them rolls back the state change too.
			CancelarPedidoAceitoVenda(em, venda);
			ExcluirMovimentacaoVenda(em, venda);
			CancelarAtendimentoGourmet(em, venda);
		}

		/// <summary>
		/// Passes the sale's register opening along with the sale.
		/// </summary>
		private static void ExcluirMovimentacaoVenda(IEntityManager em, VendaVO venda)
		{
			FinanceiroRegistradoraMovimentoBusiness.ExcluirMovimentacaoVenda(em, venda, venda.RegistradoraAbertura);
		}

		/// <summary>
		/// Runs only for gourmet sales.
		/// </summary>
		private static void CancelarAtendimentoGourmet(IEntityManager em, VendaVO venda)
		{
			if (IsAtendimentoGourmet(venda))
			{
				// Casts PreVendaId, so a sale that passes the gourmet check must have one; the
				// pre-sale Id is used as the service Id.
				var idAtendimento = (double)venda.PreVendaId;

				// The merged service is removed by sale Id before the service itself is removed.
				AtendimentoGourmetBusiness.ExcluirAtendimentoMesclado(em, (double)venda.Id);
				AtendimentoGourmetBusiness.ExcluirAtendimento(em, idAtendimento);
			}
		}

		/// <summary>
		/// Loads every fueling link for the sale's items and cancels each one.
		/// </summary>
		private static void CancelarVendaItemAbastecimentos(IEntityManager em, VendaVO venda)
		{
			// A null sale or one without an Id has nothing to cancel.
			if (venda?.Id == null) return;

			var vendaItemAbastecimento = new VendaItemAbastecimentoVO();
			// The fueling's Id, origin and local-entry flag are loaded along with the item and
			// sale Ids, and the link is passed to CancelarVendaItemAbastecimento with these
			// fields.
			var exps = ExpressionList.New(
				() => vendaItemAbastecimento.VendaItem.Id,
				() => vendaItemAbastecimento.VendaItem.Venda.Id,
				() => vendaItemAbastecimento.Abastecimento.Id,
				() => vendaItemAbastecimento.Abastecimento.OrigemId,
				() => vendaItemAbastecimento.Abastecimento.IsLancamentoLocal);

			var vendaItemAbastecimentos = em.GetAllArray<VendaItemAbastecimentoVO>(vendaItemAbastecimento, exps, DetachedCriteria.New(
				() => vendaItemAbastecimento.VendaItem.Venda.Id == venda.Id));

			foreach (var item in vendaItemAbastecimentos)
			{
				CancelarVendaItemAbastecimento(em, item);
			}
		}

		public static void AlterarModeloVenda(VendaVO venda, string modelo, string serie)
		{
			AlterarModeloVenda(venda, modelo, serie, null);
		}

		/// <summary>
		/// The int model is converted to a string; series and number are both set to null.
		/// </summary>
		public static void AlterarModeloVenda(VendaVO venda, int modelo)
		{
			AlterarModeloVenda(venda, Convert.ToString(modelo), null);
		}

		public static void AlterarModeloVenda(VendaVO venda, int modelo, string serie, double? numeroNf)
		{
			AlterarModeloVenda(venda, Convert.ToString(modelo), serie, numeroNf);
		}

		/// <summary>
		/// Null-safe entry that skips the database when model, series and number are all unchanged.
		/// </summary>
		public static void AlterarModeloVenda(VendaVO venda, string modelo, string serie, double? numeroNf)
		{
			if (venda == null) return;

			// All three must match to skip; for example, the same model and series with NumeroNf
			// null versus 10 still saves.
			if (venda.Modelo == modelo && venda.Serie == serie && venda.NumeroNf == numeroNf) return;

			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					AlterarModeloVenda(em, venda, modelo, serie, numeroNf);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// The sale must not be null. Observacoes is rebuilt by FormatVendaModelo after the new
		/// values are set, and all four columns are saved together.
		/// </summary>
		public static void AlterarModeloVenda(IEntityManager em, VendaVO venda, string modelo, string serie, double? numeroNf)
		{
			venda.Modelo = modelo;
			venda.Serie = serie;
			venda.NumeroNf = numeroNf;
			venda.Observacoes = FormatVendaModelo(venda, modelo);
			em.Save(venda, () => venda.Modelo, () => venda.Serie, () => venda.NumeroNf, () => venda.Observacoes);
		}

		public static void AlterarEstadoVenda(VendaVO venda, VendaEstadoEnum estado)
		{
			if (venda == null || !venda.Id.HasValue) return;

			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					AlterarEstadoVenda(em, venda, estado);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Repeats the null/Id check because callers can use this overload directly with their own
		/// manager.
		/// </summary>
		public static void AlterarEstadoVenda(IEntityManager em, VendaVO venda, VendaEstadoEnum estado)
		{
			if (venda == null || !venda.Id.HasValue) return;

			venda.Estado = estado;
			em.Save(venda, () => venda.Estado);
		}

		/// <summary>
		/// Marks the cancellation as ENVIANDO and also writes whatever IdGestor the caller has set
		/// on the sale.
		/// </summary>
		public static void ConfirmarEnvioCancelamentoVenda(VendaVO venda)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					venda.EstadoCancelamento = (int)VendaEstadoCancelamento.ENVIANDO;
					em.Save(venda, () => venda.EstadoCancelamento, () => venda.IdGestor);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// A null or unsaved sale still opens and commits a transaction, but the inner overload
		/// writes nothing.
		/// </summary>
		public static void AlterarTipoVenda(VendaVO venda, VendaTipoEnum tipo)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					AlterarTipoVenda(em, venda, tipo);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		public static void AlterarTipoVenda(IEntityManager em, VendaVO venda, VendaTipoEnum tipo)
		{
			if (venda == null || !venda.Id.HasValue) return;

			venda.Tipo = tipo;
			em.Save(venda, () => venda.Tipo);
		}

		/// <summary>
		/// Matches the exact runtime type, so subclasses of VendaItemAbastecimentoVO are skipped.
		/// Each match needs a loaded Abastecimento with a non-null Id, or the cast throws.
		/// </summary>
		public static IList<double> GetVendaItemAbastecimentosIdsDeEntidadesExportadas(IEnumerable<PdvEntity> entities)
		{
			var vendaItems = entities.Where(e => e.GetType() == typeof(VendaItemAbastecimentoVO)).Cast<VendaItemAbastecimentoVO>();

			return vendaItems.Select(a => (double)a.Abastecimento.Id).ToArray();
		}

		/// <summary>
		/// Marks the sale FINALIZADA, saves its IdGestor, and finalizes the given fuelings in the
		/// same transaction.
		/// </summary>
		public static void ConfirmarEnvioVenda(VendaVO venda, IList<double> abastecimentoIds)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					venda.Estado = VendaEstadoEnum.FINALIZADA;
					em.Save(venda, () => venda.Estado, () => venda.IdGestor);
					// An empty list skips the fueling update; a null list throws here, which rolls
					// back the state change.
					if (abastecimentoIds.Count > 0)
					{
						AbastecimentoBusiness.AlterarEstadoAbastecimento(em, abastecimentoIds, AbastecimentoEstadoEnum.FINALIZADO);
					}

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Public entry point that computes and saves the item's taxes in its own transaction,
		/// without passing a product.
		/// </summary>
		public static void CalcularGravarImpostosVendaItem(VendaItemVO vendaItem, decimal precoTotal, decimal desconto, decimal acrescimo, string modelo)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
			{
				try
				{
					em.BeginTransaction();

					CalcularGravarImpostosVendaItem(em, vendaItem, precoTotal, desconto, acrescimo, modelo, null);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Taxes are first computed into the item in memory, then only the tax columns are saved;
		/// price, quantity and discount columns are not written here.
		/// </summary>
		private static void CalcularGravarImpostosVendaItem(IEntityManager em, VendaItemVO vendaItem, decimal precoTotal, decimal desconto, decimal acrescimo, string modelo, ProdutoVO produto = null)
		{
			CalcularImpostosVendaItem(vendaItem, precoTotal, desconto, acrescimo, modelo, produto);
			em.Save(vendaItem,
				() => vendaItem.IcmsCreditoPercentual,
				() => vendaItem.IcmsCreditoBaseCalculoValor,
				() => vendaItem.IcmsCreditoValor,
				() => vendaItem.IcmsCst,
				() => vendaItem.IcmsAliquota,
				() => vendaItem.IcmsReducaoBaseCalculo,
				() => vendaItem.IcmsValorBaseCalculo,
				() => vendaItem.IcmsValor,
				() => vendaItem.PisCst,
				() => vendaItem.PisAliquota,
				() => vendaItem.PisValorBaseCalculo,
				() => vendaItem.PisValor,
				() => vendaItem.CofinsCst,
				() => vendaItem.CofinsAliquota,
				() => vendaItem.CofinsValorBaseCalculo,
				() => vendaItem.CofinsValor,
				() => vendaItem.ImpostoAproximadoFederalAliquota,
				() => vendaItem.ImpostoAproximadoEstadualAliquota,
				() => vendaItem.ImpostoAproximadoMunicipalAliquota,
				() => vendaItem.ImpostoAproximadoValorBaseCalculo,
				() => vendaItem.ImpostoAproximadoFederalValor,
				() => vendaItem.ImpostoAproximadoEstadualValor,
				() => vendaItem.ImpostoAproximadoMunicipalValor);
		}
	}
}
