/*
 * Computes totals over the billing entries (AtendimentoFaturamento rows) of one atendimento: the
 * summed ValorPago minus ValorFatura, the summed ValorTroco, the summed ValorFatura of Dinheiro
 * entries, a count of confirmed and generated entries, and rounded paid totals per Tipo. Most
 * queries come in two overloads. One opens and disposes its own entity manager. The other takes
 * the caller's IEntityManager so it can share that connection. Each query is built with the
 * SqlBuilder fluent API and filtered to the atendimento's Id and Empresa.Id. Optional IsConfirmado
 * and IsGerado filters apply only when those flags are non-null. The query is rendered for the
 * manager's SQL dialect and then run as a scalar or through Dapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Models.Operacoes.Atendimento;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoFaturamentoBusiness
    {
        /// <summary>
        /// Builds the default column selectors for a billing entry. The list holds seventeen member
        /// paths and leaves out ValorTroco, even though GetTotalLancadoTrocoDinheiro sums that
        /// column.
        /// </summary>
        public static List<Expression<Func<object>>> GetAtendimentoFaturamentoDefaultExpressionList()
        {
            // This empty instance only gives the lambdas a typed target. The lambdas are never
            // invoked here, so its values don't matter.
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            return ExpressionList.NewList(() => atendimentoFaturamento.Id,
                () => atendimentoFaturamento.Atendimento.Id,
                () => atendimentoFaturamento.Atendimento.Empresa.Id,
                () => atendimentoFaturamento.FormaPagamento.Id,
                () => atendimentoFaturamento.QtdParcelas,
                () => atendimentoFaturamento.ValorFatura,
                () => atendimentoFaturamento.ValorPago,
                () => atendimentoFaturamento.ValorPagoProduto,
                () => atendimentoFaturamento.ValorPagoServico,
                () => atendimentoFaturamento.AcrescimoPercentual,
                () => atendimentoFaturamento.AcrescimoValor,
                () => atendimentoFaturamento.DescontoPercentual,
                () => atendimentoFaturamento.DescontoValor,
                () => atendimentoFaturamento.Tipo,
                () => atendimentoFaturamento.IsConfirmado,
                () => atendimentoFaturamento.IsGerado,
                () => atendimentoFaturamento.IdOrigemPdv);
        }

        /// <summary>
        /// Owns its entity manager: the using block disposes it once the scalar has been read.
        /// </summary>
        public static decimal GetTotalTrocoPendente(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalTrocoPendente(em, atendimento, isConfirmado, isGerado);
            }
        }
        /// <summary>
        /// Delegates straight to GetTotalLancadoTroco with the same filters, so the pending change
        /// is the summed difference between paid and billed amounts.
        /// </summary>
        public static decimal GetTotalTrocoPendente(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            return GetTotalLancadoTroco(em, atendimento, isConfirmado, isGerado);
        }
        /// <summary>
        /// Sums ValorPago minus ValorFatura over the atendimento's entries. For example, entries
        /// (paid 50, billed 40) and (paid 30, billed 30) give 10 + 0 = 10. An underpaid entry (paid
        /// 20, billed 30) contributes -10, so the total can be negative.
        /// </summary>
        public static decimal GetTotalLancadoTroco(IEntityManager em, AtendimentoVO atendimento,
            bool? isConfirmado = null, bool? isGerado = null)
        {
            // The VO gives the builder its table name and column mappings. The atendimento
            // argument does the same for the joined table.
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // SUM yields NULL when no row matches, and COALESCE turns that into 0, so the scalar
            // read as decimal gets a number. The inner join requires a matching atendimento row on
            // both Id and Empresa.Id. The WHERE clauses pin the entries to the given atendimento
            // and company.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => atendimentoFaturamento.ValorPago), DBField.Field(() => atendimentoFaturamento.ValorFatura))), DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name), DBComparison.All(
                  DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                  DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // A null flag leaves confirmed and unconfirmed entries in the sum. A value adds an
            // equality filter against the flag as an Int32 constant.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // Same rule for IsGerado; both flags may be combined.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // The SQL text depends on the manager's dialect builder, so the same query works
            // against whatever database the manager targets.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }


        /// <summary>
        /// Owns and disposes its entity manager, like the other parameterless overloads.
        /// </summary>
        public static decimal GetTotalLancadoTrocoDinheiro(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoTrocoDinheiro(em, atendimento, isConfirmado, isGerado);
            }
        }
        /// <summary>
        /// Sums the stored ValorTroco column directly, instead of deriving change from paid minus
        /// billed as GetTotalLancadoTroco does. The join, atendimento filters, zero default and
        /// optional flags are the same.
        /// </summary>
        public static decimal GetTotalLancadoTrocoDinheiro(IEntityManager em, AtendimentoVO atendimento,
            bool? isConfirmado = null, bool? isGerado = null)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // COALESCE to 0 covers an atendimento with no entries and entries whose ValorTroco
            // values are all NULL.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => atendimentoFaturamento.ValorTroco)), DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name), DBComparison.All(
                  DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                  DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Null means no filter on confirmation; a value restricts to that state.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // Null means no filter on generation; a value restricts to that state.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Owns and disposes its entity manager.
        /// </summary>
        public static decimal GetTotalLancadoFaturaDinheiro(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoFaturaDinheiro(em, atendimento, isConfirmado, isGerado);
            }
        }
        /// <summary>
        /// Sums ValorFatura only for entries whose Tipo is FaturamentoTipoEnum.Dinheiro. For
        /// example, a Dinheiro entry billed 40 and a non-Dinheiro entry billed 60 give 40. With no
        /// Dinheiro entries the result is 0 through COALESCE.
        /// </summary>
        public static decimal GetTotalLancadoFaturaDinheiro(IEntityManager em, AtendimentoVO atendimento,
            bool? isConfirmado = null, bool? isGerado = null)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The Tipo filter is the first WHERE condition, and the atendimento and company
            // filters follow as AND conditions.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Coalesce(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorFatura)), DBConst.Decimal(0)))
                .From(atendimentoFaturamento)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name), DBComparison.All(
                  DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                  DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // Optional confirmation filter, added only when a value is given.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // Optional generation filter, added only when a value is given.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Owns and disposes its entity manager.
        /// </summary>
        public static int CountLancamentosGerados(AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return CountLancamentosGerados(em, atendimento);
            }
        }

        /// <summary>
        /// Counts entries that are both confirmed and generated. Unlike the sums, both flags are
        /// fixed to true here rather than optional.
        /// </summary>
        public static int CountLancamentosGerados(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // COUNT returns 0 when nothing matches, so this query needs no COALESCE.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => atendimentoFaturamento.Id)))
                .From(atendimentoFaturamento)
                .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name), DBComparison.All(
                  DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name)),
                  DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))))
                .WhereField(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(true))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(true));

            // The count is read as an int scalar.
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<int>(em, sql);
        }

        /// <summary>
        /// Passes no flags, so both filters stay null and every entry of the atendimento is
        /// grouped. Dapper's Query buffers by default, so rows are read before the manager is
        /// disposed.
        /// </summary>
        public static IEnumerable<AtendimentoFaturamentoResumoModel> GetTotalLancadoPorTipo(AtendimentoVO atendimento)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalLancadoPorTipo(em, atendimento);
            }
        }
        /// <summary>
        /// Returns one row per distinct Tipo with the summed ValorPago rounded to zero decimal
        /// places. For example, Tipo entries of 10.40 and 5.30 sum to 15.70 and round to 16. This
        /// query has no join to the atendimento table. With no entries it returns an empty sequence
        /// rather than a zero row.
        /// </summary>
        public static IEnumerable<AtendimentoFaturamentoResumoModel> GetTotalLancadoPorTipo(IEntityManager em, AtendimentoVO atendimento,
            bool? isConfirmado = null, bool? isGerado = null)
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The alias ValorPago names the rounded column so Dapper can map it by name onto the
            // model, alongside Tipo.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBField.Field(() => atendimentoFaturamento.Tipo))
                .Field(DBFunction.Function(Function.Round, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago)), DBConst.Decimal(0))).As("ValorPago")
                .From(atendimentoFaturamento)
                .WhereField(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id))
                .GroupBy(DBField.Field(() => atendimentoFaturamento.Tipo));

            // The flag filters are appended after GroupBy is declared, and they narrow the rows
            // before grouping in the same way as in the other queries.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Dapper maps each result row to the model by column name.
            var payment = em.Connection.Query<AtendimentoFaturamentoResumoModel>(sql);
            return payment;
        }
    }
}
