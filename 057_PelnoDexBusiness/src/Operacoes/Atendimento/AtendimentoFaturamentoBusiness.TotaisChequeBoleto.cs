/*
 * Sums amounts of the billing entries (AtendimentoFaturamentoVO rows) of one AtendimentoVO,
 * grouped by entry type (Cheque or Boleto) and by column (ValorPagoProduto, ValorPagoServico or
 * ValorPago). Each query method builds a SELECT with the fluent DB builder: an ISNULL(SUM(column),
 * 0) field, an inner join to the atendimento table on Id and Empresa.Id, and filters on type,
 * atendimento Id and Empresa Id. It then optionally narrows by IsConfirmado and IsGerado, renders
 * the SQL for the manager's dialect and reads one decimal. Overloads without an IEntityManager
 * open one in a using block, call the overload that takes it, and dispose it after the scalar is
 * read.
 */
namespace PelnoDex.Business.Operacoes.Atendimento {
    using System.Data;

    using Veltatec.Data;
    using Veltatec.Data.Framework;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.SqlBuilder;
    using Veltatec.Data.SqlBuilder.Query;
    using Veltatec.Data.Utils;

    using PelnoDex.Business.Extensions;
    using PelnoDex.Domain;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Enums.Financeiro;

    public static partial class AtendimentoFaturamentoBusiness {

		#region Faturamentos - Cheques

        /// <summary>
        /// Returns the cheque total of ValorPagoProduto for the given atendimento. For example,
        /// with cheque rows of 100, 50 and 25 where only the first two are confirmed, isConfirmado
        /// true gives 150 and null gives 175. The caller owns em, and atendimento.Empresa must not
        /// be null, because its Id is read eagerly for the filter constants.
        /// </summary>
        public static decimal GetTotalLancadoChequeProduto(
            IEntityManager em,
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            // A fresh instance whose TableAttribute and property expressions give the builder its
            // table and column names; its property values are not used as filters.
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // ISNULL around SUM makes the scalar 0 instead of NULL when no rows match, so
            // ExecuteScalar<decimal> gets a number even for an atendimento without cheques. The
            // join and the constant filters both tie rows to the same atendimento Id and Empresa
            // Id.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoProduto, null)), DBConst.Decimal(0.0m))
                )
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id, null), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                ).WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cheque))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // A null flag adds no filter, so both states are counted; true or false adds an
            // equality test on the column, with the flag passed as an Int32 constant.
            if (isConfirmado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // The query is only turned into text here, after all optional filters are appended, so
            // every condition ends up in the WHERE clause.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            // The aggregate yields a single row and column, which ExecuteScalar reads as the
            // decimal result.
            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Convenience overload that creates its own entity manager for PelnoDexEntity. The using
        /// block disposes that manager only after the nested query has returned its value.
        /// </summary>
        public static decimal GetTotalLancadoChequeServico(
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                return GetTotalLancadoChequeServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Same query shape as the product cheque total, but it sums ValorPagoServico, so product
        /// and service parts of the same cheques are totalled separately.
        /// </summary>
        public static decimal GetTotalLancadoChequeServico(
            IEntityManager em,
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The only change from the product query is the summed column. The type filter still
            // restricts rows to FaturamentoTipoEnum.Cheque, and ISNULL keeps the empty case at 0.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoServico, null)), DBConst.Decimal(0.0m))
                )
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id, null), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                ).WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cheque))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // With both flags set, for example isConfirmado false and isGerado true, only rows
            // matching both conditions are summed, since each flag appends another AND condition.
            if (isConfirmado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // The SQL text depends on the builder returned by em, so the same query object can
            // render for whatever database that manager targets.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }
		#endregion

		#region Faturamentos - Boletos

        /// <summary>
        /// Opens a manager and delegates. The total is the full ValorPago of boleto entries, not
        /// split into product and service parts.
        /// </summary>
        public static decimal GetTotalLancadoBoleto(
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            // Disposing em here means callers that already hold a manager should call the overload
            // that takes em, to reuse their connection instead of opening another.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                return GetTotalLancadoBoleto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums ValorPago over rows of type Boleto for the atendimento. With no boleto rows the
        /// result is 0 because of ISNULL.
        /// </summary>
        public static decimal GetTotalLancadoBoleto(
            IEntityManager em,
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Same builder chain as the cheque totals, but it sums ValorPago and compares Tipo
            // with FaturamentoTipoEnum.Boleto.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago, null)), DBConst.Decimal(0.0m))
                )
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id, null), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                ).WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Boleto))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Optional filters follow the same rule: null leaves the column unconstrained, and a
            // value adds an AND equality.
            if (isConfirmado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Self-contained variant of the boleto product total that manages its own entity manager
        /// lifetime.
        /// </summary>
        public static decimal GetTotalLancadoBoletoProduto(
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                return GetTotalLancadoBoletoProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums only ValorPagoProduto for boleto entries. Compared with the cheque product total,
        /// only the Tipo constant differs, so changes to one query usually need the same change in
        /// the other.
        /// </summary>
        public static decimal GetTotalLancadoBoletoProduto(
            IEntityManager em,
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // ISNULL(SUM(ValorPagoProduto), 0) over boleto rows joined to the atendimento by Id
            // and Empresa Id.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoProduto, null)), DBConst.Decimal(0.0m))
                )
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id, null), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                ).WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Boleto))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Wrapper that creates and disposes a manager around the boleto service total.
        /// </summary>
        public static decimal GetTotalLancadoBoletoServico(
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                return GetTotalLancadoBoletoServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums ValorPagoServico for boleto entries. For example, service amounts of 40 and 60,
        /// with only the 60 generated, give 60 when isGerado is true and 100 when it is null.
        /// </summary>
        public static decimal GetTotalLancadoBoletoServico(
            IEntityManager em,
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The summed column is ValorPagoServico and the type is Boleto. The remaining join and
            // filters match the other totals.
            DBSelectQuery query = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoServico, null)), DBConst.Decimal(0.0m))
                )
                .From(atendimentoFaturamento)
                .InnerJoin(
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id, null), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                ).WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Boleto))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Each optional filter rebinds query to the value returned by AndWhere, so the
            // returned query is the one carried forward to rendering.
            if (isConfirmado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null) {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }
		#endregion

		#region Faturamentos - Crédito

        /// <summary>
        /// Opens a PelnoDexEntity manager and passes the same atendimento and flags to the
        /// GetTotalLancadoCredito overload that takes an IEntityManager.
        /// </summary>
        public static decimal GetTotalLancadoCredito(
            AtendimentoVO atendimento,
            bool? isConfirmado = null,
            bool? isGerado = null
        ) {
            // The manager lives only for the duration of the delegated call and is disposed when
            // the using block exits.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                return GetTotalLancadoCredito(em, atendimento, isConfirmado, isGerado);
            }
		}
		#endregion
	}
}
