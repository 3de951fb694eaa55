/*
 * Reads and writes management-side data for the PDV through a caller-supplied IEntityManager:
 * credit voucher lookup and balance, per-PDV ticket calls with a daily sequence number, add-on
 * category item lists, the add-ons of an order item, and gourmet table order checks, confirmation
 * and cancellation. Most methods join the caller's session and transaction. The id-based confirm
 * and cancel path opens its own entity manager and transaction, loads the atendimento and pedido,
 * and hands them to the entity-based overload. GerarAtendimentoChamadaSenha looks up an existing
 * call for the PDV origin first and creates and numbers one only when none exists.
 */
using CsvHelper;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.PDV.Domain.Entities.Operacao;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness {
	public static partial class PelnoDexIntegratorBusiness {

		#region VALE CREDITO

		/// <summary>
		/// Pads controleId with leading zeros to 13 characters, so "123" matches "0000000000123",
		/// while longer values stay unchanged. With max 1 and ordering by Id, the lowest-Id match
		/// is returned, or null when none exists. controleId must be non-null because PadLeft is
		/// called on it.
		/// </summary>
		public static ValeCreditoVO GetValeCreditoVOByControle(IEntityManager em, double empresaId, string controleId, IEnumerable<Expression<Func<object>>> expressions = null) {
			var valeCredito = new ValeCreditoVO();

			if (expressions == null) {
				// With no projection given, only IdControle is requested from the query.
				expressions = ExpressionList.New<ValeCreditoVO>(() => valeCredito.IdControle);
			}

			return em.Query(valeCredito, expressions
				, DetachedCriteria.New<ValeCreditoVO>(
					() => valeCredito.Empresa.Id == empresaId
					, () => valeCredito.IdControle == controleId.PadLeft(13, '0')
				)
				, OrderBy.New<ValeCreditoVO>(() => valeCredito.Id), skip: 0, max: 1).ToArray<ValeCreditoVO>().FirstOrDefault();
		}

		/// <summary>
		/// Builds an Empresa from the id and hands the balance calculation to CreditoBusiness.
		/// </summary>
		public static decimal GetValeCreditoSaldo(IEntityManager em, double empresaId, string idControle) {
			return CreditoBusiness.GetValeCreditoSaldo(em, NewEmpresaLoaded(empresaId), idControle);
		}

		/// <summary>
		/// Uses the voucher's own Empresa and IdControle, so both must be populated on the entity
		/// passed in.
		/// </summary>
		public static decimal GetValeCreditoSaldo(IEntityManager em, ValeCreditoVO valeCredito) {
			return CreditoBusiness.GetValeCreditoSaldo(em, valeCredito.Empresa, valeCredito.IdControle);
		}

		#endregion

		#region ATENDIMENTOCHAMADASENHA

		/// <summary>
		/// Takes the highest Sequencia among today's rows and adds one, so a maximum of 41 yields
		/// 42. The criteria filter only on Data, so the numbering is shared by every row dated
		/// today.
		/// </summary>
		private static int GerarAtendimentoChamadaSenhaSequencia(IEntityManager em) {
			var atendimentoChamadaSenha = new AtendimentoChamadaSenhaVO();

			var hoje = DateTime.Now;
			var sequencia = Convert.ToInt32(EntityUtils.GetMaxValue<decimal>(em, atendimentoChamadaSenha, () => atendimentoChamadaSenha.Sequencia,
					DetachedCriteria.New<AtendimentoChamadaSenhaVO>(() => atendimentoChamadaSenha.Data == hoje.Date))) + 1;

			// A maximum of 998 gives 999, which resets the sequence to 1, so the numbers handed
			// out stay between 1 and 998. Today's rows are deleted so the next maximum is read
			// from the restarted numbering.
			if (sequencia >= 999) {
				sequencia = 1;

				em.Delete(atendimentoChamadaSenha,
					DetachedCriteria.New<AtendimentoChamadaSenhaVO>(() => atendimentoChamadaSenha.Data == hoje.Date));
			}

			return sequencia;
		}

		/// <summary>
		/// Looks up by company and PDV origin id only, without a date filter. Only Id and the
		/// linked Atendimento keys are loaded, so other fields of the result are unset.
		/// </summary>
		public static AtendimentoChamadaSenhaVO GetAtendimentoChamada(IEntityManager em, double empresaId, string idOrigemPdv) {
			var atendimentoChamadaSenha = new AtendimentoChamadaSenhaVO();

			atendimentoChamadaSenha = EntityUtils.GetEntityByCriteria(em, atendimentoChamadaSenha,
				ExpressionList.New<AtendimentoChamadaSenhaVO>(() => atendimentoChamadaSenha.Id,
					() => atendimentoChamadaSenha.Atendimento.Id,
					() => atendimentoChamadaSenha.Atendimento.Empresa.Id),
				DetachedCriteria.New<AtendimentoChamadaSenhaVO>(
					() => atendimentoChamadaSenha.Empresa.Id == empresaId,
					() => atendimentoChamadaSenha.IdOrigemPdv == idOrigemPdv));

			return atendimentoChamadaSenha;
		}

		/// <summary>
		/// Returns the existing call for this PDV origin unchanged. A new row and a new sequence
		/// number are produced only when the lookup finds nothing.
		/// </summary>
		public static AtendimentoChamadaSenhaVO GerarAtendimentoChamadaSenha(IEntityManager em, Double empresaId, String idOrigemPdv, Double usuarioId) {
			AtendimentoChamadaSenhaVO atendimentoChamadaSenha = GetAtendimentoChamada(em, empresaId, idOrigemPdv);
			if (atendimentoChamadaSenha == null) {
				// The time is captured once so that Data and Hora of the new row come from the
				// same instant.
				System.DateTime agora = System.DateTime.Now;
				Int32 sequencia = GerarAtendimentoChamadaSenhaSequencia(em);

				atendimentoChamadaSenha = new AtendimentoChamadaSenhaVO();
				atendimentoChamadaSenha.Empresa = NewEmpresaLoaded(empresaId);
				atendimentoChamadaSenha.IdOrigemPdv = idOrigemPdv;
				atendimentoChamadaSenha.Data = agora.Date;
				atendimentoChamadaSenha.Hora = agora.TimeOfDay;
				atendimentoChamadaSenha.Sequencia = sequencia;
				atendimentoChamadaSenha.Usuario = NewUsuarioLoaded(usuarioId);

				// Saving happens only in the creation branch, and an existing row is returned in
				// its partially loaded form.
				em.Save(atendimentoChamadaSenha);
			}

			return atendimentoChamadaSenha;
		}

		#endregion

		#region PRODUTO ADICIONAL CATEGORIA ITEM

		/// <summary>
		/// Selects the active items of the category that match (IsAdicional or IsRemovedor) or
		/// (IsModificador and a non-null ProdutoAdicionalCategoriaModificadorId). Modifier items
		/// lacking a target modifier category are left out.
		/// </summary>
		public static IList<ProdutoAdicionalCategoriaItemPdvVW> GetProdutoAdicionalCategoriaItemList(IEntityManager em,
			double produtoAdicionalCategoriaId, IEnumerable<Expression<Func<object>>> expressions = null) {

			var produtoAdicionalCategoriaItem = new ProdutoAdicionalCategoriaItemPdvVW();

			var detachedCriteria = DetachedCriteria.New<ProdutoAdicionalCategoriaItemPdvVW>(() => produtoAdicionalCategoriaItem.ProdutoAdicionalCategoriaId == produtoAdicionalCategoriaId, () => produtoAdicionalCategoriaItem.IsInativo == false);

			var disjunction = Restrictions.Disjunction();

			var adicionalOuRemovedor = Restrictions.Disjunction();
			adicionalOuRemovedor.Add(() => produtoAdicionalCategoriaItem.IsAdicional == true);
			adicionalOuRemovedor.Add(() => produtoAdicionalCategoriaItem.IsRemovedor == true);
			disjunction.Add(adicionalOuRemovedor);

			var modificador = Restrictions.Conjunction();
			modificador.Add(() => produtoAdicionalCategoriaItem.IsModificador == true);
			modificador.Add(() => produtoAdicionalCategoriaItem.ProdutoAdicionalCategoriaModificadorId != null);
			disjunction.Add(modificador);

			// The OR group is ANDed onto the category and active filters already held by the root
			// conjunction.
			detachedCriteria.Conjunction.Add(disjunction);

			return em.GetAllArray(produtoAdicionalCategoriaItem, expressions, detachedCriteria);
		}

		/// <summary>
		/// Returns the active items that belong to a given modifier of the category, matching both
		/// the category id and the modifier id.
		/// </summary>
		public static IList<ProdutoAdicionalCategoriaItemModificadorPdvVW> GetProdutoAdicionalCategoriaItemModificadorList(IEntityManager em,
			double produtoAdicionalCategoriaId, double produtoAdicionalCategoriaModificadorId, IEnumerable<Expression<Func<object>>> expressions = null) {

			var produtoAdicionalCategoriaItemModificador = new ProdutoAdicionalCategoriaItemModificadorPdvVW();

			return em.GetAllArray(produtoAdicionalCategoriaItemModificador, expressions, DetachedCriteria.New<ProdutoAdicionalCategoriaItemModificadorPdvVW>(
				() => produtoAdicionalCategoriaItemModificador.ProdutoAdicionalCategoriaId == produtoAdicionalCategoriaId,
				() => produtoAdicionalCategoriaItemModificador.ProdutoAdicionalCategoriaModificadorId == produtoAdicionalCategoriaModificadorId,
				() => produtoAdicionalCategoriaItemModificador.IsInativo == false
			));
		}

		#endregion

		#region ATENDIMENTO ITEM ADICIONAL VO

		/// <summary>
		/// Loads only the listed add-on fields, such as base and modifier packaging, quantities and
		/// values, for one order item. The filter is also scoped by atendimento and company.
		/// </summary>
		public static IList<AtendimentoItemAdicionalVO> GetAtendimentoItemAdicionalCollection(IEntityManager em, int empresaId,
			double atendimentoId, double atendimentoItemId) {

			var atendimentoItemAdicional = new AtendimentoItemAdicionalVO();

			var atendimentoItemAdicionalArray = em.GetAllArray(atendimentoItemAdicional,
				ExpressionList.New<AtendimentoItemAdicionalVO>(() => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.Id,
					() => atendimentoItemAdicional.ProdutoEmbalagemBase.Id, () => atendimentoItemAdicional.QtdeEmbalagem,
					() => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.Id,
					() => atendimentoItemAdicional.ProdutoEmbalagemModificador.Id,
					() => atendimentoItemAdicional.QtdeEmbalagemModificador, () => atendimentoItemAdicional.ProdutoAdicionalTipo,
					() => atendimentoItemAdicional.Quantidade, () => atendimentoItemAdicional.Valor,
					() => atendimentoItemAdicional.ValorTotal),

				DetachedCriteria.New<AtendimentoItemAdicionalVO>(
					() => atendimentoItemAdicional.AtendimentoItem.Atendimento.Id == atendimentoId,
					() => atendimentoItemAdicional.AtendimentoItem.Atendimento.Empresa.Id == empresaId,
					() => atendimentoItemAdicional.AtendimentoItem.Id == atendimentoItemId)
			);

			return atendimentoItemAdicionalArray;
		}

		#endregion

		#region GOURMET

		/// <summary>
		/// Chacar: 
		/// 1 - Se o válor dos itens é o mesmo;
		/// 2 - Se não há pedidos não confirmados.
		/// </summary>
		public static void ChecarSePodeConcluirOuCancelarAtendimentoMesa(IEntityManager em, AtendimentoVO atendimentoElretec) {
			// Passing null skips the value comparison, so only the unsent-order check runs.
			ChecarSePodeConcluirOuCancelarAtendimentoMesa(em, atendimentoElretec, null);
		}

		/// <summary>
		/// The decimal totals must match exactly; a temp total of 10.00 against a net total of
		/// 10.01 throws. After that, a single unsent, uncancelled pedido is fetched with no
		/// ordering and checked for items still in the Invalido state.
		/// </summary>
		public static void ChecarSePodeConcluirOuCancelarAtendimentoMesa(IEntityManager em, AtendimentoVO atendimentoElretec, AtendimentoTempVO atendimentoTempPdv) {
			if (atendimentoTempPdv != null) {
				if (atendimentoTempPdv.ValorTotal != atendimentoElretec.ValorTotalLiquido) { 
					throw new InvalidOperationException($"Atendimento '{atendimentoElretec.Id}' contém alteração não sincronizada.");
				}
			}

			var atendimentoMesaPedidoElretec = new AtendimentoMesaPedidoVO();
			atendimentoMesaPedidoElretec = em.Query(atendimentoMesaPedidoElretec,
				ExpressionList.New<AtendimentoMesaPedidoVO>(() => atendimentoMesaPedidoElretec.Id,
					() => atendimentoMesaPedidoElretec.Vendedor.Id, () => atendimentoMesaPedidoElretec.Vendedor.PessoaFisica.Pessoa.NomeRazao,
					() => atendimentoMesaPedidoElretec.Atendimento.Id, () => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id),
				DetachedCriteria.New<AtendimentoMesaPedidoVO>(() => atendimentoMesaPedidoElretec.Atendimento.Id == atendimentoElretec.Id,
					() => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id,
					() => atendimentoMesaPedidoElretec.IsEnviado == false, () => atendimentoMesaPedidoElretec.IsCancelado == false),
				skip: 0, max: 1).ToArray<AtendimentoMesaPedidoVO>().FirstOrDefault();

			if (atendimentoMesaPedidoElretec != null) {
				var atendimentoItemElretec = new AtendimentoItemVO();
				// Only that one order's items still pending (Invalido until sent) are counted. An order
				// whose items have all moved past Pedido does not block.
				var quantidadeItemNaoProcessado = EntityUtils.GetCountValue(em, atendimentoItemElretec,
						DetachedCriteria.New<AtendimentoItemVO>(() => atendimentoItemElretec.Atendimento.Id == atendimentoMesaPedidoElretec.Atendimento.Id,
					() => atendimentoItemElretec.Atendimento.Empresa.Id == atendimentoMesaPedidoElretec.Atendimento.Empresa.Id,
					() => atendimentoItemElretec.AtendimentoMesaPedido.Id == atendimentoMesaPedidoElretec.Id, 
					() => atendimentoItemElretec.Estado == AtendimentoItemEstadoEnum.Invalido));

				if (quantidadeItemNaoProcessado > 0) {
					var vendedor = atendimentoMesaPedidoElretec.Vendedor;
					// The vendor's name fields were added to the query projection so that this
					// message can show them.
					throw new InvalidOperationException($"Atendimento '{atendimentoElretec.Id}' contem pedido do vendedor {vendedor.Id} ({vendedor.DefaultText}) não enviado.");
				}
			}
		}

		/// <summary>
		/// Confirmation passes no cancelling user and keeps the ticket-call flag.
		/// </summary>
		public static void ConfirmarAtendimentoGourmetPedido(Int32 empresaId, Double atendimentoId, Double atendimentoMesaPedidoId, Boolean isGerarImpressoes, Boolean isGerarChamadaSenha) {
			ConfirmarOuCancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes, false, null, isGerarChamadaSenha);
		}

		/// <summary>
		/// Cancellation by ids never generates prints or a ticket call, and it records the given
		/// operator.
		/// </summary>
		public static void CancelarAtendimentoGourmetPedido(Int32 empresaId, Double atendimentoId, Double atendimentoMesaPedidoId, Double operadorId) {
			ConfirmarOuCancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoMesaPedidoId, false, true, operadorId, false);
		}

		/// <summary>
		/// Runs inside the caller's entity manager and transaction. The ticket-call flag is always
		/// false here.
		/// </summary>
		public static void CancelarAtendimentoGourmetPedido(IEntityManager em, AtendimentoVO atendimentoElretec, AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec, Boolean isGerarImpressoes, UsuarioVO usuarioCancelamento)
		{
			ConfirmarOuCancelarAtendimentoGourmetPedido(em, atendimentoElretec, atendimentoMesaPedidoElretec, isGerarImpressoes, true, usuarioCancelamento, false);
		}

		/// <summary>
		/// Owns its entity manager and transaction from start to end. Both lookups must succeed
		/// before any change is made; either one returning null throws, which rolls back the
		/// transaction.
		/// </summary>
		private static void ConfirmarOuCancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoMesaPedidoId, bool isGerarImpressoes, bool isCancelamento, double? operadorCancelamentoId, bool isGerarChamadaSenha) {
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
				try 
				{
					em.BeginTransaction();

					var atendimentoElretec = new AtendimentoVO();
					// Only the Id is loaded, which is enough for the later lookup and the checks
					// that follow.
					atendimentoElretec = GetAtendimento(em, empresaId,
						atendimentoId, ExpressionList.New<AtendimentoVO>(() => atendimentoElretec.Id));

					if (atendimentoElretec == null)
					{
						throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
					}

					var atendimentoMesaPedidoElretec = new AtendimentoMesaPedidoVO();
					atendimentoMesaPedidoElretec = GourmetBusiness.GetAtendimentoMesaPedido(em, empresaId,
						atendimentoId, atendimentoMesaPedidoId, ExpressionList.New<AtendimentoMesaPedidoVO>(
							() => atendimentoMesaPedidoElretec.Id, () => atendimentoMesaPedidoElretec.Atendimento.Id,
							() => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id,
							() => atendimentoMesaPedidoElretec.Vendedor.Id, () => atendimentoMesaPedidoElretec.Usuario.Id));

					if (atendimentoMesaPedidoElretec == null)
					{
						throw new InvalidOperationException($"Pedido '{atendimentoMesaPedidoId}' (Atendimento: {atendimentoId}) inválido no Sistema Gestor.");
					}

					UsuarioVO usuarioCadastro = null;
					// Only the cancel path passes an operator, so on confirmation usuarioCadastro
					// stays null.
					if (operadorCancelamentoId != null) {
						usuarioCadastro = NewUsuarioLoaded(operadorCancelamentoId);
					}

					// The shared overload does the work within this transaction, so any exception
					// it raises ends in the rollback below.
					ConfirmarOuCancelarAtendimentoGourmetPedido(em, atendimentoElretec, atendimentoMesaPedidoElretec, isGerarImpressoes, isCancelamento, usuarioCadastro, isGerarChamadaSenha);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					// The bare throw rethrows the original exception with its stack trace after
					// the rollback.
					throw;
				}
			}
		}

		#endregion

	}
}
