/*
 * Turns the billing rows recorded against an operation into financial records. Depending on the
 * payment means, each row becomes a cash movement in a treasury or a cash register, a customer or
 * supplier credit, a voucher, or a receivable contract with one parcel per instalment for
 * duplicata, card, cheque and boleto. The GetTotalLancado queries sum those rows per payment type
 * and feed ValidaFaturamento, which FinalizarFaturamento runs before it writes anything.
 * GerarFaturamento resolves the operation and customer from primary keys, checks which rows are
 * already generated, and hands off to FinalizarFaturamento. FinalizarFaturamento sends each
 * pending row to exactly one Gerar method, chosen by the row's payment means. Each Gerar method
 * ends by marking its row IsConfirmado and IsGerado, and the overloads that take no entity manager
 * open their own.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Newtonsoft.Json;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using SqlAggregate = Veltatec.Data.SqlBuilder.Query.DBAggregate;
using SqlCalc = Veltatec.Data.SqlBuilder.Query.DBCalc;
using SqlComparison = Veltatec.Data.SqlBuilder.Query.DBComparison;
using SqlConst = Veltatec.Data.SqlBuilder.Query.DBConst;
using SqlField = Veltatec.Data.SqlBuilder.Query.DBField;
using SqlSelect = Veltatec.Data.SqlBuilder.Query.DBQuery;
using SqlTable = Veltatec.Data.SqlBuilder.Query.DBTable;

namespace PelnoDex.Business.Operacoes.FaturamentoReceber {
	/// <summary>
	/// Static and without fields, so every method depends only on its arguments and on the database
	/// rows it reads and writes through the entity manager it is given or opens. Overloads that
	/// receive an IEntityManager run inside the caller's unit of work, which is how
	/// FinalizarFaturamento keeps validation, lookups and writes in a single transaction.
	/// </summary>
	public static class OperacaoFaturamentoReceberBusiness {

		#region GetTotalLancado 

		/// <summary>
		/// Computes the change owed on cash rows: how much was paid beyond the invoiced amount,
		/// summed over the operation. It has no overload taking a caller's entity manager, so it
		/// always opens and disposes its own.
		/// </summary>
		public static Decimal GetTotalLancadoTroco(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			// The using block disposes the entity manager as soon as the scalar has been read,
			// whether the query succeeds or throws.
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				// This empty instance is only a template: the query builder reads table and column
				// names from the lambdas that reference it, and none of its values reach the
				// database.
				OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
				// Builds COALESCE(SUM(ValorPago - ValorFatura), 0) over cash rows joined to the
				// operation table on both operation id and company id. For example, a row paid 100
				// against an invoice of 80 adds 20. With no matching rows the coalesce yields 0
				// instead of NULL, so the decimal scalar read is always defined.
				DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlCalc.Minus(SqlField.Field(() => operacaoFaturamento.ValorPago), SqlField.Field(() => operacaoFaturamento.ValorFatura))), SqlConst.Decimal(0)))
									   .From(operacaoFaturamento)
									   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																												 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
									   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Dinheiro))
									   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
									   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
									   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
				// When null, confirmed and unconfirmed rows are summed together; true or false
				// restricts the sum to one state, sent to SQL as an integer like the return flag
				// above.
				if (isConfirmado != null) {
					query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
				}
				// The query is rendered to SQL text for the dialect of this entity manager's
				// database and then executed as a single scalar.
				String sql = query.ToSQLString(em.DatabaseSqlBuilder());
				Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
				// Return totals are handed back negated, so change of 15 on a return comes back as
				// -15. Every per-type total in this region follows the same sign rule.
				if (isDevolucao) {
					return result * -1;
				}
				return result;
			}
		}

		/// <summary>
		/// Convenience overload that opens a short-lived entity manager. Use the overload taking an
		/// IEntityManager when the total must be read inside an ongoing transaction.
		/// </summary>
		public static Decimal GetTotalLancadoDinheiro(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoDinheiro(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Sums ValorFatura of cash rows for one operation and company, filtered by the return flag
		/// and optionally by confirmation. GetTotalLancado uses it as one of its six parts.
		/// </summary>
		public static Decimal GetTotalLancadoDinheiro(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Unlike the change query, this sums only the invoiced amount and ignores ValorPago.
			// Rows of 30 and 45 therefore give 75, and no rows give 0 through the coalesce.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Dinheiro))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// A null isConfirmado leaves confirmation out of the WHERE clause entirely, which is
			// different from filtering on false.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			// The coalesce guarantees a number here, so the empty case is 0 rather than an error.
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Negating on returns keeps the sign convention shared with GerarFaturamento, which
			// also negates valorTotal for returns before validation compares the two.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Opens its own entity manager and delegates to the overload below; only suitable outside
		/// a transaction.
		/// </summary>
		public static Decimal GetTotalLancadoDuplicata(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoDuplicata(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in duplicata rows for the operation, built exactly like the cash total
		/// but filtered on the Duplicata billing type.
		/// </summary>
		public static Decimal GetTotalLancadoDuplicata(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Only the FaturamentoTipoEnum constant in the WHERE clause differs from the other
			// per-type totals. The double join condition on id and company keeps rows of another
			// company with the same operation id out of the sum.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Duplicata))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// Optional confirmation filter, applied only when the caller passes a value.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// A duplicata return of 200 comes back as -200.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Self-contained overload that opens its own entity manager for a one-off card total.
		/// </summary>
		public static Decimal GetTotalLancadoCartao(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoCartao(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in card rows for the operation. The result feeds GetTotalLancado and,
		/// through it, ValidaFaturamento.
		/// </summary>
		public static Decimal GetTotalLancadoCartao(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Same SUM(ValorFatura) with a zero fallback, filtered on the Cartao billing type. Two
			// card rows of 50 and 70 produce 120.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Cartao))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// Leaving isConfirmado null counts card rows whether or not they have been confirmed.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Sign flip for return totals, matching the other per-type queries.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Opens a private entity manager for a standalone cheque total.
		/// </summary>
		public static Decimal GetTotalLancadoCheque(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoCheque(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in cheque rows, summed the same way as the other types but filtered on
		/// the Cheque billing type.
		/// </summary>
		public static Decimal GetTotalLancadoCheque(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// COALESCE ensures an operation with no cheque rows yields 0, so GetTotalLancado can
			// add the parts without null checks.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Cheque))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// Adds the IsConfirmado equality only when a value is supplied.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Negated for returns, so a cheque return of 90 reads as -90.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Standalone boleto total with its own entity manager.
		/// </summary>
		public static Decimal GetTotalLancadoBoleto(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoBoleto(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in boleto rows for the operation and company, filtered on the Boleto
		/// billing type.
		/// </summary>
		public static Decimal GetTotalLancadoBoleto(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Sums ValorFatura of matching rows; no rows gives 0.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Boleto))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// The confirmation filter is optional here as in every total in this region.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Returns are reported as negative amounts.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Standalone credit total with its own entity manager.
		/// </summary>
		public static Decimal GetTotalLancadoCredito(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoCredito(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in credit rows for the operation, filtered on the Credito billing type.
		/// It is the last of the six parts GetTotalLancado adds.
		/// </summary>
		public static Decimal GetTotalLancadoCredito(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// SUM of ValorFatura over credit rows with a zero fallback when none exist.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Credito))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// When supplied, restricts the sum to rows in the requested confirmation state.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// A credit return of 40 is returned as -40.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Standalone voucher total with its own entity manager.
		/// </summary>
		public static Decimal GetTotalLancadoVale(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoVale(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in voucher rows, filtered on the Vale billing type. It is available to
		/// callers on its own and is not among the parts GetTotalLancado adds.
		/// </summary>
		public static Decimal GetTotalLancadoVale(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Same coalesced SUM of ValorFatura as the other types, restricted to voucher rows of
			// this operation and company.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Vale))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// Optional confirmation filter, sent as an integer.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Negated on returns, like every total here.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Standalone Pix total with its own entity manager.
		/// </summary>
		public static Decimal GetTotalLancadoPix(OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return GetTotalLancadoPix(em, operacao, isDevolucao, isConfirmado);
			}
		}

		/// <summary>
		/// Total invoiced in Pix rows, filtered on the Pix billing type. Like the voucher total, it
		/// is not one of the parts GetTotalLancado adds.
		/// </summary>
		public static Decimal GetTotalLancadoPix(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			OperacaoFaturamentoReceberVO operacaoFaturamento = new OperacaoFaturamentoReceberVO();
			// Coalesced sum of ValorFatura for Pix rows of this operation; 0 when there are none.
			DBSelectQuery query = SqlSelect.Select().Field(DBFunction.Coalesce(SqlAggregate.Sum(SqlField.Field(() => operacaoFaturamento.ValorFatura)), SqlConst.Decimal(0)))
								   .From(operacaoFaturamento)
								   .InnerJoin(SqlTable.Table(operacao.TableAttribute.Name), SqlComparison.All(SqlComparison.Equal(SqlField.Field(() => operacao.Id), SqlField.Field(() => operacaoFaturamento.Operacao.Id, operacaoFaturamento.TableAttribute.Name)),
																											 SqlComparison.Equal(SqlField.Field(() => operacao.Empresa.Id, operacao.TableAttribute.Name), SqlField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, operacaoFaturamento.TableAttribute.Name))))
								   .WhereField(() => operacaoFaturamento.Tipo, Compare.Equal, SqlConst.Const(FaturamentoTipoEnum.Pix))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equal, SqlConst.Const(operacao.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equal, SqlConst.Const(operacao.Empresa.Id))
								   .AndWhere(operacaoFaturamento.TableAttribute.Name, () => operacaoFaturamento.IsDevolucao, Compare.Equal, SqlConst.Int32(isDevolucao));
			// Filters on confirmation only when a value is passed.
			if (isConfirmado != null) {
				query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equal, SqlConst.Int32(isConfirmado));
			}
			String sql = query.ToSQLString(em.DatabaseSqlBuilder());
			Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);
			// Returns come back negative, as in the other queries.
			if (isDevolucao) {
				return result * -1;
			}
			return result;
		}

		/// <summary>
		/// Adds the confirmed cash, duplicata, cheque, boleto, card and credit totals, all read
		/// through the caller's entity manager. Each part is requested with true for the
		/// confirmation filter, so only confirmed rows count. For example, confirmed cash 50 plus
		/// card 70 gives 120; on returns every part arrives negated, so the sum is negative as
		/// well.
		/// </summary>
		public static Decimal GetTotalLancado(IEntityManager em, OperacaoVO operacao, Boolean isDevolucao, Boolean? isConfirmado = null) {
			Decimal totalDinheiro, totalDuplicata, totalCheque, totalBoleto, totalCartao, totalCredito;
			// Each call below issues a separate SQL query, six round trips in all, all on the same
			// entity manager and transaction.
			totalDinheiro = GetTotalLancadoDinheiro(em, operacao, isDevolucao, true);
			totalDuplicata = GetTotalLancadoDuplicata(em, operacao, isDevolucao, true);
			totalCheque = GetTotalLancadoCheque(em, operacao, isDevolucao, true);
			totalBoleto = GetTotalLancadoBoleto(em, operacao, isDevolucao, true);
			totalCartao = GetTotalLancadoCartao(em, operacao, isDevolucao, true);
			totalCredito = GetTotalLancadoCredito(em, operacao, isDevolucao, true);

			// A plain decimal sum; an operation with none of these rows yields 0.
			var total = totalDinheiro + totalDuplicata + totalCheque + totalBoleto + totalCartao + totalCredito;
			return total;
		}

		#endregion

		#region HasFaturamentoConfirmado

		/// <summary>
		/// Opens its own entity manager and asks whether any billing row of the operation is
		/// confirmed.
		/// </summary>
		public static Boolean HasFaturamentoConfirmado(OperacaoVO operacao) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return HasFaturamentoConfirmado(em, operacao);
			}
		}

		/// <summary>
		/// True when at least one row of the operation and company has IsConfirmado set, whatever
		/// its type or return flag.
		/// </summary>
		public static Boolean HasFaturamentoConfirmado(IEntityManager em, OperacaoVO operacao) {
			OperacaoFaturamentoReceberVO operacaoFaturamentoVO = new OperacaoFaturamentoReceberVO();
			// Selects only the Id column because only the row count matters. Matching on company
			// as well as operation id keeps other companies' operations with the same id out.
			IList<OperacaoFaturamentoReceberVO> operacaoFaturamentoResultList = em.GetAllList<OperacaoFaturamentoReceberVO>(operacaoFaturamentoVO, ExpressionList.New(() => operacaoFaturamentoVO.Id), DetachedCriteria.New(() => operacaoFaturamentoVO.Operacao.Id == operacao.Id, () => operacaoFaturamentoVO.Operacao.Empresa.Id == operacao.Empresa.Id, () => operacaoFaturamentoVO.IsConfirmado == true));
			// Any single confirmed row is enough; zero rows, or rows all unconfirmed, give false.
			if (operacaoFaturamentoResultList.Count > 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens its own entity manager and delegates to the overload that checks IsGerado.
		/// </summary>
		public static Boolean HasFaturamentoGerado(OperacaoVO operacao) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				return HasFaturamentoGerado(em, operacao);
			}
		}

		/// <summary>
		/// True as soon as any billing row of the operation has been generated (posted), whatever
		/// its type or return flag.
		/// </summary>
		public static Boolean HasFaturamentoGerado(IEntityManager em, OperacaoVO operacao) {
			// Like HasFaturamentoConfirmado, this fetches only Ids and compares the count with
			// zero. FinalizarFaturamento relies on it to refuse billing a sale twice.
			OperacaoFaturamentoReceberVO operacaoFaturamentoVO = new OperacaoFaturamentoReceberVO();
			return em.GetAllList<OperacaoFaturamentoReceberVO>(operacaoFaturamentoVO, ExpressionList.New(() => operacaoFaturamentoVO.Id), DetachedCriteria.New(() => operacaoFaturamentoVO.Operacao.Id == operacao.Id, () => operacaoFaturamentoVO.Operacao.Empresa.Id == operacao.Empresa.Id, () => operacaoFaturamentoVO.IsGerado == true)).Count > 0;
		}

		#endregion	

		#region Validacao

		/// <summary>
		/// Checks that the confirmed amounts launched for the operation cover valorTotal and throws
		/// instead of returning false when they do not, so true is the only possible return value.
		/// For example, valorTotal 100 with 80 launched throws; 100 or 120 launched passes, so
		/// overpayment is accepted.
		/// </summary>
		public static Boolean ValidaFaturamento(IEntityManager em, OperacaoVO operacao, decimal valorTotal, bool isDevolucao) {
			// The isConfirmado argument is left at its default here; GetTotalLancado passes true
			// to each part, so only confirmed rows count. For returns, both this total and the
			// valorTotal built by GerarFaturamento are negative.
			Decimal totalLancado = GetTotalLancado(em, operacao, isDevolucao);
			if (totalLancado < valorTotal) {
				throw new Exception("O valor lançado não atingiu o valor total da operação.");
			}
			return true;
		}
		#endregion

		#region GerarFaturamento

		/// <summary>
		/// Transactional entry point: opens an entity manager, runs the whole generation in one
		/// transaction and commits only if every row was processed.
		/// </summary>
		public static void GerarFaturamento(EmpresaVO empresa, UsuarioVO usuario, String operacaoPrimaryKey, String pessoaPrimaryKey, Decimal valorTotal, TipoOperacaoFinanceiraEnum tipoOperacao, Boolean isDevolucao, Boolean isFornecedor = false) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				try {
					// Everything after this point, including validation and all Gerar writes,
					// belongs to the same transaction.
					em.BeginTransaction();
					GerarFaturamento(em, empresa, usuario, operacaoPrimaryKey, pessoaPrimaryKey, valorTotal, tipoOperacao, isDevolucao, isFornecedor);
					em.CommitTransaction();
				}
				catch {
					// Any failure, such as a validation message or a missing register, undoes
					// every record written for earlier rows before the exception goes back to the
					// caller.
					em.RollbackTransaction();
					// The bare throw rethrows the original exception with its stack trace intact.
					throw;
				}
			}
		}

		/// <summary>
		/// Resolves the operation and its customer from primary-key strings, rejects operations
		/// whose billing rows are missing or already generated, flips the sign of valorTotal for
		/// returns and calls FinalizarFaturamento on the same entity manager.
		/// </summary>
		public static void GerarFaturamento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, String operacaoPrimaryKey, String pessoaPrimaryKey, Decimal valorTotal, TipoOperacaoFinanceiraEnum tipoOperacao, Boolean isDevolucao, Boolean isFornecedor = false) {
			OperacaoVO operacaoVO = new OperacaoVO();
			// Loads the operation from its primary-key string, fetching only Id and company id,
			// which are all the later queries and records need from it.
			operacaoVO = em.GetEntityByCriteria<OperacaoVO>(operacaoVO, ExpressionList.New(() => operacaoVO.Id, () => operacaoVO.Empresa.Id), DetachedCriteria.NewFromKeys(operacaoVO, operacaoPrimaryKey));
			var materialJaTemFaturamentoVO = new OperacaoFaturamentoReceberVO();
			// Reads every billing row of the operation, with only Id and IsGerado, to decide
			// whether generation may go ahead.
			var resultMaterialJaTem = em.GetAllList<OperacaoFaturamentoReceberVO>(materialJaTemFaturamentoVO, ExpressionList.New(() => materialJaTemFaturamentoVO.Id, () => materialJaTemFaturamentoVO.IsGerado), DetachedCriteria.New(() => materialJaTemFaturamentoVO.Operacao.Id == operacaoVO.Id, () => materialJaTemFaturamentoVO.Operacao.Empresa.Id == operacaoVO.Empresa.Id));
			// An operation with no billing rows at all cannot be invoiced.
			if (resultMaterialJaTem.Count == 0) {
				throw new Exception("Não existe nenhum faturamento para esta operação.");
			}
			// The rule differs by kind. A sale is refused as soon as any row is generated, while a
			// return is refused only when every row is. With rows [generated, pending], a sale
			// throws and a return proceeds; with [generated, generated], both throw.
			if (!isDevolucao) {
				if (resultMaterialJaTem.Any(x => x.IsGerado)) {
					throw new Exception("Financeiro já gerado para esta operação.");
				}
			} else {
				if (resultMaterialJaTem.All(x => x.IsGerado)) {
					throw new Exception("Financeiro já gerado para esta operação.");
				}
			}

			// This instance only carries the primary key, so its Id can be used in the customer
			// lookup; it is never loaded or saved.
			PessoaVW pessoa = new PessoaVW();
			pessoa.SetPrimaryKey(pessoaPrimaryKey);
			ClienteVW cliente = new ClienteVW();
			// Finds the customer whose person matches the key, fetching only the ids and the
			// person's name. Downstream code uses Cliente.Pessoa for the movements and Cliente for
			// the contracts.
			cliente = em.GetEntityByCriteria<ClienteVW>(cliente,
				ExpressionList.New(() => cliente.Id,
								   () => cliente.Pessoa.Id,
				                   () => cliente.Pessoa.NomeRazao),
				DetachedCriteria.New(() => cliente.Pessoa.Id == pessoa.Id));

			// A person without a customer record stops generation before anything is written.
			if(cliente is null) {
				throw new Exception("Cliente inexistente para esta pessoa.");
			}

			// Returns are validated against a negative total, matching the negated sums of
			// GetTotalLancado. For example, a return of 150 becomes -150.
			if(isDevolucao) {
				valorTotal *= -1;
			}

			// Hands over on the same entity manager, so finalization shares the caller's
			// transaction; observacao is left null here.
			FinalizarFaturamento(em, empresa, operacaoVO, usuario, cliente, valorTotal, tipoOperacao, isDevolucao, isFornecedor: isFornecedor);
		}

		/// <summary>
		/// Transactional entry point for callers that already hold the operation and customer
		/// objects and may supply an extra observacao. It commits on success and rolls back and
		/// rethrows on any failure.
		/// </summary>
		public static void FinalizarFaturamento(EmpresaVO empresa, OperacaoVO operacao, UsuarioVO usuario, ClienteVW cliente, Decimal valorTotal, TipoOperacaoFinanceiraEnum tipoOperacaoFinanceiraOrigem, Boolean isDevolucao, String observacao = null, bool isFornecedor = false) {

			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				try {
					em.BeginTransaction();

					// All validation and generation run inside the transaction opened just above.
					FinalizarFaturamento(em, empresa, operacao, usuario, cliente, valorTotal, tipoOperacaoFinanceiraOrigem, isDevolucao, observacao, isFornecedor);

					em.CommitTransaction();
				}
				catch {
					em.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Validates the launched totals, then turns each pending billing row of the operation into
		/// financial records according to its payment means. The caller must supply an operation
		/// with Id and company id, and a customer whose Pessoa is set, because every Gerar method
		/// reads Cliente.Pessoa or Cliente.
		/// </summary>
		public static void FinalizarFaturamento(IEntityManager em, EmpresaVO empresa, OperacaoVO operacao, UsuarioVO usuario, ClienteVW cliente, Decimal valorTotal, TipoOperacaoFinanceiraEnum tipoOperacaoFinanceiraOrigem, Boolean isDevolucao, String observacao = null, bool isFornecedor = false) {
			// Validation runs before any write, so an underpaid operation throws without leaving
			// partial records.
			ValidaFaturamento(em, operacao, valorTotal, isDevolucao);
			if (!isDevolucao) {
				// A sale with any generated row cannot be billed again. Returns skip this because
				// they are expected to follow a confirmed sale.
				if (HasFaturamentoGerado(em, operacao)) {
					throw new Exception("Não é possível faturar uma operação ja faturada.");
				}
			}
			var operacaoFaturamentoVO = new OperacaoFaturamentoReceberVO();
			// Only rows not yet generated are picked up, which keeps a row from producing
			// financial records twice across repeated runs.
			DetachedCriteria detachedCriteria = DetachedCriteria.New(() => operacaoFaturamentoVO.Operacao.Id == operacao.Id, () => operacaoFaturamentoVO.Operacao.Empresa.Id == operacao.Empresa.Id, () => operacaoFaturamentoVO.IsGerado == false);
			// Returns additionally restrict processing to rows flagged as return rows; for sales
			// no return-flag filter is added.
			if (isDevolucao) {
				detachedCriteria.Add(() => operacaoFaturamentoVO.IsDevolucao == true);
			}
			// Loads the fields the Gerar methods read from each row: register and treasury, bank
			// and cheque data, card authorization and document numbers, cost centre, payment means
			// and amounts.
			IList<OperacaoFaturamentoReceberVO> operacaoFaturamentoList = em.GetAllList<OperacaoFaturamentoReceberVO>(operacaoFaturamentoVO,
				ExpressionList.New(() => operacaoFaturamentoVO.Id,
								   () => operacaoFaturamentoVO.Tesouraria.Id,
								   () => operacaoFaturamentoVO.Registradora.Id,
								   () => operacaoFaturamentoVO.Tipo,
								   () => operacaoFaturamentoVO.Agencia,
								   () => operacaoFaturamentoVO.Banco.Id,
								   () => operacaoFaturamentoVO.CentroCusto.Id,
								   () => operacaoFaturamentoVO.CpfCnpjEmitente,
								   () => operacaoFaturamentoVO.Emitente,
								   () => operacaoFaturamentoVO.Fone,
								   () => operacaoFaturamentoVO.FormaPagamento.Id,
								   () => operacaoFaturamentoVO.FormaPagamento.MeioPagamento,
								   () => operacaoFaturamentoVO.FormaPagamento.CentroCusto.Id,
								   () => operacaoFaturamentoVO.IsConfirmado,
								   () => operacaoFaturamentoVO.IsGerado,
								   () => operacaoFaturamentoVO.IsDevolucao,
								   () => operacaoFaturamentoVO.IsFornecedor,
								   () => operacaoFaturamentoVO.NumeroAutorizacao,
								   () => operacaoFaturamentoVO.NumeroConta,
								   () => operacaoFaturamentoVO.NumeroDoc,
								   () => operacaoFaturamentoVO.Operacao.Id,
								   () => operacaoFaturamentoVO.Operacao.Empresa.Id,
								   () => operacaoFaturamentoVO.QtdParcelas,
								   () => operacaoFaturamentoVO.TipoOperacaoFinanceira,
								   () => operacaoFaturamentoVO.ValorFatura,
								   () => operacaoFaturamentoVO.ValorPago), detachedCriteria);
			// If every row is already generated, or a return has no pending return rows, nothing
			// can be invoiced and this throws.
			if(operacaoFaturamentoList.Count == 0) {
				throw new Exception("Não há nenhum faturamento lançado.");
			}
			// Rows are processed one at a time in the order the query returns them. An exception
			// on a later row aborts the loop, and the transactional wrappers then roll back the
			// records written for earlier rows.
			foreach(OperacaoFaturamentoReceberVO operacaoFaturamento in operacaoFaturamentoList) {
				// Empty template used only by the parcel query in the deferred-payment branch; it
				// is created for every row but read only there.
				OperacaoFaturamentoReceberParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();
				// The Dinheiro flag is tested before any id comparison, so a cash payment means
				// always goes to a treasury or register movement, never to the branches below.
				if(operacaoFaturamento.FormaPagamento.MeioPagamento.Dinheiro) {
					// A row tied to a treasury posts the cash movement there, using the row's own
					// cost centre; otherwise it must go through a cash register.
					if(operacaoFaturamento.Tesouraria != null) {
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							Cliente = cliente,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = operacaoFaturamento.CentroCusto,
							Tesouraria = operacaoFaturamento.Tesouraria,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarDebitoTesouraria(em, args);
					} else {
						// The register comes from the billing row itself, not from the user's
						// default register as in the credit and voucher branches.
						var registradora = operacaoFaturamento.Registradora;
						if(registradora is null) {
							throw new Exception("Este usuário não possui registradora.");
						}
						// The register must have an open session, because the cash movement is
						// posted against that session, not against the register itself.
						var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora, null);
						if(registradoraAbertura == null) {
							throw new Exception("Não há nenhuma registradora aberta para este usuário.");
						}
						// In the register path the cost centre comes from the payment means,
						// unlike the treasury path, which takes it from the row.
						FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							Cliente = cliente,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = centroCusto,
							RegistradoraAbertura = registradoraAbertura,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarDebitoRegistradora(em, args);
					}
				} else if(operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Credito)) {
					var registradoraPadraoVO = RegistradoraBusiness.GetRegistradoraPadrao(em, empresa, usuario);
					if(registradoraPadraoVO is null) {
						throw new Exception("Este usuário não possui registradora.");
					}
					var registradoraAberturaVO = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraPadraoVO, null);
					if(registradoraAberturaVO is null) {
						throw new Exception("Não há nenhuma registradora aberta para este usuário.");
					}
					// The args carry the open session and the customer. The credit methods pass
					// these args whole to the register-document helper and use Cliente.Pessoa for
					// the movement.
					OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
						Empresa = empresa,
						Usuario = usuario,
						Operacao = operacao,
						OperacaoFaturamentoReceber = operacaoFaturamento,
						CentroCusto = operacaoFaturamento.CentroCusto,
						RegistradoraAbertura = registradoraAberturaVO,
						TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
						Cliente = cliente,
						Observacao = observacao,
						IsDevolucao = isDevolucao
					};
					// A supplier operation posts the amount to supplier credit; otherwise it
					// becomes customer credit.
					if (isFornecedor)
						GerarFinanceiroCreditoFornecedorPositivo(em, args);
					else {
						GerarFinanceiroCreditoPositivo(em, args);
					}
				} else if(operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Vale)) {
					var registradoraPadraoVO = RegistradoraBusiness.GetRegistradoraPadrao(em, empresa, usuario);
					if(registradoraPadraoVO is null) {
						throw new Exception("Este usuário não possui registradora.");
					}
					var registradoraAberturaVO = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraPadraoVO, null);
					if(registradoraAberturaVO is null) {
						throw new Exception("Não há nenhuma registradora aberta para este usuário.");
					}
					OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
						Empresa = empresa,
						Usuario = usuario,
						Operacao = operacao,
						OperacaoFaturamentoReceber = operacaoFaturamento,
						CentroCusto = operacaoFaturamento.CentroCusto,
						RegistradoraAbertura = registradoraAberturaVO,
						TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
						Cliente = cliente,
						Observacao = observacao,
						IsDevolucao = isDevolucao
					};
					// Creates a voucher, a receipt, a register document and a credit movement
					// linked to the voucher.
					GerarFinanceiroValePositivo(em, args);
				} else {
					// Deferred-payment types need their instalments, loaded by billing row id plus
					// operation id and company. The list may be empty, in which case the contract
					// builders fail on First() before saving the contract.
					IList<OperacaoFaturamentoReceberParcelaVO> operacaoFaturamentoParcelaList = em.GetAllList<OperacaoFaturamentoReceberParcelaVO>(operacaoFaturamentoParcela, ExpressionList.New(() => operacaoFaturamentoParcela), DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Id == operacaoFaturamento.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Id == operacaoFaturamento.Operacao.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoReceber.Operacao.Empresa.Id == operacaoFaturamento.Operacao.Empresa.Id));
					// Duplicata, cheque and boleto are matched by payment means id and card by the
					// Cartao flag. A row matching none of the branches is left with IsGerado
					// false.
					if(operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Duplicata)) {
						FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = centroCusto,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Cliente = cliente,
							OperacaoFaturamentoReceberParcelaList = operacaoFaturamentoParcelaList,
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarFinanceiroDuplicata(em, args);
					} else if(operacaoFaturamento.FormaPagamento.MeioPagamento.Cartao) {
						FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = centroCusto,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Cliente = cliente,
							OperacaoFaturamentoReceberParcelaList = operacaoFaturamentoParcelaList,
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarFinanceiroCartao(em, args);
					} else if(operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Cheque)) {
						FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = centroCusto,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Cliente = cliente,
							OperacaoFaturamentoReceberParcelaList = operacaoFaturamentoParcelaList,
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarFinanceiroCheque(em, args);
					} else if(operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Boleto)) {
						FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
						OperacaoFaturamentoReceberArgs args = new OperacaoFaturamentoReceberArgs() {
							Empresa = empresa,
							Usuario = usuario,
							Operacao = operacao,
							OperacaoFaturamentoReceber = operacaoFaturamento,
							CentroCusto = centroCusto,
							TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
							Cliente = cliente,
							OperacaoFaturamentoReceberParcelaList = operacaoFaturamentoParcelaList,
							Cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, empresa, false),
							Observacao = observacao,
							IsDevolucao = isDevolucao
						};
						GerarFinanceiroBoleto(em, args);
					}
				}
			}
		}

		#endregion 

		#region GerarDebitoTesouraria

		/// <summary>
		/// Posts a cash row to a treasury. It creates the receipt, inserts a treasury cash movement
		/// linked to that receipt, and then marks the billing row confirmed and generated, all on
		/// the caller's entity manager.
		/// </summary>
		public static void GerarDebitoTesouraria(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			// The format places the origin operation type's description at {1} and the operation
			// id at {0}, so the arguments are listed in the opposite order to their positions in
			// the text.
			String observacao = String.Format("Faturamento de {1} à Vista. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			// The cost centre is checked only after the text is built but before any write, so a
			// missing cost centre leaves nothing saved for this row.
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			// The receipt records the payment means, the invoiced amount, the origin operation
			// type and the treasury cash type.
			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.TesourariaEspecie, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// The receipt is saved before the movement so the movement can point to it.
			em.Save(recebimento);

			decimal valorMovimentacao;
			// The movement amount is always zero or negative. An invoice of 150 becomes -150, and
			// an already negative -150 stays -150.
			if(args.OperacaoFaturamentoReceber.ValorFatura < 0) {
				valorMovimentacao = args.OperacaoFaturamentoReceber.ValorFatura;
			} else {
				valorMovimentacao = args.OperacaoFaturamentoReceber.ValorFatura * -1;
			}

			// The movement is tied to the customer's person and to the treasury taken from the
			// args. Its document text is the formatted operation id.
			var movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, args.Tesouraria, valorMovimentacao, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), persisted: true, dataParam: null);
			movimentacao.OperacaoRecebimento = recebimento;
			// Only the receipt link is written in this second save, leaving the rest of the
			// movement as the insert produced it.
			em.Save(movimentacao, ExpressionList.New(() => movimentacao.OperacaoRecebimento));

			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			// The save is limited to the two flags, so the other fields loaded for this row are
			// not written back.
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion

		#region GerarDebitoRegistradora

		/// <summary>
		/// Same flow as the treasury version, but the cash movement goes to the open register
		/// session carried in the args and the receipt is typed as a register cash receipt.
		/// </summary>
		public static void GerarDebitoRegistradora(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			// As in the treasury text, {1} is the origin type's description and {0} the operation
			// id.
			String observacao = String.Format("Faturamento à Receber de {1} à Vista. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			// A register row uses the payment means' cost centre, so a payment means without one
			// fails here.
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.RegistradoraEspecie, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// The receipt must exist before the movement that references it is linked.
			em.Save(recebimento);

			decimal valorMovimentacao;
			// Forces the register movement to a non-positive amount: 80 becomes -80, and -80 stays
			// -80.
			if(args.OperacaoFaturamentoReceber.ValorFatura < 0) {
				valorMovimentacao = args.OperacaoFaturamentoReceber.ValorFatura;
			} else {
				valorMovimentacao = args.OperacaoFaturamentoReceber.ValorFatura * -1;
			}

			// Posts the movement to the open session in args.RegistradoraAbertura.
			RegistradoraMovimentacaoEspecieVO movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, args.RegistradoraAbertura, valorMovimentacao, 0.00m, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), persisted: true, dataParam: null);
			movimentacao.OperacaoRecebimento = recebimento;
			// Second save writes only the link to the receipt.
			em.Save(movimentacao, ExpressionList.New(() => movimentacao.OperacaoRecebimento));

			args.OperacaoFaturamentoReceber.IsGerado = true;
			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			// Flags written last, after every record for this row has been saved.
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion

		#region GerarFinanceiroCreditoPositivo

		/// <summary>
		/// Records payment by customer credit: a credit receipt, a register document numbered from
		/// the operation, and a credit movement for the invoiced amount, all linked to the same
		/// receipt.
		/// </summary>
		public static void GerarFinanceiroCreditoPositivo(IEntityManager em, OperacaoFaturamentoReceberArgs args) {

			// The suffix for returns is appended below, so the text differs only by that ending
			// between sale and return.
			String observacao = String.Format("Faturamento de {1} com Crédito. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			// The receipt is typed as credit, whatever the origin operation type.
			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.Credito, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			em.Save(recebimento);

			// The document number is "OP" followed by the operation id with no decimals, for
			// example "OP42". The args passed along include the open session found in
			// FinalizarFaturamento.
			var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumentoReceber(args, String.Format("OP{0:0}", args.Operacao.Id), observacao, FaturamentoTipoEnum.Credito);
			registradoraMovimentacaoDocumento.OperacaoRecebimento = recebimento;
			em.Save(registradoraMovimentacaoDocumento);

			// Unlike the cash movements, the credit movement takes ValorFatura with its sign
			// unchanged and has no voucher attached.
			var movimentacao = CreditoBusiness.InserirMovimentacao(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, args.OperacaoFaturamentoReceber.ValorFatura, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), persisted: true, dataParam: null, vale: null);
			movimentacao.OperacaoRecebimento = recebimento;
			// Links the movement to the receipt and saves only that field.
			em.Save(movimentacao, ExpressionList.New(() => movimentacao.OperacaoRecebimento));

			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			// Flags are set last, so a failure earlier leaves this row pending inside the
			// rolled-back transaction.
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion

		#region GerarFinanceiroValePositivo

		/// <summary>
		/// Pays with a voucher: creates the voucher, then follows the same receipt, register
		/// document and credit movement steps as the credit method, with the movement linked to the
		/// new voucher.
		/// </summary>
		public static void GerarFinanceiroValePositivo(IEntityManager em, OperacaoFaturamentoReceberArgs args) {

			String observacao = String.Format("Faturamento de {1} com Crédito. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			// The voucher number joins the sale-origin enum's integer value, the company id padded
			// to two digits and the operation id padded to ten. Company 3 and operation 42 give
			// that integer followed by "03" and "0000000042".
			String numeroDocumento = String.Format("{0}{1:00}{2:0000000000}", ConvertibleUtils.ToInteger(TipoValeOrigemEnum.Venda), args.Empresa.Id, args.Operacao.Id);

			// The voucher is issued for the negated invoice amount, with the customer's person in
			// both person arguments.
			var valeCredito = CreditoBusiness.GerarValeCredito(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, args.Cliente.Pessoa, args.OperacaoFaturamentoReceber.ValorFatura * -1, numeroDocumento, TipoOperacaoFinanceiraEnum.Vale, 0.00m, false, false, dataParam: null);
			((PelnoDexPersistableEntity)valeCredito).Persisted = true;
			// The voucher is saved before the movement at the end, which references it.
			em.Save(valeCredito, ExpressionList.New(() => valeCredito.Persisted));

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.Credito, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			em.Save(recebimento);

			// The register document uses the Credito billing type and the same "OP" number format
			// as the credit method.
			var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumentoReceber(args, String.Format("OP{0:0}", args.Operacao.Id), observacao, FaturamentoTipoEnum.Credito);
			registradoraMovimentacaoDocumento.OperacaoRecebimento = recebimento;
			em.Save(registradoraMovimentacaoDocumento);

			// The movement carries the voucher created above, tying the credit movement to it.
			var movimentacao = CreditoBusiness.InserirMovimentacao(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, args.OperacaoFaturamentoReceber.ValorFatura, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), persisted: true, dataParam: null, vale: valeCredito);
			movimentacao.OperacaoRecebimento = recebimento;
			em.Save(movimentacao, ExpressionList.New(() => movimentacao.OperacaoRecebimento));

			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			// Marks the row done after every related record is saved.
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}
		#endregion

		#region GerarFinanceiroCreditoFornecedorPositivo
		/// <summary>
		/// Posts a row of a supplier operation to supplier credit instead of customer credit, and
		/// also sets IsFornecedor on the billing row.
		/// </summary>
		public static void GerarFinanceiroCreditoFornecedorPositivo(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			String observacao = String.Format("Faturamento de {1} com Crédito de Fornecedor. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}

			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			// The receipt is typed as supplier credit.
			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.CreditoFornecedor, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			em.Save(recebimento);

			var valor = args.OperacaoFaturamentoReceber.ValorFatura;

			// The supplier credit movement is posted with the negated invoice amount: 120 becomes
			// -120, and -120 becomes 120.
			var movimentacao = CreditoFornecedorBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Cliente.Pessoa, (valor * -1), centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), persisted: true, dataParam: null);
			movimentacao.OperacaoRecebimento = recebimento;
			em.Save(movimentacao, ExpressionList.New(() => movimentacao.OperacaoRecebimento));

			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			args.OperacaoFaturamentoReceber.IsFornecedor = true;
			// This save writes three flags, IsFornecedor among them, unlike the two-flag saves of
			// the other methods.
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado, () => args.OperacaoFaturamentoReceber.IsFornecedor));
		}
		#endregion

		#region GerarFinanceiroDuplicata

		/// <summary>
		/// Builds a receivable duplicata for one billing row. It ensures an inclusion record for
		/// the operation, creates a receipt, then a generic contract with a duplicata contract on
		/// top, and for each instalment a receivable parcel with its duplicata link.
		/// </summary>
		public static void GerarFinanceiroDuplicata(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			String observacao = String.Format("Faturamento à Receber de {1} em Duplicata. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			DuplicataReceberOperacaoInclusaoVO duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO();
			// One inclusion record per operation and company is reused, so a second duplicata row
			// of the same operation does not create another.
			duplicataInclusaoElretec = em.GetEntityByCriteria<DuplicataReceberOperacaoInclusaoVO>(duplicataInclusaoElretec, EntityUtils.GetCriteria(() => duplicataInclusaoElretec.Operacao.Id == args.Operacao.Id, () => duplicataInclusaoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));
			if(duplicataInclusaoElretec is null) {
				duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO();
				duplicataInclusaoElretec.Operacao = args.Operacao;
				((PelnoDexPersistableEntity)duplicataInclusaoElretec).Persisted = true;
				// Created only when missing, and saved before the receipt and contract records.
				em.Save(duplicataInclusaoElretec);
			}

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// When the payment means uses a maximum number of instalments, the receipt stores the
			// actual instalment count and the payment means' spacing in days.
			if(args.OperacaoFaturamentoReceber.FormaPagamento.UsaMaxParcelas) {
				recebimento.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
				recebimento.DiasEntreParcelas = args.OperacaoFaturamentoReceber.FormaPagamento.DiasEntreParcelas;
			}
			em.Save(recebimento);

			DocumentoSituacaoVO situacao = new DocumentoSituacaoVO();
			// The status is built from the Aberto id and marked as loaded, so it is used as a
			// reference without reading the status row. Contract and parcels share this one
			// instance.
			situacao.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
			situacao.MakeLoaded();

			DocumentoContratoReceberVO duplicataContratoReceberVO = new DocumentoContratoReceberVO();
			duplicataContratoReceberVO.OperacaoRecebimento = recebimento;
			duplicataContratoReceberVO.Cliente = args.Cliente;
			// Emission and due date come from the first instalment; with an empty list First()
			// throws InvalidOperationException before the contract is saved.
			duplicataContratoReceberVO.DataEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao;
			duplicataContratoReceberVO.HoraEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao.TimeOfDay;
			duplicataContratoReceberVO.DataVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento;
			duplicataContratoReceberVO.HoraVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento.TimeOfDay;
			duplicataContratoReceberVO.Empresa = args.Empresa;
			duplicataContratoReceberVO.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
			duplicataContratoReceberVO.ValorTotal = args.OperacaoFaturamentoReceber.ValorFatura;
			// A plain decimal division: 100 over 3 instalments gives about 33.33 with no rounding
			// here. Each parcel row below still stores its own instalment value, not this
			// quotient.
			duplicataContratoReceberVO.ValorPorParcela = (duplicataContratoReceberVO.ValorTotal / duplicataContratoReceberVO.QuantidadeParcelas);
			duplicataContratoReceberVO.Observacao = observacao;
			duplicataContratoReceberVO.Situacao = situacao;
			((PelnoDexPersistableEntity)duplicataContratoReceberVO).Persisted = true;
			// The contract must be saved before the duplicata contract and the parcels, which
			// reference it.
			em.Save(duplicataContratoReceberVO);

			DuplicataContratoReceberVO duplicataContratoReceber = new DuplicataContratoReceberVO();
			duplicataContratoReceber.DocumentoContratoReceber = duplicataContratoReceberVO;
			((PelnoDexPersistableEntity)duplicataContratoReceber).Persisted = true;
			em.Save(duplicataContratoReceber);

			// One receivable parcel and one duplicata parcel link per instalment, written in list
			// order.
			foreach(OperacaoFaturamentoReceberParcelaVO parcela in args.OperacaoFaturamentoReceberParcelaList) {
				DocumentoParcelaReceberVO docParc = new DocumentoParcelaReceberVO();
				docParc.Situacao = situacao;
				// Each parcel is stamped with the current date and time, while the contract's
				// emission comes from the first instalment.
				docParc.DataEmissao = DateTime.Now.Date;
				docParc.HoraEmissao = DateTime.Now.TimeOfDay;
				docParc.DataVencimento = parcela.Vencimento;
				docParc.HoraVencimento = parcela.Vencimento.TimeOfDay;
				docParc.Parcela = parcela.Parcela;
				docParc.ValorLiquidado = 0.00m;
				// Capital and remaining amount both start at the instalment value, and nothing is
				// liquidated yet.
				docParc.ValorCapitalTotal = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.ValorRestante = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.OperacaoRecebimento = recebimento;
				docParc.OperacaoGeradora = recebimento.Operacao;
				docParc.CentroCusto = centroCusto;
				docParc.DocumentoContratoReceber = duplicataContratoReceberVO;
				docParc.Tipo = DocumentoTipoEnum.Duplicata;
				// The daily interest rate is read from the company's financial preferences on
				// every iteration.
				docParc.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
				((PelnoDexPersistableEntity)docParc).Persisted = true;
				docParc.Observacoes = observacao + " Parcela " + docParc.Parcela.ToString();
				// The document number is generated from the parcel after its fields are set, so
				// the fields assigned above are available to the generator.
				docParc.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(docParc);
				// The financial record is assigned before the save, so it is written together with
				// the parcel.
				FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, docParc);

				em.Save(docParc);

				// Links the saved parcel to the duplicata contract created before the loop.
				var duplicataParcelaReceber = new DuplicataParcelaReceberVO() {
					DocumentoParcelaReceber = docParc,
					DuplicataContratoReceber = duplicataContratoReceber,
				};
				((PelnoDexPersistableEntity)duplicataParcelaReceber).Persisted = true;
				em.Save(duplicataParcelaReceber);
			}

			// Both flags are set, so this row is excluded from later runs.
			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion
		#region GerarFinanceiroCartao

		/// <summary>
		/// Builds a receivable card contract for one billing row, following the same steps as the
		/// duplicata method. The card contract also carries the card brand from the payment means
		/// and the authorization and document numbers from the row.
		/// </summary>
		public static void GerarFinanceiroCartao(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			String observacao = String.Format("Faturamento à Receber de {1} no Cartão. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			CartaoReceberOperacaoInclusaoVO chequeInclusaoElretec = new CartaoReceberOperacaoInclusaoVO();
			// Find-or-create of the card inclusion record for the operation and company; an
			// existing one is reused.
			chequeInclusaoElretec = em.GetEntityByCriteria<CartaoReceberOperacaoInclusaoVO>(chequeInclusaoElretec, EntityUtils.GetCriteria(() => chequeInclusaoElretec.Operacao.Id == args.Operacao.Id, () => chequeInclusaoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));
			if(chequeInclusaoElretec is null) {
				chequeInclusaoElretec = new CartaoReceberOperacaoInclusaoVO();
				chequeInclusaoElretec.Operacao = args.Operacao;
				((PelnoDexPersistableEntity)chequeInclusaoElretec).Persisted = true;
				em.Save(chequeInclusaoElretec);
			}

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// The instalment count and spacing are copied to the receipt only for payment means
			// that use maximum instalments.
			if(args.OperacaoFaturamentoReceber.FormaPagamento.UsaMaxParcelas) {
				recebimento.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
				recebimento.DiasEntreParcelas = args.OperacaoFaturamentoReceber.FormaPagamento.DiasEntreParcelas;
			}
			em.Save(recebimento);

			DocumentoSituacaoVO situacao = new DocumentoSituacaoVO();
			// Status reference built from the Aberto id without a database read, shared by the
			// contract and every parcel.
			situacao.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
			situacao.MakeLoaded();

			DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
			documentoContratoReceberVO.OperacaoRecebimento = recebimento;
			documentoContratoReceberVO.Cliente = args.Cliente;
			// The contract's dates come from the first instalment, so an empty instalment list
			// throws here.
			documentoContratoReceberVO.DataEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao;
			documentoContratoReceberVO.HoraEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao.TimeOfDay;
			documentoContratoReceberVO.DataVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento;
			documentoContratoReceberVO.HoraVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento.TimeOfDay;
			documentoContratoReceberVO.Empresa = args.Empresa;
			documentoContratoReceberVO.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
			documentoContratoReceberVO.ValorTotal = args.OperacaoFaturamentoReceber.ValorFatura;
			// Per-parcel value stored on the contract: 250 over 2 instalments gives 125.
			documentoContratoReceberVO.ValorPorParcela = (documentoContratoReceberVO.ValorTotal / documentoContratoReceberVO.QuantidadeParcelas);
			documentoContratoReceberVO.Observacao = observacao;
			documentoContratoReceberVO.Situacao = situacao;
			((PelnoDexPersistableEntity)documentoContratoReceberVO).Persisted = true;
			em.Save(documentoContratoReceberVO);

			CartaoContratoReceberVO cartaoContratoReceberVO = new CartaoContratoReceberVO();
			cartaoContratoReceberVO.DocumentoContratoReceber = documentoContratoReceberVO;
			// The brand comes from the payment means, while the authorization and document numbers
			// come from the billing row.
			cartaoContratoReceberVO.BandeiraCartao = args.OperacaoFaturamentoReceber.FormaPagamento.BandeiraCartao;
			cartaoContratoReceberVO.NumeroAutorizacao = args.OperacaoFaturamentoReceber.NumeroAutorizacao;
			cartaoContratoReceberVO.NumeroDoc = args.OperacaoFaturamentoReceber.NumeroDoc;
			((PelnoDexPersistableEntity)cartaoContratoReceberVO).Persisted = true;
			em.Save(cartaoContratoReceberVO);

			// Each instalment becomes a receivable parcel of type Cartao, linked to the card
			// contract through its own link record.
			foreach(OperacaoFaturamentoReceberParcelaVO parcela in args.OperacaoFaturamentoReceberParcelaList) {
				DocumentoParcelaReceberVO docParc = new DocumentoParcelaReceberVO();
				docParc.Situacao = situacao;
				docParc.DataEmissao = DateTime.Now.Date;
				docParc.HoraEmissao = DateTime.Now.TimeOfDay;
				docParc.DataVencimento = parcela.Vencimento;
				docParc.HoraVencimento = parcela.Vencimento.TimeOfDay;
				docParc.Parcela = parcela.Parcela;
				docParc.ValorLiquidado = 0.00m;
				// Both capital and remaining amount start at the instalment value, converted to
				// decimal.
				docParc.ValorCapitalTotal = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.ValorRestante = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.OperacaoRecebimento = recebimento;
				docParc.OperacaoGeradora = recebimento.Operacao;
				docParc.CentroCusto = centroCusto;
				docParc.DocumentoContratoReceber = documentoContratoReceberVO;
				docParc.Tipo = DocumentoTipoEnum.Cartao;
				docParc.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
				((PelnoDexPersistableEntity)docParc).Persisted = true;
				docParc.Observacoes = observacao + " Parcela " + docParc.Parcela.ToString();
				// The document number is generated once the parcel is fully populated.
				docParc.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(docParc);
				// The financial record is set before the parcel is saved.
				FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, docParc);

				em.Save(docParc);

				var cartaoParcelaReceberVO = new CartaoParcelaReceberVO() { DocumentoParcelaReceber = docParc, CartaoContratoReceber = cartaoContratoReceberVO };
				((PelnoDexPersistableEntity)cartaoParcelaReceberVO).Persisted = true;
				// The link between parcel and card contract is saved after the parcel it
				// references.
				em.Save(cartaoParcelaReceberVO);
			}

			// Both flags are set, so this row is excluded from later runs.
			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion

		#region GerarFinanceiroCheque

		/// <summary>
		/// Builds a receivable cheque contract for one billing row. Each instalment becomes a
		/// parcel plus a cheque record that copies the bank, branch, account, issuer and phone data
		/// from the row, with its own cheque number from the instalment.
		/// </summary>
		public static void GerarFinanceiroCheque(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			String observacao = String.Format("Faturamento à Receber de {1} em Cheque. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			ChequeReceberOperacaoInclusaoVO inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO();
			// One cheque inclusion record per operation and company, created only if none exists.
			inclusaoChequeElretec = em.GetEntityByCriteria<ChequeReceberOperacaoInclusaoVO>(inclusaoChequeElretec, EntityUtils.GetCriteria(() => inclusaoChequeElretec.Operacao.Id == args.Operacao.Id, () => inclusaoChequeElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));
			if(inclusaoChequeElretec is null) {
				inclusaoChequeElretec = new ChequeReceberOperacaoInclusaoVO();
				inclusaoChequeElretec.Operacao = args.Operacao;
				((PelnoDexPersistableEntity)inclusaoChequeElretec).Persisted = true;
				em.Save(inclusaoChequeElretec);
			}

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoChequeReceber, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// The receipt records the instalment count and spacing only when the payment means
			// uses maximum instalments.
			if(args.OperacaoFaturamentoReceber.FormaPagamento.UsaMaxParcelas) {
				recebimento.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
				recebimento.DiasEntreParcelas = args.OperacaoFaturamentoReceber.FormaPagamento.DiasEntreParcelas;
			}
			em.Save(recebimento);

			DocumentoSituacaoVO situacao = new DocumentoSituacaoVO();
			// Aberto status used by id, without a read, for the contract and all its parcels.
			situacao.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
			situacao.MakeLoaded();

			DocumentoContratoReceberVO chequeContratoReceberVO = new DocumentoContratoReceberVO();
			chequeContratoReceberVO.OperacaoRecebimento = recebimento;
			chequeContratoReceberVO.Cliente = args.Cliente;
			// The first instalment provides the contract's emission and due dates, so the list
			// must not be empty.
			chequeContratoReceberVO.DataEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao;
			chequeContratoReceberVO.HoraEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao.TimeOfDay;
			chequeContratoReceberVO.DataVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento;
			chequeContratoReceberVO.HoraVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento.TimeOfDay;
			chequeContratoReceberVO.Empresa = args.Empresa;
			chequeContratoReceberVO.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
			chequeContratoReceberVO.ValorTotal = args.OperacaoFaturamentoReceber.ValorFatura;
			// Contract value per parcel: 300 over 3 cheques gives 100. The parcels themselves keep
			// the individual instalment values.
			chequeContratoReceberVO.ValorPorParcela = (chequeContratoReceberVO.ValorTotal / chequeContratoReceberVO.QuantidadeParcelas);
			chequeContratoReceberVO.Observacao = observacao;
			chequeContratoReceberVO.Situacao = situacao;
			((PelnoDexPersistableEntity)chequeContratoReceberVO).Persisted = true;
			em.Save(chequeContratoReceberVO);

			ChequeContratoReceberVO chequeContratoReceber = new ChequeContratoReceberVO();
			chequeContratoReceber.DocumentoContratoReceber = chequeContratoReceberVO;
			((PelnoDexPersistableEntity)chequeContratoReceber).Persisted = true;
			em.Save(chequeContratoReceber);

			// One receivable parcel and one cheque record per instalment.
			foreach(OperacaoFaturamentoReceberParcelaVO parcela in args.OperacaoFaturamentoReceberParcelaList) {
				DocumentoParcelaReceberVO docParc = new DocumentoParcelaReceberVO();
				docParc.Situacao = situacao;
				docParc.DataEmissao = DateTime.Now.Date;
				docParc.HoraEmissao = DateTime.Now.TimeOfDay;
				docParc.DataVencimento = parcela.Vencimento;
				docParc.HoraVencimento = parcela.Vencimento.TimeOfDay;
				docParc.Parcela = parcela.Parcela;
				docParc.ValorLiquidado = 0.00m;
				docParc.ValorCapitalTotal = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.ValorRestante = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.OperacaoRecebimento = recebimento;
				docParc.OperacaoGeradora = recebimento.Operacao;
				docParc.CentroCusto = centroCusto;
				docParc.DocumentoContratoReceber = chequeContratoReceberVO;
				docParc.Tipo = DocumentoTipoEnum.Cheque;
				// Daily interest rate from the company preferences, read for each parcel.
				docParc.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
				((PelnoDexPersistableEntity)docParc).Persisted = true;
				docParc.Observacoes = observacao + " Parcela " + docParc.Parcela.ToString();
				docParc.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(docParc);
				// The financial record is assigned before the parcel's save.
				FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, docParc);

				em.Save(docParc);

				ChequeParcelaReceberVO chequeParcelaReceberVO = new ChequeParcelaReceberVO();
				chequeParcelaReceberVO.DocumentoParcelaReceber = docParc;
				((PelnoDexPersistableEntity)chequeParcelaReceberVO).Persisted = true;
				chequeParcelaReceberVO.Agencia = args.OperacaoFaturamentoReceber.Agencia;
				// When the row has a bank, the cheque gets a new bank reference holding only the
				// id and marked as loaded, so no bank row is read.
				if(args.OperacaoFaturamentoReceber.Banco != null) {
					chequeParcelaReceberVO.Banco = new FinanceiroBancoVO();
					chequeParcelaReceberVO.Banco.SetEntityId(args.OperacaoFaturamentoReceber.Banco.Id);
					chequeParcelaReceberVO.Banco.MakeLoaded();
				}
				chequeParcelaReceberVO.ChequeContratoReceber = chequeContratoReceber;
				chequeParcelaReceberVO.CpfCnpjEmitente = args.OperacaoFaturamentoReceber.CpfCnpjEmitente;
				chequeParcelaReceberVO.Emitente = args.OperacaoFaturamentoReceber.Emitente;
				chequeParcelaReceberVO.Fone = args.OperacaoFaturamentoReceber.Fone;
				chequeParcelaReceberVO.NumeroConta = args.OperacaoFaturamentoReceber.NumeroConta;
				// The cheque number is the only cheque field taken from the instalment; all the
				// other bank data is shared by every cheque of the row.
				chequeParcelaReceberVO.NumeroCheque = parcela.NumeroCheque;
				((PelnoDexPersistableEntity)chequeParcelaReceberVO).Persisted = true;

				// Saved after its parcel and contract, both of which it references.
				em.Save(chequeParcelaReceberVO);
			}

			// Both flags are set, so this row is excluded from later runs.
			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}
		#endregion

		#region GerarFinanceiroBoleto

		/// <summary>
		/// Builds a receivable boleto contract for one billing row, following the same steps as the
		/// duplicata method. Each parcel's boleto record carries the cedente passed in the args and
		/// is marked as self-issued.
		/// </summary>
		public static void GerarFinanceiroBoleto(IEntityManager em, OperacaoFaturamentoReceberArgs args) {
			String observacao = String.Format("Faturamento à Receber de {1} no Boleto. Operação No.: {0}", args.Operacao.Id, EnumUtils.Description(args.TipoOperacaoFinanceiraOrigem));
			FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
			if(args.IsDevolucao) {
				observacao += " de Devolução";
			}
			if(args.CentroCusto is null) {
				throw new Exception("Centro de custo inválido para esta forma de pagamento.");
			}

			BoletoReceberOperacaoInclusaoVO inclusaoBoletoElretec = new BoletoReceberOperacaoInclusaoVO();
			// Reuses or creates the boleto inclusion record of the operation and company.
			inclusaoBoletoElretec = em.GetEntityByCriteria<BoletoReceberOperacaoInclusaoVO>(inclusaoBoletoElretec, EntityUtils.GetCriteria(() => inclusaoBoletoElretec.Operacao.Id == args.Operacao.Id, () => inclusaoBoletoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));
			if(inclusaoBoletoElretec is null) {
				inclusaoBoletoElretec = new BoletoReceberOperacaoInclusaoVO();
				inclusaoBoletoElretec.Operacao = args.Operacao;
				((PelnoDexPersistableEntity)inclusaoBoletoElretec).Persisted = true;
				em.Save(inclusaoBoletoElretec);
			}

			OperacaoRecebimentoVO recebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Operacao, args.OperacaoFaturamentoReceber.FormaPagamento, args.OperacaoFaturamentoReceber.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoBoletoReceber, 0, 0);
			((PelnoDexPersistableEntity)recebimento).Persisted = true;
			// Copies the instalment count and spacing to the receipt only for payment means that
			// use maximum instalments.
			if(args.OperacaoFaturamentoReceber.FormaPagamento.UsaMaxParcelas) {
				recebimento.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
				recebimento.DiasEntreParcelas = args.OperacaoFaturamentoReceber.FormaPagamento.DiasEntreParcelas;
			}
			em.Save(recebimento);

			DocumentoSituacaoVO situacao = new DocumentoSituacaoVO();
			// Shared Aberto status reference, set without loading the status row.
			situacao.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
			situacao.MakeLoaded();

			DocumentoContratoReceberVO boletoContratoReceberVO = new DocumentoContratoReceberVO();
			boletoContratoReceberVO.OperacaoRecebimento = recebimento;
			boletoContratoReceberVO.Cliente = args.Cliente;
			// Dates come from the first instalment, so an empty list throws before the contract is
			// saved.
			boletoContratoReceberVO.DataEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao;
			boletoContratoReceberVO.HoraEmissao = args.OperacaoFaturamentoReceberParcelaList.First().Emissao.TimeOfDay;
			boletoContratoReceberVO.DataVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento;
			boletoContratoReceberVO.HoraVencimento = args.OperacaoFaturamentoReceberParcelaList.First().Vencimento.TimeOfDay;
			boletoContratoReceberVO.Empresa = args.Empresa;
			boletoContratoReceberVO.QuantidadeParcelas = args.OperacaoFaturamentoReceberParcelaList.Count;
			boletoContratoReceberVO.ValorTotal = args.OperacaoFaturamentoReceber.ValorFatura;
			// Total divided by instalment count: 90 over 3 gives 30.
			boletoContratoReceberVO.ValorPorParcela = (boletoContratoReceberVO.ValorTotal / boletoContratoReceberVO.QuantidadeParcelas);
			boletoContratoReceberVO.Observacao = observacao;
			boletoContratoReceberVO.Situacao = situacao;
			((PelnoDexPersistableEntity)boletoContratoReceberVO).Persisted = true;
			em.Save(boletoContratoReceberVO);

			BoletoContratoReceberVO boletoContratoReceber = new BoletoContratoReceberVO();
			boletoContratoReceber.DocumentoContratoReceber = boletoContratoReceberVO;
			((PelnoDexPersistableEntity)boletoContratoReceber).Persisted = true;
			em.Save(boletoContratoReceber);

			// Each instalment becomes a receivable parcel of type Boleto plus a boleto parcel
			// record.
			foreach(OperacaoFaturamentoReceberParcelaVO parcela in args.OperacaoFaturamentoReceberParcelaList) {
				DocumentoParcelaReceberVO docParc = new DocumentoParcelaReceberVO();
				docParc.Situacao = situacao;
				docParc.DataEmissao = DateTime.Now.Date;
				docParc.HoraEmissao = DateTime.Now.TimeOfDay;
				docParc.DataVencimento = parcela.Vencimento;
				docParc.HoraVencimento = parcela.Vencimento.TimeOfDay;
				docParc.Parcela = parcela.Parcela;
				docParc.ValorLiquidado = 0.00m;
				docParc.ValorCapitalTotal = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.ValorRestante = ConvertibleUtils.ToDecimal(parcela.Valor);
				docParc.OperacaoRecebimento = recebimento;
				docParc.OperacaoGeradora = recebimento.Operacao;
				docParc.CentroCusto = centroCusto;
				docParc.DocumentoContratoReceber = boletoContratoReceberVO;
				docParc.Tipo = DocumentoTipoEnum.Boleto;
				// The preference lookup for the daily interest rate runs once per parcel.
				docParc.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
				((PelnoDexPersistableEntity)docParc).Persisted = true;
				docParc.Observacoes = observacao + " Parcela " + docParc.Parcela.ToString();
				docParc.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(docParc);
				// Assigns the financial record, then the next line saves the parcel.
				FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, docParc);

				em.Save(docParc);

				// The cedente comes from the company default chosen in FinalizarFaturamento; the
				// emission type is fixed as self-issued for every parcel.
				var boletoParcelaReceber = new BoletoParcelaReceberVO() { DocumentoParcelaReceber = docParc, Cedente = args.Cedente, BoletoContratoReceber = boletoContratoReceber, TipoEmissao = TipoEmissaoBoleto.Propria };
				((PelnoDexPersistableEntity)boletoParcelaReceber).Persisted = true;
				em.Save(boletoParcelaReceber);
			}

			// Both flags are set, so this row is excluded from later runs.
			args.OperacaoFaturamentoReceber.IsConfirmado = true;
			args.OperacaoFaturamentoReceber.IsGerado = true;
			em.Save(args.OperacaoFaturamentoReceber, ExpressionList.New(() => args.OperacaoFaturamentoReceber.IsConfirmado, () => args.OperacaoFaturamentoReceber.IsGerado));
		}

		#endregion
	}
}
