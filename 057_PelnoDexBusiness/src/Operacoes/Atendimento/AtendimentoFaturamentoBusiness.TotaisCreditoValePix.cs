/*
 * Sums the amounts of an atendimento's billing entries (AtendimentoFaturamentoVO rows) for one
 * payment type: Credito, Vale or Pix. Each overload that takes an IEntityManager builds one SELECT
 * ISNULL(SUM(column), 0) query. The query joins the entries to the atendimento table on both Id
 * and Empresa.Id, limits them to the given atendimento, and can also filter on IsConfirmado and
 * IsGerado. It renders the query to SQL with the manager's builder and runs it as a decimal
 * scalar. The overloads without a manager create one for PelnoDexEntity, call the overload of the
 * same name, and dispose the manager in a using block.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoFaturamentoBusiness
    {
        #region Métodos GetTotalLancadoCredito

        /// <summary>
        /// Adds up ValorPago over the Credito entries of the atendimento. A null flag applies no
        /// filter on that column. For example, two credit rows of 30.00 and 20.00 with both flags
        /// null give 50.00. With no matching rows, SUM yields NULL and ISNULL turns it into 0. The
        /// atendimento must have Id and Empresa set, because both are read while the query is
        /// built.
        /// </summary>
        public static decimal GetTotalLancadoCredito(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // This instance supplies the table name through TableAttribute.Name and acts as the
            // target of the field lambdas. Those lambdas name columns rather than read values, so
            // the new object's property values are not used as data.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // ISNULL around SUM makes the empty case return 0 instead of NULL. The inner join
            // needs a matching atendimento row with the same Id and Empresa.Id, so entries whose
            // atendimento row is missing are left out. The WHERE clause repeats the Id and
            // Empresa.Id limits with constants from the atendimento passed in.
            var query = DBQuery
                .Select()
                .Field
                (
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago)),
                        DBConst.Decimal(0m)
                    )
                )
                .From(atendimentoFaturamento)
                .InnerJoin
                (
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All
                    (
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                )
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Credito))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // True or false adds an equality test on IsConfirmado, passed as an Int32 constant.
            // Null leaves both confirmed and unconfirmed entries in the sum.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // The IsGerado test is ANDed with everything before it. Passing both flags therefore
            // counts only entries that satisfy both.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // The SQL text comes from the builder em supplies, so the same query tree follows em's
            // database. It runs on that same em, and the caller still owns em and disposes it.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens a short-lived entity manager just for this one total. When several totals are
        /// needed together, call the overload that takes an IEntityManager and share one manager.
        /// </summary>
        public static decimal GetTotalLancadoCreditoProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // The using block disposes the manager even if the query throws. The decimal is
            // returned from inside the block, before disposal.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCreditoProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Works the same way as GetTotalLancadoCredito, except it sums ValorPagoProduto, the
        /// product share of each Credito entry. For example, entries with ValorPagoProduto 10.00
        /// and 5.00 give 15.00, and no entries give 0.
        /// </summary>
        public static decimal GetTotalLancadoCreditoProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Only the summed column differs from the credit total query. The join, the Tipo =
            // Credito test and the Id/Empresa limits are identical, so edits to the shared filters
            // should be made in every copy.
            var query = DBQuery
                .Select()
                .Field
                (
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoProduto)),
                        DBConst.Decimal(0m)
                    )
                )
                .From(atendimentoFaturamento)
                .InnerJoin
                (
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All
                    (
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                )
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Credito))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Wraps the IEntityManager overload below in its own manager, which is disposed when the
        /// call returns.
        /// </summary>
        public static decimal GetTotalLancadoCreditoServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCreditoServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Sums ValorPagoServico, the service share, over the atendimento's Credito entries. It
        /// uses the same optional IsConfirmado and IsGerado filters as the product and total
        /// variants.
        /// </summary>
        public static decimal GetTotalLancadoCreditoServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Same query shape as the credit total, with ValorPagoServico as the aggregated
            // column. ISNULL again returns 0 when no row matches.
            var query = DBQuery
                .Select()
                .Field
                (
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoServico)),
                        DBConst.Decimal(0m)
                    )
                )
                .From(atendimentoFaturamento)
                .InnerJoin
                (
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All
                    (
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                )
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Credito))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        #endregion

        #region Métodos GetTotalLancadoVale e GetTotalLancadoPix

        /// <summary>
        /// Creates and disposes a manager for a single call. Callers already holding a manager
        /// should use the overload that takes one.
        /// </summary>
        public static decimal GetTotalLancadoVale(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoVale(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Adds up ValorPago over the entries of type Vale for this atendimento and Empresa,
        /// applying each non-null flag as an extra AND condition.
        /// </summary>
        public static decimal GetTotalLancadoVale(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The only difference from the credit total query is Tipo = Vale. The ISNULL wrapper,
            // the double-key join and the WHERE limits are the same.
            var query = DBQuery
                .Select()
                .Field
                (
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago)),
                        DBConst.Decimal(0m)
                    )
                )
                .From(atendimentoFaturamento)
                .InnerJoin
                (
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All
                    (
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                )
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Vale))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Filtering on confirmation happens only when a value is given. Null counts Vale
            // entries whatever their IsConfirmado state.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens a manager, sums Pix entries through the IEntityManager overload, and disposes the
        /// manager afterwards.
        /// </summary>
        public static decimal GetTotalLancadoPix(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoPix(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Adds up ValorPago over the atendimento's Pix entries. For example, one confirmed Pix of
        /// 40.00 and one unconfirmed of 10.00 give 50.00 with isConfirmado null, 40.00 with true,
        /// and 10.00 with false.
        /// </summary>
        public static decimal GetTotalLancadoPix(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Same query as the Vale total with Tipo = Pix. Because the type is fixed, Credito and
            // Vale rows of the same atendimento never enter this sum.
            var query = DBQuery
                .Select()
                .Field
                (
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago)),
                        DBConst.Decimal(0m)
                    )
                )
                .From(atendimentoFaturamento)
                .InnerJoin
                (
                    DBTable.Table(atendimento.TableAttribute.Name),
                    DBComparison.All
                    (
                        DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                        DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                    )
                )
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Pix))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // Restricts by IsGerado only when a value is given, on top of any confirmation filter
            // already added.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
        #endregion

        #region Métodos GetTotalLancadoValeProduto

        /// <summary>
        /// Creates a PelnoDexEntity manager, passes it with the same atendimento and flags to the
        /// GetTotalLancadoValeProduto overload that takes an IEntityManager, and disposes the
        /// manager once that call returns.
        /// </summary>
        public static decimal GetTotalLancadoValeProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoValeProduto(em, atendimento, isConfirmado, isGerado);
            }
        }
        #endregion
    }
}
