/*
 * Computes money totals for a receivables receipt operation. Three list-based methods sum the
 * capital, interest and penalty of the installments being received; interest and penalty skip card
 * installments. The database methods each build one scalar SELECT through the SqlBuilder query API
 * and run it with ExecuteScalar. Most return COALESCE(SUM(Credito - Debito), 0) over a movement
 * table, filtered by the receipt's operation id and company id. GetTotalLancadoDinheiro adds the
 * register, treasury and non-Pix bank totals. GetTotalTroco opens its own entity manager and adds
 * the cash, card, cheque and credit totals to work out the change due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Extensions;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
	public static partial class ContasReceberRecebimentoBusiness
	{
		public const string OPERACAO_RECEBIMENTO = "OperacaoRecebimento";
		public const string OPERACAO_GRID = "OperacaoGrid";

		/// <summary>
		/// Adds up ValorCapitalTotal over every installment and rounds the sum to two decimals, for
		/// example 10.123 + 5.001 = 15.124 becomes 15.12. An empty list gives 0. A null list
		/// throws, because LINQ Sum rejects a null source.
		/// </summary>
		public static decimal GetTotalCapital(List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasReceber)
		{
			return Veltatec.Base.Utils.MathUtils.Round(parcelasReceber.Sum(parcelaReceber => parcelaReceber.ValorCapitalTotal), 2);
		}

		/// <summary>
		/// Interest due across the installments, measured from each due date to the current moment.
		/// Each installment's interest is rounded to two decimals before it is added, so the result
		/// matches the sum of the rounded per-installment values. The total is then rounded again.
		/// An empty list, or a list holding only card installments, returns 0.
		/// </summary>
		public static decimal GetJuros(List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasList)
		{
			decimal total = 0;
			foreach (Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO vo in parcelasList)
			{
				// Card installments add nothing to the interest total, so they are skipped before
				// GetValorJuros is called.
				if (vo.Tipo == Domain.Enums.Financeiro.DocumentoTipoEnum.Cartao)
					continue;
				// DateTime.Now is read again on every iteration, so the reference date is the
				// local clock at that moment. The Cliente reference is cast to ClienteVO, which
				// throws InvalidCastException if it holds another type.
				total += Veltatec.Base.Utils.MathUtils.Round(Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorJuros(vo.DocumentoContratoReceber.Empresa, (Domain.Entities.Cadastro.Cliente.ClienteVO)vo.DocumentoContratoReceber.Cliente, vo.ValorCapitalTotal, vo.DataVencimento, DateTime.Now, vo.Tipo), 2);
			}
			return Veltatec.Base.Utils.MathUtils.Round(total, 2);
		}

		/// <summary>
		/// Does the same as GetJuros, with the same card exclusion and two-stage rounding, but
		/// totals GetValorMulta (the penalty) instead of interest.
		/// </summary>
		public static decimal GetMulta(List<PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO> parcelasList)
		{
			decimal total = 0;
			foreach (Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO vo in parcelasList)
			{
				if (vo.Tipo == Domain.Enums.Financeiro.DocumentoTipoEnum.Cartao)
					continue;
				total += Veltatec.Base.Utils.MathUtils.Round(Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorMulta(vo.DocumentoContratoReceber.Empresa, (Domain.Entities.Cadastro.Cliente.ClienteVO)vo.DocumentoContratoReceber.Cliente, vo.ValorCapitalTotal, vo.DataVencimento, DateTime.Now, vo.Tipo), 2);
			}
			return Veltatec.Base.Utils.MathUtils.Round(total, 2);
		}

		/// <summary>
		/// Net cash-register movement posted by the receipt's operation, calculated as SUM(Credito
		/// - Debito) over rows matching both the operation id and the company id. For example,
		/// credits of 100 and 20 with a debit of 30 give 90. COALESCE turns the NULL that SUM
		/// returns for zero rows into 0, so ExecuteScalar&lt;decimal&gt; always gets a number.
		/// </summary>
		public static decimal GetTotalRegistradora(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			// This instance holds no data. It only supplies the table name and the lambda property
			// paths that DBField turns into column references.
			Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraMovimentacaoEspecieVO movimentacao = new Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraMovimentacaoEspecieVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery
				.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM
					, Veltatec.Data.SqlBuilder.Query.DBCalc.Minus(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Credito, movimentacao.TableAttribute.Name)
					, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Debito, movimentacao.TableAttribute.Name)))
					, Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(movimentacao)
				.Where(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Operacao.Id, movimentacao.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Operacao.Empresa.Id, movimentacao.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id));

			// The query is rendered in the SQL dialect of the given entity manager's database. The
			// ids go in as integer constants built with DBConst.
			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
		}

		/// <summary>
		/// Same net Credito - Debito sum as GetTotalRegistradora, but over the treasury movement
		/// table, filtered by the receipt's operation id and company id.
		/// </summary>
		public static decimal GetTotalTesouraria(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			Domain.Entities.Operacao.Financeiro.Tesouraria.TesourariaMovimentacaoEspecieVO movimentacao = new Domain.Entities.Operacao.Financeiro.Tesouraria.TesourariaMovimentacaoEspecieVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery
				.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM,
					Veltatec.Data.SqlBuilder.Query.DBCalc.Minus(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Credito, movimentacao.TableAttribute.Name),
					Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Debito, movimentacao.TableAttribute.Name))),
					Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(movimentacao)
				.Where(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Operacao.Id, movimentacao.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Operacao.Empresa.Id, movimentacao.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id));

			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
		}

		/// <summary>
		/// Bank-account movements for the operation, limited to rows with Debito = 0, so the
		/// Credito - Debito sum equals the sum of credits. The inner join to the bank account table
		/// keeps only accounts whose ChavePix is NULL or empty, because COALESCE maps NULL to ""
		/// before comparing. GetTotalContaBancariaPix applies the opposite ChavePix condition, so
		/// each qualifying row is counted by exactly one of the two methods.
		/// </summary>
		public static decimal GetTotalContaBancaria(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO movimentacao = new Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO();
			// Template used only for the bank account table name and its Id and ChavePix columns
			// in the join and the filter.
			Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancaria = new Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery
				.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM
					, Veltatec.Data.SqlBuilder.Query.DBCalc.Minus(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Credito, movimentacao.TableAttribute.Name)
					, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Debito, movimentacao.TableAttribute.Name)))
					, Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(movimentacao)
				.InnerJoin(Veltatec.Data.SqlBuilder.Query.DBTable.Table(contaBancaria.TableAttribute.Name), Veltatec.Data.SqlBuilder.Query.DBComparison.Equal(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => contaBancaria.Id), Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.ContaBancaria.Id, movimentacao.TableAttribute.Name)))
				.WhereField(movimentacao.TableAttribute.Name, () => movimentacao.Operacao.Id, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(movimentacao.TableAttribute.Name, () => movimentacao.Operacao.Empresa.Id, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id))
				.AndWhere(movimentacao.TableAttribute.Name, () => movimentacao.Debito, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(0))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBComparison.Equal(Veltatec.Data.SqlBuilder.Query.DBFunction.Coalesce(Veltatec.Data.SqlBuilder.Query.DBField.Field(()=> contaBancaria.ChavePix, contaBancaria), Veltatec.Data.SqlBuilder.Query.DBConst.String(""))
					, Veltatec.Data.SqlBuilder.Query.DBConst.String("")));

			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
		}

		/// <summary>
		/// Counterpart of GetTotalContaBancaria with the same join, operation, company and Debito =
		/// 0 filters. It keeps only accounts whose COALESCE(ChavePix, '') is not empty, meaning
		/// accounts that have a Pix key. This total is not added into GetTotalLancadoDinheiro, so
		/// it does not reach GetTotalTroco.
		/// </summary>
		public static decimal GetTotalContaBancariaPix(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO movimentacao = new Domain.Entities.Operacao.Financeiro.ContaBancaria.ContaBancariaMovimentacaoEspecieVO();
			Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO contaBancaria = new Domain.Entities.Cadastro.Financeiro.FinanceiroContaBancariaVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery
				.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM
					, Veltatec.Data.SqlBuilder.Query.DBCalc.Minus(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Credito, movimentacao.TableAttribute.Name)
					, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.Debito, movimentacao.TableAttribute.Name)))
					, Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(movimentacao)
				.InnerJoin(Veltatec.Data.SqlBuilder.Query.DBTable.Table(contaBancaria.TableAttribute.Name), Veltatec.Data.SqlBuilder.Query.DBComparison.Equal(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => contaBancaria.Id), Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacao.ContaBancaria.Id, movimentacao.TableAttribute.Name)))
				.WhereField(movimentacao.TableAttribute.Name, () => movimentacao.Operacao.Id, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(movimentacao.TableAttribute.Name, () => movimentacao.Operacao.Empresa.Id, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id))
				.AndWhere(movimentacao.TableAttribute.Name, () => movimentacao.Debito, Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(0))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBComparison.Compare(Veltatec.Data.SqlBuilder.Query.DBFunction.Coalesce(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => contaBancaria.ChavePix, contaBancaria), Veltatec.Data.SqlBuilder.Query.DBConst.String(""))
					, Veltatec.Data.SqlBuilder.Compare.NotEqual, Veltatec.Data.SqlBuilder.Query.DBConst.String("")));

			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
		}

		/// <summary>
		/// Runs three separate queries on the same entity manager and adds their results: register,
		/// treasury and non-Pix bank credits.
		/// </summary>
		public static decimal GetTotalLancadoDinheiro(Veltatec.Data.Framework.Manager.IEntityManager em, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			return GetTotalRegistradora(em, recebimento) + GetTotalTesouraria(em, recebimento) + GetTotalContaBancaria(em, recebimento);
		}

		/// <summary>
		/// Net SUM(Credito - Debito) over credit movements for the operation and company. The sign
		/// is flipped before returning.
		/// </summary>
		public static decimal GetTotalLancadoCredito(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			Domain.Entities.Operacao.Financeiro.Credito.CreditoMovimentacaoVO movimentacaoCredito = new Domain.Entities.Operacao.Financeiro.Credito.CreditoMovimentacaoVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery
				.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM
					, Veltatec.Data.SqlBuilder.Query.DBCalc.Minus(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacaoCredito.Credito, movimentacaoCredito.TableAttribute.Name)
						, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacaoCredito.Debito, movimentacaoCredito.TableAttribute.Name)))
					, Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(movimentacaoCredito)
				.Where(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacaoCredito.Operacao.Id, movimentacaoCredito.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => movimentacaoCredito.Operacao.Empresa.Id, movimentacaoCredito.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id));

			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			// The negation turns a net debit on credit movements into a positive amount. For
			// example, a debit of 50 with no credit sums to -50 and is returned as 50.
			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql) * -1;
		}

		/// <summary>
		/// Change owed to the customer. It totals everything posted for the receipt (cash, card,
		/// cheque and credit) and subtracts valorTotal. For example, 120 posted against a
		/// valorTotal of 100 returns 20, while 90 posted returns 0.
		/// </summary>
		public static decimal GetTotalTroco(Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento, decimal valorTotal)
		{
			decimal totalDinheiro = 0;
			decimal totalCartao = 0;
			decimal totalCheque = 0;
			decimal totalCredito = 0;
			// All four totals share one entity manager created here. It is disposed when the using
			// block ends, before the arithmetic below runs.
			using (Veltatec.Data.Framework.Manager.IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
			{
				totalDinheiro = GetTotalLancadoDinheiro(em, recebimento);
				totalCartao = GetTotalLancadoCartao(em, recebimento);
				totalCheque = GetTotalLancadoCheque(em, recebimento);
				totalCredito = GetTotalLancadoCredito(em, recebimento);
			}

			decimal totalLancado = totalDinheiro + totalCartao + totalCheque + totalCredito;
			decimal totalTroco = 0;
			// Change is returned only when the posted amount is more than the amount due;
			// otherwise the result stays 0, so it is never negative.
			if (totalLancado > valorTotal)
			{
				totalTroco = totalLancado - valorTotal;
			}
			return totalTroco;
		}

		/// <summary>
		/// Unlike the movement totals, this method sums installment capital (ValorCapitalTotal)
		/// instead of credits minus debits. The inner join keeps only installments that have a card
		/// row. They are filtered by OperacaoGeradora matching the receipt's operation id, and by
		/// the company of the installment's OperacaoRecebimento.
		/// </summary>
		public static decimal GetTotalLancadoCartao(Veltatec.Data.Framework.Manager.IEntityManager entityManager, Domain.Entities.Operacao.Financeiro.Recebimento.DocumentoRecebimentoVO recebimento)
		{
			// Empty templates for the installment and card tables, used only to name tables and
			// columns in the query.
			Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO documentoParcela = new Domain.Entities.Operacao.Financeiro.ContasReceber.DocumentoParcelaReceberVO();
			Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO cartao = new Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao.CartaoParcelaReceberVO();

			Veltatec.Data.SqlBuilder.Query.DBSelectQuery query = Veltatec.Data.SqlBuilder.Query.DBQuery.Select()
				.Field(Veltatec.Data.SqlBuilder.Query.DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, Veltatec.Data.SqlBuilder.Query.DBAggregate.Aggregate(Veltatec.Data.SqlBuilder.AggregateFunction.SUM, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => documentoParcela.ValorCapitalTotal)), Veltatec.Data.SqlBuilder.Query.DBConst.Decimal(0)))
				.From(documentoParcela)
				.InnerJoin(cartao.TableAttribute.Name, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => documentoParcela.Id), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
				.Where(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => documentoParcela.OperacaoGeradora, documentoParcela.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Id))
				.AndWhere(Veltatec.Data.SqlBuilder.Query.DBField.Field(() => documentoParcela.OperacaoRecebimento.Operacao.Empresa.Id, documentoParcela.TableAttribute.Name), Veltatec.Data.SqlBuilder.Compare.Equal, Veltatec.Data.SqlBuilder.Query.DBConst.Int32(recebimento.Operacao.Empresa.Id));

			// Uses the same rendering and scalar execution as the other totals. Because of
			// COALESCE, no matching rows yields 0.
			string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false);

			return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
		}
	}
}
