/*
 * Sums the paid amounts recorded in AtendimentoFaturamentoVO rows for one atendimento, split by
 * billing type (Dinheiro or Duplicata) and by which column is summed (ValorPago, ValorPagoProduto
 * or ValorPagoServico). Each total has two overloads: one opens its own entity manager, runs the
 * query and disposes the manager, while the other takes a caller-owned manager so several totals
 * can be read through one manager. Every query joins the billing rows to the atendimento table and
 * filters on the atendimento's Id and Empresa.Id. Optional flags narrow the sum to confirmed or
 * generated rows. ConfirmarFaturamento is the only write, marking a single billing row as
 * confirmed.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Data;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoFaturamentoBusiness
    {
        #region Consultas de Dinheiro (Tipo 1)
        /// <summary>
        /// Convenience overload for callers without a manager; the result is the same as calling
        /// the manager overload below.
        /// </summary>
        public static decimal GetTotalLancadoDinheiro(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // The manager lives only for this one query, and the using block disposes it after the
            // scalar is read, including when the query throws.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDinheiro(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Builds SELECT IFNULL(SUM(ValorPago), 0) over Dinheiro rows of this atendimento. IfNull
        /// turns the NULL that SUM gives for no matching rows into 0, so
        /// ExecuteScalar&lt;decimal&gt; always has a number to convert. For example, two Dinheiro
        /// rows paying 50.00 and 30.00 give 80.00, and no rows give 0.
        /// </summary>
        public static decimal GetTotalLancadoDinheiro(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // af serves only as a template: its property expressions supply column names and its
            // TableAttribute the table name, and none of its values reach the query.
            var af = new AtendimentoFaturamentoVO();
            // Rows are matched on the pair of Id and Empresa.Id in both the join and the WHERE.
            // Both tables share these columns, so the billing side is qualified with
            // af.TableAttribute.Name. atendimento and atendimento.Empresa must be non-null, since
            // their Ids are read while the query is built.
            var q = DBQuery.Select()
                .Field(DBFunction.Function(Function.IfNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => af.ValorPago)),
                    DBConst.Decimal(0)))
                .From(af)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => af.Atendimento.Id, af.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => af.Atendimento.Empresa.Id, af.TableAttribute.Name))
                    ))
                .WhereField(() => af.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // A null flag adds no filter, so rows in either state are counted. For example,
            // isConfirmado true with isGerado null sums only confirmed rows, whether or not they
            // were generated. A set flag is sent through DBConst.Int32, so the column is compared
            // as an integer.
            if (isConfirmado.HasValue) q = q.AndWhere(() => af.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            if (isGerado.HasValue) q = q.AndWhere(() => af.IsGerado, Compare.Equal, DBConst.Int32(isGerado));

            // Renders the query in the SQL dialect of the manager's database, so the same builder
            // code works with whatever database em points at.
            string sql = q.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion

        #region Consultas de Dinheiro Produto (Tipo 1)
        /// <summary>
        /// Same as GetTotalLancadoDinheiro, but opens its own manager to sum the product part of
        /// the payment.
        /// </summary>
        public static decimal GetTotalLancadoDinheiroProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDinheiroProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Identical filters to GetTotalLancadoDinheiro, summing ValorPagoProduto instead of
        /// ValorPago. With no matching rows, IfNull gives 0.
        /// </summary>
        public static decimal GetTotalLancadoDinheiroProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var af = new AtendimentoFaturamentoVO();
            var q = DBQuery.Select()
                .Field(DBFunction.Function(Function.IfNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => af.ValorPagoProduto)),
                    DBConst.Decimal(0)))
                .From(af)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => af.Atendimento.Id, af.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => af.Atendimento.Empresa.Id, af.TableAttribute.Name))
                    ))
                .WhereField(() => af.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Optional state filters work as in the plain Dinheiro total. A null argument leaves
            // that state unfiltered.
            if (isConfirmado.HasValue) q = q.AndWhere(() => af.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            if (isGerado.HasValue) q = q.AndWhere(() => af.IsGerado, Compare.Equal, DBConst.Int32(isGerado));

            string sql = q.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion

        #region Consultas de Dinheiro Serviço (Tipo 1)
        /// <summary>
        /// Opens and disposes its own manager around the service total.
        /// </summary>
        public static decimal GetTotalLancadoDinheiroServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDinheiroServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Same Dinheiro filters as the other totals, summing ValorPagoServico. It returns 0 when
        /// the atendimento has no Dinheiro rows.
        /// </summary>
        public static decimal GetTotalLancadoDinheiroServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var af = new AtendimentoFaturamentoVO();
            var q = DBQuery.Select()
                .Field(DBFunction.Function(Function.IfNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => af.ValorPagoServico)),
                    DBConst.Decimal(0)))
                .From(af)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => af.Atendimento.Id, af.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => af.Atendimento.Empresa.Id, af.TableAttribute.Name))
                    ))
                .WhereField(() => af.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // The confirmed and generated filters match those of the other totals, so the product
            // and service sums can be compared under the same conditions.
            if (isConfirmado.HasValue) q = q.AndWhere(() => af.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            if (isGerado.HasValue) q = q.AndWhere(() => af.IsGerado, Compare.Equal, DBConst.Int32(isGerado));

            string sql = q.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion

        /// <summary>
        /// Sets the flag on the object before saving, so the in-memory object reads as confirmed
        /// even if the save then throws. Only the IsConfirmado property is passed to
        /// SaveSingleOperation.
        /// </summary>
        public static void ConfirmarFaturamento(AtendimentoFaturamentoVO atendimentoFaturamento)
        {
            atendimentoFaturamento.IsConfirmado = true;
            EntityUtils.SaveSingleOperation(atendimentoFaturamento, () => atendimentoFaturamento.IsConfirmado);
        }

        #region Consultas de Duplicata (Tipo 2)
        /// <summary>
        /// Opens and disposes its own manager around the Duplicata total.
        /// </summary>
        public static decimal GetTotalLancadoDuplicata(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDuplicata(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Same query shape as GetTotalLancadoDinheiro, but with Tipo fixed to Duplicata, so cash
        /// and duplicata rows never mix in one total. For example, rows of 100.00 Duplicata and
        /// 40.00 Dinheiro give 100.00 here and 40.00 there.
        /// </summary>
        public static decimal GetTotalLancadoDuplicata(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var af = new AtendimentoFaturamentoVO();
            var q = DBQuery.Select()
                .Field(DBFunction.Function(Function.IfNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => af.ValorPago)),
                    DBConst.Decimal(0)))
                .From(af)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => af.Atendimento.Id, af.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => af.Atendimento.Empresa.Id, af.TableAttribute.Name))
                    ))
                .WhereField(() => af.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Duplicata))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Null arguments leave the confirmed and generated states unfiltered, as in the
            // Dinheiro totals.
            if (isConfirmado.HasValue) q = q.AndWhere(() => af.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            if (isGerado.HasValue) q = q.AndWhere(() => af.IsGerado, Compare.Equal, DBConst.Int32(isGerado));

            string sql = q.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion

        #region Consultas de Duplicata Produto (Tipo 2)
        /// <summary>
        /// Opens and disposes its own manager around the Duplicata product total.
        /// </summary>
        public static decimal GetTotalLancadoDuplicataProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDuplicataProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums ValorPagoProduto over Duplicata rows of this atendimento. It returns 0 when no rows
        /// match.
        /// </summary>
        public static decimal GetTotalLancadoDuplicataProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var af = new AtendimentoFaturamentoVO();
            var q = DBQuery.Select()
                .Field(DBFunction.Function(Function.IfNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => af.ValorPagoProduto)),
                    DBConst.Decimal(0)))
                .From(af)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All(
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => af.Atendimento.Id, af.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => af.Atendimento.Empresa.Id, af.TableAttribute.Name))
                    ))
                .WhereField(() => af.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Duplicata))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(af.TableAttribute.Name, () => af.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // The same optional state filters apply, appended only when a value is given.
            if (isConfirmado.HasValue) q = q.AndWhere(() => af.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            if (isGerado.HasValue) q = q.AndWhere(() => af.IsGerado, Compare.Equal, DBConst.Int32(isGerado));

            string sql = q.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion
    }
}
