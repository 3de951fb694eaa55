/*
 * Totals and confirms the payment entries (OperacaoFaturamentoPagarVO rows) of an operation, and
 * turns single entries into movements or installment contracts. Totals use one COALESCE(SUM) query
 * per FaturamentoTipoEnum value, scoped to the operation and its company and optionally to
 * IsConfirmado; GetTotalLancado adds eight of them. Paired overloads either open their own entity
 * manager or share the caller's connection and transaction. Each Gerar method in the inclusion
 * region checks the cost center, saves an OperacaoPagamento, writes the records for its payment
 * kind, then sets IsConfirmado on its entry. GerarFaturamento builds an entry and numbered parcels
 * from NotaFiscalFornecedorFinanceiroArgs.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Business.Enums;

namespace PelnoDex.Business.Operacoes.FaturamentoPagar
{
    /// <summary>
    /// The class keeps no state: every method receives the operation or args it works on. Where it
    /// needs the database it either takes an entity manager from the caller or creates and disposes
    /// one itself, so nothing is carried between calls.
    /// </summary>
    public static class OperacaoFaturamentoPagarBusiness
    {
        #region Consultas para Confirmação

        /// <summary>
        /// Sums ValorPago minus ValorFatura over the operation's Dinheiro-type entries and returns
        /// 0 when none match. Entries paid 120 on 100 and 50 on 50 give 20 + 0 = 20. Unlike the
        /// other totals it has no overload taking an entity manager, so this query never runs
        /// inside a caller's transaction. GetTotalLancado does not include it.
        /// </summary>
        public static decimal GetTotalLancadoTroco(OperacaoVO operacao, bool? isConfirmado = null)
        {
            // Template instance that lets the field lambdas name columns and the From clause
            // resolve the entry table; only its mapping is used, and none of its property values
            // reach the SQL.
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // The inner join keeps only entries whose operation id and company id match a row of
            // the operation's table. The WHERE repeats both ids as constants against the entry
            // table's own columns, so an entry of another company with the same operation id is
            // never counted. COALESCE turns the NULL that SUM yields over zero rows into 0, and as
            // an aggregate without GROUP BY the query always returns exactly one row.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Coalesce(
                    DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => operacaoFaturamento.ValorPago), DBField.Field(() => operacaoFaturamento.ValorFatura))),
                    DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // A null flag adds no filter, so confirmed and unconfirmed entries are summed
            // together; true or false limits the sum to that state, with the flag passed as an
            // Int32 constant.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            // Created and disposed here, so the caller needs no open connection and the total is
            // read apart from any work the caller has in progress.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Rendering with the manager's own SQL builder makes the generated syntax follow
                // the database that manager targets.
                var sql = query.ToSQLString(em.DatabaseSqlBuilder());

                // The single aggregate cell is read as decimal; thanks to COALESCE it is never
                // NULL.
                var total = DataUtils.ExecuteScalar<decimal>(em, sql);

                return total;
            }
        }

        /// <summary>
        /// Opens a short-lived entity manager and delegates, so the total is computed outside any
        /// transaction the caller holds; inside a transaction, call the overload that takes em
        /// instead.
        /// </summary>
        public static decimal GetTotalLancadoDinheiro(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDinheiro(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura over the operation's Dinheiro-type entries on the given manager, so
        /// entries saved earlier in its transaction can be counted. Entries of 100 and 50 give 150,
        /// and no entries give 0. Each of the other per-type totals reuses this query shape and
        /// differs only in the FaturamentoTipoEnum constant.
        /// </summary>
        public static decimal GetTotalLancadoDinheiro(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            // Used only for column and table mapping in the query below.
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same join and scoping as GetTotalLancadoTroco, but summing ValorFatura alone. The
            // join drops entries whose operation row is missing, and the repeated operation and
            // company constants keep the sum to one operation of one company.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Dinheiro))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // Optional confirmation filter: null sums every state, and true or false sums only
            // that state. GetTotalLancado passes its own flag straight through, so all eight types
            // are filtered the same way.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            // Built against the caller's manager so the syntax matches the database that manager
            // uses.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // Runs on the caller's connection, so inside a transaction the result includes entries
            // already saved in it.
            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Self-contained variant: creates and disposes its own manager, so it does not run inside
        /// a caller's transaction.
        /// </summary>
        public static decimal GetTotalLancadoDuplicata(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoDuplicata(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Duplicata-type entries, returning 0 when there are
        /// none; entries of 300 and 200 give 500.
        /// </summary>
        public static decimal GetTotalLancadoDuplicata(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Identical to the cash query except for the Duplicata type constant. A change to the
            // join or scoping here has to be matched in every per-type total, or GetTotalLancado
            // would add sums computed under different rules.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Duplicata))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // With a null flag, both confirmed and unconfirmed Duplicata entries stay in the sum.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            // Rendered with the caller's builder, like the other per-type totals.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens its own manager and delegates to the overload below, outside any caller
        /// transaction.
        /// </summary>
        public static decimal GetTotalLancadoCartao(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoCartao(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Cartao-type entries; card entries of 80 and 20 give
        /// 100, and none give 0.
        /// </summary>
        public static decimal GetTotalLancadoCartao(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same query shape as the other per-type totals, filtered to
            // FaturamentoTipoEnum.Cartao and scoped to this operation and company.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Cartao))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // Null keeps both confirmation states; true or false restricts the card sum to that
            // state.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens and disposes a manager just for this total.
        /// </summary>
        public static decimal GetTotalLancadoCheque(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoCheque(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Cheque-type entries, or 0 when there are none;
        /// cheques of 40, 40 and 20 give 100.
        /// </summary>
        public static decimal GetTotalLancadoCheque(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Only the type constant differs from the other totals; the join and the repeated
            // operation and company conditions are the same.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Cheque))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // The same optional confirmation filter as the other totals.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens its own manager and delegates; use the em overload to stay inside a transaction.
        /// </summary>
        public static decimal GetTotalLancadoBoleto(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoBoleto(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Boleto-type entries, returning 0 for an operation
        /// without boletos.
        /// </summary>
        public static decimal GetTotalLancadoBoleto(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same COALESCE(SUM) query as the other types, filtered to FaturamentoTipoEnum.Boleto.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Boleto))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // Null sums every boleto entry regardless of confirmation.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens and disposes its own manager around the query.
        /// </summary>
        public static decimal GetTotalLancadoCredito(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoCredito(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Credito-type entries. Negative values reduce the
        /// sum: entries of 50 and -20 give 30.
        /// </summary>
        public static decimal GetTotalLancadoCredito(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same query shape, filtered to FaturamentoTipoEnum.Credito.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Credito))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // The confirmation filter is applied only when a value is given.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens its own manager and delegates to the overload below.
        /// </summary>
        public static decimal GetTotalLancadoVale(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoVale(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Vale-type entries, 0 when there are none.
        /// </summary>
        public static decimal GetTotalLancadoVale(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same query shape, filtered to FaturamentoTipoEnum.Vale.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Vale))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // The same optional filter on IsConfirmado as the other per-type totals.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Opens its own manager and delegates, outside any caller transaction.
        /// </summary>
        public static decimal GetTotalLancadoPix(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancadoPix(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// Sums ValorFatura of the operation's Pix-type entries; two Pix entries of 35 give 70.
        /// </summary>
        public static decimal GetTotalLancadoPix(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            var operacaoFaturamento = new OperacaoFaturamentoPagarVO();

            // Same query shape, filtered to FaturamentoTipoEnum.Pix and scoped to this operation
            // and company.
            var query = DBQuery
                .Select()
                .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => operacaoFaturamento.ValorFatura)), DBConst.Decimal(0M)))
                .From(operacaoFaturamento)
                .InnerJoin(DBTable.Table(((ManagedEntity)operacao).TableAttribute.Name), DBComparison.All(
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Id),
                        DBField.Field(() => operacaoFaturamento.Operacao.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name)),
                    DBComparison.Equal(
                        DBField.Field(() => operacao.Empresa.Id, ((ManagedEntity)operacao).TableAttribute.Name),
                        DBField.Field(() => operacaoFaturamento.Operacao.Empresa.Id, ((ManagedEntity)operacaoFaturamento).TableAttribute.Name))))
                .WhereField(() => operacaoFaturamento.Tipo, Compare.Equals, DBConst.Const(FaturamentoTipoEnum.Pix))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Id, Compare.Equals, DBConst.Const(operacao.Id))
                .AndWhere(((ManagedEntity)operacaoFaturamento).TableAttribute.Name, () => operacaoFaturamento.Operacao.Empresa.Id, Compare.Equals, DBConst.Const(operacao.Empresa.Id));

            // Null keeps confirmed and unconfirmed Pix entries together.
            if (isConfirmado.HasValue)
                query = query.AndWhere(() => operacaoFaturamento.IsConfirmado, Compare.Equals, DBConst.Int32(isConfirmado));

            // Rendered with the caller's builder so it runs on the caller's database.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            // A single scalar read; COALESCE guarantees a number.
            var total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        #endregion

        #region Método de Confirmação

        /// <summary>
        /// Opens one manager for all eight queries, so they share a connection with each other but
        /// not with the caller.
        /// </summary>
        public static decimal GetTotalLancado(OperacaoVO operacao, bool? isConfirmado = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetTotalLancado(em, operacao, isConfirmado);
            }
        }

        /// <summary>
        /// All totals run on the same entity manager, so inside a transaction they see its
        /// uncommitted entries. The sum covers cash, trade bills, boletos, cheques, cards, credit,
        /// vouchers and Pix.
        /// </summary>
        public static decimal GetTotalLancado(IEntityManager em, OperacaoVO operacao, bool? isConfirmado = null)
        {
            // Eight separate scalar queries run in sequence. Each already returns 0 for a type
            // with no entries, so the sum below never meets a missing value.
            decimal totalLancadoDinheiro = GetTotalLancadoDinheiro(em, operacao, isConfirmado);
            decimal totalLancadoDuplicata = GetTotalLancadoDuplicata(em, operacao, isConfirmado);
            decimal totalLancadoBoleto = GetTotalLancadoBoleto(em, operacao, isConfirmado);
            decimal totalLancadoCheque = GetTotalLancadoCheque(em, operacao, isConfirmado);
            decimal totalLancadoCartao = GetTotalLancadoCartao(em, operacao, isConfirmado);
            decimal totalLancadoCredito = GetTotalLancadoCredito(em, operacao, isConfirmado);
            decimal totalLancadoVale = GetTotalLancadoVale(em, operacao, isConfirmado);
            decimal totalLancadoPix = GetTotalLancadoPix(em, operacao, isConfirmado);

            // Decimal addition is exact, so the order of the terms does not change the result. For
            // example, cash 100, boleto 250, card 50 and nothing else give 400. Entries of any
            // FaturamentoTipoEnum value outside these eight are not counted.
            var somaTotal = totalLancadoDinheiro
                 + totalLancadoBoleto
                 + totalLancadoDuplicata
                 + totalLancadoCheque
                 + totalLancadoCartao
                 + totalLancadoCredito
                 + totalLancadoVale
                 + totalLancadoPix;

            return somaTotal;
        }

        /// <summary>
        /// Runs the confirmation in its own transaction. It commits only after the UPDATE succeeds;
        /// on any exception it rolls back and rethrows, so the caller sees the original failure and
        /// no entry stays half-updated.
        /// </summary>
        public static void ConfirmarFaturamentos(OperacaoVO operacao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The transaction has to start before the UPDATE so that the rollback below
                    // can undo it.
                    em.BeginTransaction();
                    ConfirmarFaturamentos(em, operacao);
                    // Commit is reached only when the UPDATE returned without throwing.
                    em.CommitTransaction();
                }
                catch
                {
                    // Rollback comes before the rethrow, and a bare throw keeps the original
                    // exception and its stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Marks every unconfirmed entry of the operation and company as confirmed in one UPDATE.
        /// It opens no transaction itself, so callers passing their own em decide whether to commit
        /// or roll back.
        /// </summary>
        public static void ConfirmarFaturamentos(IEntityManager em, OperacaoVO operacao)
        {
            var operacaoFaturamentoVO = new OperacaoFaturamentoPagarVO();
            // This true value is what the Set clause writes to the matched rows.
            operacaoFaturamentoVO.IsConfirmado = true;

            // The WHERE matches entries of this operation and company that are still unconfirmed.
            // Already confirmed entries are not rewritten, and a second call matches no rows.
            var command = UpdateCommand.Update(em, operacaoFaturamentoVO, true)
                .Set(() => operacaoFaturamentoVO.IsConfirmado)
                .Where(DetachedCriteria.New(
                    () => operacaoFaturamentoVO.Operacao.Id == operacao.Id,
                    () => operacaoFaturamentoVO.Operacao.Empresa.Id == operacao.Empresa.Id,
                    () => operacaoFaturamentoVO.IsConfirmado == false));

            // Executes on the caller's manager; committing is left to the caller or to the wrapper
            // above.
            command.Execute();
        }

        /// <summary>
        /// Opens its own manager and delegates to the overload below.
        /// </summary>
        public static bool HasFaturamentoConfirmado(OperacaoVO operacao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return HasFaturamentoConfirmado(em, operacao);
            }
        }

        /// <summary>
        /// Returns true when at least one confirmed entry exists for the operation and company. It
        /// returns false otherwise, including when the operation has no entries at all.
        /// </summary>
        public static bool HasFaturamentoConfirmado(IEntityManager em, OperacaoVO operacao)
        {
            OperacaoFaturamentoPagarVO operacaoFaturamentoVO = new OperacaoFaturamentoPagarVO();

            // Only the Id column is requested, since the answer depends only on whether any row
            // exists.
            var lista = em.GetAllList<OperacaoFaturamentoPagarVO>(operacaoFaturamentoVO, ExpressionList.New(
                () => operacaoFaturamentoVO.Id), DetachedCriteria.New(
                    () => operacaoFaturamentoVO.Operacao.Id == operacao.Id,
                    () => operacaoFaturamentoVO.Operacao.Empresa.Id == operacao.Empresa.Id,
                    () => operacaoFaturamentoVO.IsConfirmado == true));

            // Any count above zero gives true; one confirmed entry among five is enough.
            if (lista.Count > 0)
                return true;
            else
                return false;
        }

        #endregion

        #region Métodos de Inclusão dos registros de pagamento/financeiro

        /// <summary>
        /// Records a cash outflow for one entry. It saves an OperacaoPagamento of type
        /// RegistradoraEspecie, then a cash movement in the first destination set in args, checked
        /// in the order open register, treasury, bank account. Finally it marks the entry
        /// confirmed. It works on the caller's manager and opens no transaction, so a failure part
        /// way leaves rollback to the caller.
        /// </summary>
        public static void GerarDebitoRegistradora(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // A non-empty args.observacao replaces the default text. Otherwise {0} takes the
            // operation id and {1} the description of the origin type, so operation 77 gives a
            // text ending in "Operação No.: 77".
            string observacao = StringUtils.IsEmpty(args.observacao)
                ? string.Format("Faturamento à Pagar de {1} à Vista Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description())
                : args.observacao;

            var centroCusto = args.CentroCusto;

            // Checked before anything is saved, so a missing cost center throws without writing a
            // payment or a movement.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            // The payment type is RegistradoraEspecie whichever destination branch runs below, and
            // its value is the entry's ValorFatura with its original sign.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);

            operacaoPagamento.Persisted = true;
            // Saved first so that the movement created below can point to it through
            // OperacaoPagamento.
            em.Save(operacaoPagamento);

            decimal valorPagamento;

            // The movement value is forced to be negative or zero: a positive ValorFatura is
            // negated and a negative one is kept. So 150 becomes -150, -30 stays -30, and 0 stays
            // 0.
            if (args.OperacaoFaturamentoPagar.ValorFatura < 0)
            {
                valorPagamento = args.OperacaoFaturamentoPagar.ValorFatura;
            }
            else
            {
                valorPagamento = args.OperacaoFaturamentoPagar.ValorFatura * -1;
            }

            // Only the first non-null destination is used. If register, treasury and bank account
            // are all null, no movement is written, but the payment record and the confirmation
            // below are still saved.
            if (args.RegistradoraAbertura != null)
            {
                //Se for outra forma de pagamento com débito na caixa
                var movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.RegistradoraAbertura, valorPagamento, 0, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null, false, null);

                // The payment link is set after the insert helper returns, then saved naming only
                // that property.
                movimentacao.OperacaoPagamento = operacaoPagamento;
                em.Save(movimentacao, () => movimentacao.OperacaoPagamento);
            }
            else if (args.Tesouraria != null)
            {
                //Se na tesouraria
                var movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.Tesouraria, valorPagamento, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null);

                // Treasury branch, used only when no open register is given; it gets the same
                // negative value and link.
                movimentacao.OperacaoPagamento = operacaoPagamento;
                em.Save(movimentacao, () => movimentacao.OperacaoPagamento);
            }
            else if (args.ContaBancaria != null)
            {
                //Se na conta bancária
                var movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.ContaBancaria, valorPagamento, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null);

                // Bank account branch, reached only when neither a register nor a treasury is
                // given.
                movimentacao.OperacaoPagamento = operacaoPagamento;
                em.Save(movimentacao, () => movimentacao.OperacaoPagamento);
            }

            // Confirmation is the last step, so an exception anywhere above leaves IsConfirmado
            // unset on the entry.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            // The save names only IsConfirmado, the one field this method changes on the entry.
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Same flow as GerarDebitoRegistradora but limited to the treasury. The payment type is
        /// TesourariaEspecie, and a missing treasury throws instead of being skipped.
        /// </summary>
        public static void GerarDebitoTesouraria(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // A non-empty args.observacao wins; otherwise the default names the origin type and
            // the operation id.
            string observacao = StringUtils.IsEmpty(args.observacao)
                ? string.Format("Faturamento à Pagar de {1} à Vista Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description())
                : args.observacao;

            var centroCusto = args.CentroCusto;

            // As in the other Gerar methods, the cost center is required and checked before any
            // save.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            // The type is fixed to TesourariaEspecie; the value keeps the entry's sign.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.TesourariaEspecie);

            operacaoPagamento.Persisted = true;
            em.Save(operacaoPagamento);

            decimal valorPagamento;

            // Same sign rule as the register method: 200 becomes -200, and -45 stays -45.
            if (args.OperacaoFaturamentoPagar.ValorFatura < 0)
            {
                valorPagamento = args.OperacaoFaturamentoPagar.ValorFatura;
            }
            else
            {
                valorPagamento = args.OperacaoFaturamentoPagar.ValorFatura * -1;
            }

            // The treasury is the only destination this method accepts; register and bank account
            // in args are ignored.
            if (args.Tesouraria != null)
            {
                //Se na tesouraria
                var movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.Tesouraria, valorPagamento, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null);

                movimentacao.OperacaoPagamento = operacaoPagamento;
                em.Save(movimentacao, () => movimentacao.OperacaoPagamento);
            }
            else
            {
                // Thrown after the payment record was saved, so the caller must roll back its
                // transaction to discard that record.
                throw new Exception("Tesouraria não definida.");
            }

            // Reached only when the treasury movement was written.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Reverses credit for one entry. It saves an OperacaoPagamento of type Credito, a register
        /// document numbered from the Venda id, and a credit movement of the negated ValorFatura,
        /// then confirms the entry. args.Venda must be set, since its Id is read to build the
        /// document number.
        /// </summary>
        public static void GerarFinanceiroCreditoEstorno(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // The default text mentions credit; a non-empty args.observacao replaces it.
            string observacao = StringUtils.IsEmpty(args.observacao)
                ? string.Format("Faturamento de {1} com Crédito. Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description())
                : args.observacao;

            var centroCusto = args.CentroCusto;

            // Checked before the payment and the documents are saved.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            // The payment is valued at ValorFatura with its original sign; only the credit
            // movement below is negated.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.Credito);

            operacaoPagamento.Persisted = true;
            em.Save(operacaoPagamento);

            // "DEV_VE" followed by the Venda id formatted with "0", so as a whole number without
            // decimals; Venda id 1234 gives "DEV_VE1234". The 0 and ValorFatura arguments are
            // passed through to the register helper unchanged.
            var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumentoPagar(args, 0, args.OperacaoFaturamentoPagar.ValorFatura, $"DEV_VE{args.Venda.Id:0}", observacao, FaturamentoTipoEnum.Credito);

            // Linked to the payment saved above before its own save, so the document carries the
            // payment reference when written.
            registradoraMovimentacaoDocumento.OperacaoPagamento = operacaoPagamento;
            em.Save(registradoraMovimentacaoDocumento);

            // The credit movement carries the negated ValorFatura: an entry of 80 produces -80,
            // and one of -80 produces 80.
            var movimentacao = CreditoBusiness.InserirMovimentacao(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, -args.OperacaoFaturamentoPagar.ValorFatura, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null, null);

            // The movement is linked to the same payment as the register document.
            movimentacao.OperacaoPagamento = operacaoPagamento;
            em.Save(movimentacao, () => movimentacao.OperacaoPagamento);

            // Confirmation comes after the document and the movement are both saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Turns an entry into a payable duplicata contract with one parcel record per item of
        /// args.OperacaoFaturamentoPagarParcelaList. Save order matters: inclusion marker, payment,
        /// contract, duplicata wrapper, then for each parcel the document parcel before its
        /// duplicata link, so each record references one already saved. The parcel list must not be
        /// empty, as First() below throws on an empty list.
        /// </summary>
        public static void GerarFinanceiroDuplicata(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // Fixed text built from the origin type and the operation id; unlike the cash and
            // credit-reversal methods, args.observacao is not consulted here.
            string observacap = $"Faturamento à Pagar de {args.TipoOperacaoFinanceiraOrigem.Description()} em Duplicata Operação No.: {args.Operacao.Id}";

            var centroCusto = args.CentroCusto;

            // The cost center is required because every parcel below is assigned to it.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            var duplicataInclusaoElretec = new DuplicataPagarOperacaoInclusaoVO();

            // Looks up the inclusion record for this operation and company.
            duplicataInclusaoElretec = EntityUtils.GetEntityByCriteria(em, duplicataInclusaoElretec,
                EntityUtils.GetCriteria(
                    () => duplicataInclusaoElretec.Operacao.Id == args.Operacao.Id,
                    () => duplicataInclusaoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));

            // A record is created only when the lookup found none, so several duplicata entries of
            // the same operation share one inclusion record.
            if (duplicataInclusaoElretec == null)
            {
                duplicataInclusaoElretec = new DuplicataPagarOperacaoInclusaoVO();

                duplicataInclusaoElretec.Operacao = args.Operacao;
                duplicataInclusaoElretec.Persisted = true;

                em.Save(duplicataInclusaoElretec);
            }

            // Payment type InclusaoDuplicataPagar, valued at the entry's full ValorFatura.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoDuplicataPagar);

            operacaoPagamento.Persisted = true;

            // With UsaMaxParcelas, the payment records the actual parcel count and the form's day
            // spacing; otherwise those fields keep what GerarOperacaoPagamento gave them.
            if (args.OperacaoFaturamentoPagar.FormaPagamento.UsaMaxParcelas)
            {
                operacaoPagamento.QuantidadeParcelas = args.OperacaoFaturamentoPagarParcelaList.Count;
                operacaoPagamento.DiasEntreParcelas = args.OperacaoFaturamentoPagar.FormaPagamento.DiasEntreParcelas;
            }

            em.Save(operacaoPagamento);

            // An "open" situation reference is built from the enum id and marked loaded instead of
            // being read from the database. The contract and every parcel share this same
            // instance.
            var situacaoEmAberta = new DocumentoSituacaoVO();
            situacaoEmAberta.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
            situacaoEmAberta.MakeLoaded();

            var contratoPagar = new DocumentoContratoPagarVO();
            contratoPagar.OperacaoPagamento = operacaoPagamento;
            contratoPagar.Pessoa = args.Pessoa;
            // Emission falls back to the current time when the entry has none; the hour is always
            // the current one.
            contratoPagar.DataEmissao = args.OperacaoFaturamentoPagar.Emissao ?? DateTime.Now;
            contratoPagar.HoraEmissao = DateTime.Now.TimeOfDay;
            // Due date and time come from the first parcel in list order, which need not be the
            // earliest one.
            contratoPagar.DataVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento;
            contratoPagar.HoraVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento.TimeOfDay;
            contratoPagar.Empresa = args.Empresa; 
            // The count is cast to decimal so that the division below is a decimal division.
            contratoPagar.QuantidadeParcelas = (decimal)args.OperacaoFaturamentoPagarParcelaList.Count;
            contratoPagar.ValorTotal = args.OperacaoFaturamentoPagar.ValorFatura;
            // Average per parcel: 300 over 3 parcels gives 100, and 100 over 3 gives 33.333… The
            // parcels below keep their own values, so they need not equal this average.
            contratoPagar.ValorPorParcela = contratoPagar.ValorTotal / contratoPagar.QuantidadeParcelas;
            contratoPagar.Observacao = observacap;
            contratoPagar.Situacao = situacaoEmAberta;
            contratoPagar.Persisted = true;

            em.Save(contratoPagar);

            // Duplicata wrapper around the generic contract; every parcel link below points to it.
            var duplicataContratoPagar = new DuplicataContratoPagarVO();
            duplicataContratoPagar.DocumentoContratoPagar = contratoPagar;
            duplicataContratoPagar.Persisted = true;

            em.Save(duplicataContratoPagar);

            // One document parcel plus one duplicata link per input parcel, so three parcels yield
            // six records.
            foreach (var operacaoFaturamentoParcela in args.OperacaoFaturamentoPagarParcelaList)
            {
                var documentoParcelaPagar = new DocumentoParcelaPagarVO();
                documentoParcelaPagar.Situacao = situacaoEmAberta;
                // Each parcel's emission falls back to now when it is missing.
                documentoParcelaPagar.DataEmissao = operacaoFaturamentoParcela.Emissao ?? DateTime.Now;
                documentoParcelaPagar.HoraEmissao = DateTime.Now.TimeOfDay;
                documentoParcelaPagar.DataVencimento = operacaoFaturamentoParcela.Vencimento;
                documentoParcelaPagar.HoraVencimento = operacaoFaturamentoParcela.Vencimento.TimeOfDay;
                documentoParcelaPagar.Parcela = operacaoFaturamentoParcela.Parcela;
                documentoParcelaPagar.ValorLiquidado = 0M;
                // Capital and remaining are both the parcel's value converted to decimal, and
                // nothing is liquidated yet, so remaining equals capital.
                documentoParcelaPagar.ValorCapitalTotal = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.ValorRestante = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                // OperacaoGeradora is the operation held by the payment record.
                documentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                documentoParcelaPagar.CentroCusto = centroCusto;
                documentoParcelaPagar.DocumentoContratoPagar = contratoPagar;
                // These parcels are typed Dinheiro, while the card, cheque and boleto methods use
                // their own document types.
                documentoParcelaPagar.Tipo = DocumentoTipoEnum.Dinheiro;
                // The daily interest rate is read from the company preferences once per parcel, on
                // the same manager.
                documentoParcelaPagar.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
                documentoParcelaPagar.Persisted = true;
                // Parcel note is the contract note plus the parcel number, for example "… Parcela
                // 2".
                documentoParcelaPagar.Observacoes = observacap + " Parcela " + documentoParcelaPagar.Parcela.ToString();

                // A document number given on the input parcel is kept. Only when it is null is one
                // generated, after the other fields are set, since the generator receives the
                // filled parcel.
                documentoParcelaPagar.NumeroDocumento = operacaoFaturamentoParcela.NumeroDocumento ?? ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaPagar);

                // Called before the save, so whatever it sets on the parcel is included in the
                // write.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, documentoParcelaPagar);

                em.Save(documentoParcelaPagar);

                // The link is created after the document parcel is saved, so it references a
                // stored record.
                var duplicataParcelaPagar = new DuplicataParcelaPagarVO();
                duplicataParcelaPagar.DocumentoParcelaPagar = documentoParcelaPagar;
                duplicataParcelaPagar.DuplicataContratoPagar = duplicataContratoPagar;
                duplicataParcelaPagar.Persisted = true;

                em.Save(duplicataParcelaPagar);
            }

            // Confirmation comes last, after every parcel and link is saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Same contract-and-parcels flow as the duplicata method, for card payments. The contract
        /// gets a card wrapper holding the form's BandeiraCartao and the entry's NumeroAutorizacao,
        /// and each parcel gets a card link. A NumeroDocumento on the input parcel is not used
        /// here.
        /// </summary>
        public static void GerarFinanceiroCartao(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {

            string observacap = $"Faturamento à Pagar de {args.TipoOperacaoFinanceiraOrigem.Description()} no Cartão Operação No.: {args.Operacao.Id}";

            var centroCusto = args.CentroCusto;

            // Required before any record is written, as in the other Gerar methods.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            var cartaoInclusaoElretec = new CartaoPagarOperacaoInclusaoVO();

            // Find-or-create of the card inclusion record for this operation and company, so
            // several card entries share one.
            cartaoInclusaoElretec = EntityUtils.GetEntityByCriteria(em, cartaoInclusaoElretec,
                EntityUtils.GetCriteria(
                    () => cartaoInclusaoElretec.Operacao.Id == args.Operacao.Id,
                    () => cartaoInclusaoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));

            if (cartaoInclusaoElretec == null)
            {
                cartaoInclusaoElretec = new CartaoPagarOperacaoInclusaoVO();

                cartaoInclusaoElretec.Operacao = args.Operacao;
                cartaoInclusaoElretec.Persisted = true;

                em.Save(cartaoInclusaoElretec);
            }

            // Payment type InclusaoCartaoPagar, valued at the full ValorFatura.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoCartaoPagar);

            operacaoPagamento.Persisted = true;

            // Parcel count and spacing are copied to the payment only when the form uses
            // UsaMaxParcelas.
            if (args.OperacaoFaturamentoPagar.FormaPagamento.UsaMaxParcelas)
            {
                operacaoPagamento.QuantidadeParcelas = args.OperacaoFaturamentoPagarParcelaList.Count;
                operacaoPagamento.DiasEntreParcelas = args.OperacaoFaturamentoPagar.FormaPagamento.DiasEntreParcelas;
            }

            em.Save(operacaoPagamento);

            // Shared "open" situation reference built from the enum id without a database read.
            var situacaoEmAberta = new DocumentoSituacaoVO();
            situacaoEmAberta.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
            situacaoEmAberta.MakeLoaded();

            var contratoPagar = new DocumentoContratoPagarVO();
            contratoPagar.OperacaoPagamento = operacaoPagamento;
            contratoPagar.Pessoa = args.Pessoa;
            contratoPagar.DataEmissao = args.OperacaoFaturamentoPagar.Emissao ?? DateTime.Now;
            contratoPagar.HoraEmissao = DateTime.Now.TimeOfDay;
            // Due date comes from the first parcel in list order; an empty list throws here before
            // the contract is saved.
            contratoPagar.DataVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento;
            contratoPagar.HoraVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento.TimeOfDay;
            contratoPagar.Empresa = args.Empresa;
            contratoPagar.QuantidadeParcelas = (decimal)args.OperacaoFaturamentoPagarParcelaList.Count;
            contratoPagar.ValorTotal = args.OperacaoFaturamentoPagar.ValorFatura;
            // Example: 250 over 2 parcels gives 125 per parcel.
            contratoPagar.ValorPorParcela = contratoPagar.ValorTotal / contratoPagar.QuantidadeParcelas;
            contratoPagar.Observacao = observacap;
            contratoPagar.Situacao = situacaoEmAberta;           
            contratoPagar.Persisted = true;

            em.Save(contratoPagar);

            var cartaoContratoPagar = new CartaoContratoPagarVO();
            cartaoContratoPagar.DocumentoContratoPagar = contratoPagar;
            // The card brand comes from the payment form, the authorization number from the entry.
            cartaoContratoPagar.BandeiraCartao = args.OperacaoFaturamentoPagar.FormaPagamento.BandeiraCartao;
            cartaoContratoPagar.NumeroAutorizacao = args.OperacaoFaturamentoPagar.NumeroAutorizacao;
            cartaoContratoPagar.Persisted = true;

            em.Save(cartaoContratoPagar);

            // Each input parcel yields a document parcel and a card parcel link.
            foreach (var operacaoFaturamentoParcela in args.OperacaoFaturamentoPagarParcelaList)
            {
                var documentoParcelaPagar = new DocumentoParcelaPagarVO();
                documentoParcelaPagar.Situacao = situacaoEmAberta;
                documentoParcelaPagar.DataEmissao = operacaoFaturamentoParcela.Emissao ?? DateTime.Now;
                documentoParcelaPagar.HoraEmissao = DateTime.Now.TimeOfDay;
                documentoParcelaPagar.DataVencimento = operacaoFaturamentoParcela.Vencimento;
                documentoParcelaPagar.HoraVencimento = operacaoFaturamentoParcela.Vencimento.TimeOfDay;
                documentoParcelaPagar.Parcela = operacaoFaturamentoParcela.Parcela;
                documentoParcelaPagar.ValorLiquidado = 0M;
                documentoParcelaPagar.ValorCapitalTotal = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.ValorRestante = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                documentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                documentoParcelaPagar.CentroCusto = centroCusto;
                documentoParcelaPagar.DocumentoContratoPagar = contratoPagar;
                // Document type Cartao for every parcel of this contract.
                documentoParcelaPagar.Tipo = DocumentoTipoEnum.Cartao;
                // The interest rate is looked up from company preferences for each parcel.
                documentoParcelaPagar.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
                documentoParcelaPagar.Persisted = true;
                documentoParcelaPagar.Observacoes = observacap + " Parcela " + documentoParcelaPagar.Parcela.ToString();

                // Always generated, even when the input parcel carries a NumeroDocumento.
                documentoParcelaPagar.NumeroDocumento = ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaPagar);

                // Runs before the save so its changes to the parcel are written.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, documentoParcelaPagar);

                em.Save(documentoParcelaPagar);

                // The card link ties the saved document parcel to the card contract saved above.
                var cartaoParcelaPagar = new CartaoParcelaPagarVO();
                cartaoParcelaPagar.DocumentoParcelaPagar = documentoParcelaPagar;
                cartaoParcelaPagar.CartaoContratoPagar = cartaoContratoPagar;
                cartaoParcelaPagar.Persisted = true;

                em.Save(cartaoParcelaPagar);
            }

            // Confirmation comes after all card parcels are saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Contract-and-parcels flow for cheques. Bank details from the entry (agency, bank,
        /// account, issuer, issuer document, phone) are copied onto every parcel, while the cheque
        /// number comes from each parcel.
        /// </summary>
        public static void GerarFinanceiroCheque(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            string observacap = $"Faturamento à Pagar de {args.TipoOperacaoFinanceiraOrigem.Description()} em Cheque Operação No.: {args.Operacao.Id}";
            // Read before the check below; the check is on args.CentroCusto itself.
            var centroCusto = args.CentroCusto;

            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            var inclusaoChequeElretec = new ChequePagarOperacaoInclusaoVO();

            // Find-or-create of the cheque inclusion record for this operation and company.
            inclusaoChequeElretec = EntityUtils.GetEntityByCriteria(em, inclusaoChequeElretec,
                EntityUtils.GetCriteria(
                    () => inclusaoChequeElretec.Operacao.Id == args.Operacao.Id,
                    () => inclusaoChequeElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));

            if (inclusaoChequeElretec == null)
            {
                inclusaoChequeElretec = new ChequePagarOperacaoInclusaoVO();

                inclusaoChequeElretec.Operacao = args.Operacao;
                inclusaoChequeElretec.Persisted = true;

                em.Save(inclusaoChequeElretec);
            }

            // Payment type InclusaoChequePagar, valued at the full ValorFatura.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoChequePagar);

            operacaoPagamento.Persisted = true;

            // Parcel count and spacing are copied only when the form uses UsaMaxParcelas.
            if (args.OperacaoFaturamentoPagar.FormaPagamento.UsaMaxParcelas)
            {
                operacaoPagamento.QuantidadeParcelas = args.OperacaoFaturamentoPagarParcelaList.Count;
                operacaoPagamento.DiasEntreParcelas = args.OperacaoFaturamentoPagar.FormaPagamento.DiasEntreParcelas;
            }

            em.Save(operacaoPagamento);

            var situacaoEmAberta = new DocumentoSituacaoVO();
            situacaoEmAberta.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
            situacaoEmAberta.MakeLoaded();

            var contratoPagar = new DocumentoContratoPagarVO();
            contratoPagar.OperacaoPagamento = operacaoPagamento;
            contratoPagar.Pessoa = args.Pessoa;
            contratoPagar.DataEmissao = args.OperacaoFaturamentoPagar.Emissao ?? DateTime.Now;
            contratoPagar.HoraEmissao = DateTime.Now.TimeOfDay;
            // Due date from the first parcel in list order; the list must not be empty.
            contratoPagar.DataVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento;
            contratoPagar.HoraVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento.TimeOfDay;
            contratoPagar.Empresa = args.Empresa;
            contratoPagar.QuantidadeParcelas = (decimal)args.OperacaoFaturamentoPagarParcelaList.Count;
            contratoPagar.ValorTotal = args.OperacaoFaturamentoPagar.ValorFatura;
            // Example: 120 over 4 cheques gives 30 per cheque.
            contratoPagar.ValorPorParcela = contratoPagar.ValorTotal / contratoPagar.QuantidadeParcelas;
            contratoPagar.Observacao = observacap;
            contratoPagar.Situacao = situacaoEmAberta;           
            contratoPagar.Persisted = true;

            em.Save(contratoPagar);

            // Cheque wrapper of the contract; each cheque parcel below points to it.
            var chequeContratoPagar = new ChequeContratoPagarVO();
            chequeContratoPagar.DocumentoContratoPagar = contratoPagar;
            chequeContratoPagar.Persisted = true;

            em.Save(chequeContratoPagar);

            // Each input parcel produces a document parcel and a cheque record.
            foreach (OperacaoFaturamentoPagarParcelaVO operacaoFaturamentoParcela in args.OperacaoFaturamentoPagarParcelaList)
            {
                var documentoParcelaPagar = new DocumentoParcelaPagarVO();
                documentoParcelaPagar.Situacao = situacaoEmAberta;
                documentoParcelaPagar.DataEmissao = operacaoFaturamentoParcela.Emissao ?? DateTime.Now;
                documentoParcelaPagar.HoraEmissao = DateTime.Now.TimeOfDay;
                documentoParcelaPagar.DataVencimento = operacaoFaturamentoParcela.Vencimento;
                documentoParcelaPagar.HoraVencimento = operacaoFaturamentoParcela.Vencimento.TimeOfDay;
                documentoParcelaPagar.Parcela = operacaoFaturamentoParcela.Parcela;
                documentoParcelaPagar.ValorLiquidado = 0M;
                documentoParcelaPagar.ValorCapitalTotal = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.ValorRestante = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                documentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                documentoParcelaPagar.CentroCusto = centroCusto;
                documentoParcelaPagar.DocumentoContratoPagar = contratoPagar;
                // Document type Cheque for every parcel.
                documentoParcelaPagar.Tipo = DocumentoTipoEnum.Cheque;
                documentoParcelaPagar.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
                documentoParcelaPagar.Persisted = true;
                documentoParcelaPagar.Observacoes = observacap + " Parcela " + documentoParcelaPagar.Parcela.ToString();

                // Always generated, as in the card method.
                documentoParcelaPagar.NumeroDocumento = ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaPagar);

                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, documentoParcelaPagar);

                em.Save(documentoParcelaPagar);

                var chequeParcelaPagar = new ChequeParcelaPagarVO();
                chequeParcelaPagar.DocumentoParcelaPagar = documentoParcelaPagar;
                chequeParcelaPagar.Persisted = true;

                // Agency, account, issuer and phone are the same on every parcel because they are
                // read from the entry, not from the parcel.
                chequeParcelaPagar.Agencia = args.OperacaoFaturamentoPagar.Agencia;

                // The bank is optional. When present, a new reference carrying only its Id is
                // built and marked loaded, instead of reusing the entry's bank object.
                if (args.OperacaoFaturamentoPagar.Banco != null)
                {
                    chequeParcelaPagar.Banco = new FinanceiroBancoVO();
                    chequeParcelaPagar.Banco.SetEntityId(args.OperacaoFaturamentoPagar.Banco.Id);
                    chequeParcelaPagar.Banco.MakeLoaded();
                }

                chequeParcelaPagar.ChequeContratoPagar = chequeContratoPagar;
                chequeParcelaPagar.CpfCnpjEmitente = args.OperacaoFaturamentoPagar.CpfCnpjEmitente;
                chequeParcelaPagar.Emitente = args.OperacaoFaturamentoPagar.Emitente;
                chequeParcelaPagar.Fone = args.OperacaoFaturamentoPagar.Fone;
                chequeParcelaPagar.NumeroConta = args.OperacaoFaturamentoPagar.NumeroConta;

                // Only the cheque number varies from parcel to parcel.
                chequeParcelaPagar.NumeroCheque = operacaoFaturamentoParcela.NumeroCheque;

                chequeParcelaPagar.Persisted = true;

                // Saved after its document parcel, which it references.
                em.Save(chequeParcelaPagar);
            }

            // Confirmation comes after all cheque records are saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Contract-and-parcels flow for boletos. The contract wrapper stores args.TaxaValor, and
        /// each parcel gets args.Cedente plus its own NossoNumero and LinhaDigitavel.
        /// </summary>
        public static void GerarFinanceiroBoleto(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            string observacap = $"Faturamento à Pagar de {args.TipoOperacaoFinanceiraOrigem.Description()} no Boleto Operação No.: {args.Operacao.Id}";

            var centroCusto = args.CentroCusto;

            // Checked before the inclusion record or any payment is written.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            var inclusaoBoletoElretec = new BoletoPagarOperacaoInclusaoVO();

            // Find-or-create of the boleto inclusion record for this operation and company.
            inclusaoBoletoElretec = EntityUtils.GetEntityByCriteria(em, inclusaoBoletoElretec,
                EntityUtils.GetCriteria(
                    () => inclusaoBoletoElretec.Operacao.Id == args.Operacao.Id,
                    () => inclusaoBoletoElretec.Operacao.Empresa.Id == args.Operacao.Empresa.Id));

            if (inclusaoBoletoElretec == null)
            {
                inclusaoBoletoElretec = new BoletoPagarOperacaoInclusaoVO();

                inclusaoBoletoElretec.Operacao = args.Operacao;
                inclusaoBoletoElretec.Persisted = true;

                em.Save(inclusaoBoletoElretec);
            }

            // Payment type InclusaoBoletoPagar, valued at the full ValorFatura.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.InclusaoBoletoPagar);

            operacaoPagamento.Persisted = true;

            // Parcel count and spacing are set on the payment only when the form uses
            // UsaMaxParcelas.
            if (args.OperacaoFaturamentoPagar.FormaPagamento.UsaMaxParcelas)
            {
                operacaoPagamento.QuantidadeParcelas = args.OperacaoFaturamentoPagarParcelaList.Count;
                operacaoPagamento.DiasEntreParcelas = args.OperacaoFaturamentoPagar.FormaPagamento.DiasEntreParcelas;
            }

            em.Save(operacaoPagamento);

            // Shared "open" situation reference for the contract and all parcels.
            var situacaoEmAberta = new DocumentoSituacaoVO();
            situacaoEmAberta.SetEntityId((int)DocumentoSituacaoEnum.Aberto);
            situacaoEmAberta.MakeLoaded();

            var contratoPagar = new DocumentoContratoPagarVO();
            contratoPagar.OperacaoPagamento = operacaoPagamento;
            contratoPagar.Pessoa = args.Pessoa;
            contratoPagar.DataEmissao = args.OperacaoFaturamentoPagar.Emissao ?? DateTime.Now;
            contratoPagar.HoraEmissao = DateTime.Now.TimeOfDay;
            // Due date from the first parcel in list order; an empty list throws here.
            contratoPagar.DataVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento;
            contratoPagar.HoraVencimento = args.OperacaoFaturamentoPagarParcelaList.First().Vencimento.TimeOfDay;
            contratoPagar.Empresa = args.Empresa;
            contratoPagar.QuantidadeParcelas = (decimal)args.OperacaoFaturamentoPagarParcelaList.Count;
            contratoPagar.ValorTotal = args.OperacaoFaturamentoPagar.ValorFatura;
            // Example: 600 over 3 boletos gives 200 per boleto.
            contratoPagar.ValorPorParcela = contratoPagar.ValorTotal / contratoPagar.QuantidadeParcelas;
            contratoPagar.Observacao = observacap;
            contratoPagar.Situacao = situacaoEmAberta;            
            contratoPagar.Persisted = true;

            em.Save(contratoPagar);

            var boletoContratoPagar = new BoletoContratoPagarVO();
            boletoContratoPagar.DocumentoContratoPagar = contratoPagar;
            // TaxaValor comes from args, not from the entry.
            boletoContratoPagar.TaxaValor = args.TaxaValor;
            boletoContratoPagar.Persisted = true;

            em.Save(boletoContratoPagar);

            // Each input parcel yields a document parcel and a boleto parcel record.
            foreach (var operacaoFaturamentoParcela in args.OperacaoFaturamentoPagarParcelaList)
            {
                var documentoParcelaPagar = new DocumentoParcelaPagarVO();
                documentoParcelaPagar.Situacao = situacaoEmAberta;
                documentoParcelaPagar.DataEmissao = operacaoFaturamentoParcela.Emissao ?? DateTime.Now;
                documentoParcelaPagar.HoraEmissao = DateTime.Now.TimeOfDay;
                documentoParcelaPagar.DataVencimento = operacaoFaturamentoParcela.Vencimento;
                documentoParcelaPagar.HoraVencimento = operacaoFaturamentoParcela.Vencimento.TimeOfDay;
                documentoParcelaPagar.Parcela = operacaoFaturamentoParcela.Parcela;
                documentoParcelaPagar.ValorLiquidado = 0M;
                documentoParcelaPagar.ValorCapitalTotal = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.ValorRestante = operacaoFaturamentoParcela.Valor.ToDecimal();
                documentoParcelaPagar.OperacaoPagamento = operacaoPagamento;
                documentoParcelaPagar.OperacaoGeradora = operacaoPagamento.Operacao;
                documentoParcelaPagar.CentroCusto = centroCusto;
                documentoParcelaPagar.DocumentoContratoPagar = contratoPagar;
                // Document type Boleto for every parcel.
                documentoParcelaPagar.Tipo = DocumentoTipoEnum.Boleto;
                documentoParcelaPagar.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa, false);
                documentoParcelaPagar.Persisted = true;
                documentoParcelaPagar.Observacoes = observacap + " Parcela " + documentoParcelaPagar.Parcela.ToString();

                // As in the duplicata method, a NumeroDocumento given on the input parcel takes
                // precedence over a generated one.
                documentoParcelaPagar.NumeroDocumento = operacaoFaturamentoParcela.NumeroDocumento ?? ContaPagarDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaPagar);

                // Called before the save so its changes are included.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, documentoParcelaPagar);

                em.Save(documentoParcelaPagar);

                var boletoParcelaPagar = new BoletoParcelaPagarVO();
                boletoParcelaPagar.DocumentoParcelaPagar = documentoParcelaPagar;
                boletoParcelaPagar.BoletoContratoPagar = boletoContratoPagar;
                // Cedente is the same on every parcel; NossoNumero and LinhaDigitavel are taken
                // per parcel.
                boletoParcelaPagar.Cedente = args.Cedente;
                boletoParcelaPagar.NossoNumero = operacaoFaturamentoParcela.NossoNumero;
                boletoParcelaPagar.LinhaDigitavel = operacaoFaturamentoParcela.LinhaDigitavel;
                boletoParcelaPagar.Persisted = true;

                em.Save(boletoParcelaPagar);
            }

            // Confirmation comes after all boleto records are saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Records a credit movement for one entry. It saves a Credito payment, a register document
        /// numbered from the operation id, and a credit movement with ValorFatura as given, then
        /// confirms the entry. Unlike the credit reversal, it keeps the sign, ignores
        /// args.observacao and does not read args.Venda.
        /// </summary>
        public static void GerarFinanceiroCreditoNegativo(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // The observation is always the default text; args.observacao is not consulted.
            string observacao = string.Format("Faturamento de {1} com Crédito. Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description());

            var centroCusto = args.CentroCusto;

            // Required before the payment is saved.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.Credito);

            operacaoPagamento.Persisted = true;
            em.Save(operacaoPagamento);

            // "OP" plus the operation id as a whole number, for example "OP5512"; this overload
            // takes no value arguments, unlike the call in the credit reversal.
            var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumentoPagar(args, $"OP{args.Operacao.Id:0}", observacao, FaturamentoTipoEnum.Credito);

            // Linked to the payment before its own save.
            registradoraMovimentacaoDocumento.OperacaoPagamento = operacaoPagamento;
            em.Save(registradoraMovimentacaoDocumento);

            // ValorFatura is passed with its sign: -60 stays -60, where the credit reversal would
            // pass 60.
            var movimentacao = CreditoBusiness.InserirMovimentacao(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.OperacaoFaturamentoPagar.ValorFatura, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null, null);

            // The movement is tied to the same payment as the register document.
            movimentacao.OperacaoPagamento = operacaoPagamento;
            em.Save(movimentacao, () => movimentacao.OperacaoPagamento);

            // Confirmation comes after the document and the movement are saved.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado);
        }

        /// <summary>
        /// Records a supplier credit movement. It saves a CreditoFornecedor payment and a movement
        /// of the negated ValorFatura, then marks the entry both confirmed and IsFornecedor. No
        /// register document is created here.
        /// </summary>
        public static void GerarFinanceiroCreditoFornecedorNegativo(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // The observation is always the default text, naming the origin type and the operation
            // id.
            string observacao = string.Format("Faturamento de {1} com Crédito de Fornecedor. Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description());

            var centroCusto = args.CentroCusto;

            // Required before any save, as in the other Gerar methods.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            // The payment keeps ValorFatura's sign; only the movement below is negated.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.CreditoFornecedor);

            operacaoPagamento.Persisted = true;
            em.Save(operacaoPagamento);

            decimal valor = args.OperacaoFaturamentoPagar.ValorFatura;

            // The movement value is ValorFatura negated: 90 becomes -90, and -90 becomes 90.
            var movimentacao = CreditoFornecedorBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, valor * -1, centroCusto, observacao, FormaterUtils.FormatInteger(args.Operacao.Id), true, null);

            // Linked to the payment saved above.
            movimentacao.OperacaoPagamento = operacaoPagamento;
            em.Save(movimentacao, () => movimentacao.OperacaoPagamento);

            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            // IsFornecedor is set together with IsConfirmado, and both are named in one save.
            args.OperacaoFaturamentoPagar.IsFornecedor = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado, () => args.OperacaoFaturamentoPagar.IsFornecedor);
        }

        /// <summary>
        /// Issues a vale for the entry's value and books it. It creates the vale credit, a Vale
        /// payment, a register document, and a credit entry tied to the vale and linked to that
        /// document. It then marks the entry confirmed and IsFornecedor. args.Venda must be set
        /// because its Id is read early.
        /// </summary>
        public static void GerarFinanceiroValeEstorno(IEntityManager em, OperacaoFaturamentoPagarArgs args)
        {
            // A non-empty args.observacao replaces the default vale text.
            string observacao = StringUtils.IsEmpty(args.observacao)
                ? string.Format("Faturamento de {1} com Vale. Operação No.: {0}", args.Operacao.Id, args.TipoOperacaoFinanceiraOrigem.Description())
                : args.observacao;

            var centroCusto = args.CentroCusto;

            // Checked before the vale or the payment is created.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }

            string documentoVale = $"EST{args.Venda.Id:0}";
            // Vale number: the integer value of TipoValeOrigemEnum.Credito, then the company id
            // padded to two digits and the operation id padded to ten. Company 3 and operation
            // 4521 append "03" and "0000004521". Ids wider than the padding are written in full,
            // so the length can grow.
            string numero = $"{(int)TipoValeOrigemEnum.Credito}{args.Empresa.Id:00}{args.Operacao.Id:0000000000}";

            // The vale is valued at ValorFatura, the same person is passed in both person slots,
            // and the remaining flags are passed through unchanged.
            var valeCredito = CreditoBusiness.GerarValeCredito(em, args.Empresa, args.Usuario, args.Operacao, args.Pessoa, args.Pessoa, args.OperacaoFaturamentoPagar.ValorFatura, numero, TipoOperacaoFinanceiraEnum.Vale, 0, false, false, null, false);

            // Set and then saved naming only Persisted.
            valeCredito.Persisted = true;
            em.Save(valeCredito, () => valeCredito.Persisted);

            // Vale payment, valued at ValorFatura with its sign.
            var operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(args.Operacao, args.OperacaoFaturamentoPagar.FormaPagamento, args.OperacaoFaturamentoPagar.ValorFatura, args.TipoOperacaoFinanceiraOrigem, TipoOperacaoFinanceiraEnum.Vale);

            operacaoPagamento.Persisted = true;
            em.Save(operacaoPagamento);

            // Register document numbered "OP" plus the operation id, carrying ValorFatura.
            var registradoraMovimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumentoPagar(args, 0, args.OperacaoFaturamentoPagar.ValorFatura, $"OP{args.Operacao.Id:0}", observacao, FaturamentoTipoEnum.Vale);

            // Linked to the payment before its save.
            registradoraMovimentacaoDocumento.OperacaoPagamento = operacaoPagamento;
            em.Save(registradoraMovimentacaoDocumento);

            // The credit entry uses the vale's OperacaoOrigem rather than args.Operacao, and
            // receives the vale itself as its last argument.
            var movimentacao = CreditoBusiness.InserirCredito(em, args.Empresa, args.Usuario, valeCredito.OperacaoOrigem, args.Pessoa, args.OperacaoFaturamentoPagar.ValorFatura, args.CentroCusto, observacao, null, true, null, valeCredito);

            // Here the movement is linked to the register document rather than directly to the
            // payment; the document carries the payment link.
            movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumento;
            em.Save(movimentacao, () => movimentacao.RegistradoraMovimentacaoDocumento);

            // Both flags are written in one save after every other record exists.
            args.OperacaoFaturamentoPagar.IsConfirmado = true;
            args.OperacaoFaturamentoPagar.IsFornecedor = true;
            em.Save(args.OperacaoFaturamentoPagar, () => args.OperacaoFaturamentoPagar.IsConfirmado, () => args.OperacaoFaturamentoPagar.IsFornecedor);
        }

        #endregion

        /// <summary>
        /// Maps each parcel of the invoice arguments to an unsaved
        /// OperacaoFaturamentoPagarParcelaVO. It copies due date, value and document number, and
        /// gives every parcel the args' payment type. Order follows args.Parcelas, and an empty
        /// list yields an empty result.
        /// </summary>
        public static List<OperacaoFaturamentoPagarParcelaVO> GerarFaturamentoParcelas(NotaFiscalFornecedorFinanceiroArgs notaFiscalFornecedorFinanceiroArgs)
        {
            // Parcelas
            int numeroParcela = 1;

            // A fresh list per call; nothing is saved here.
            List<OperacaoFaturamentoPagarParcelaVO> faturamentoParcelas = new List<OperacaoFaturamentoPagarParcelaVO>();

            foreach (var parcela in notaFiscalFornecedorFinanceiroArgs.Parcelas)
            {
                var faturamentoDebitoParcela = new OperacaoFaturamentoPagarParcelaVO();
                // The Id is the 1-based position in the input, stored as double?; three parcels
                // get Ids 1, 2 and 3. The Parcela property is not set here.
                faturamentoDebitoParcela.Id = (double?)numeroParcela;
                faturamentoDebitoParcela.Vencimento = parcela.DataVencimentoParcela;
                faturamentoDebitoParcela.Valor = parcela.ValorParcela;
                // Every parcel gets the same type, taken from the args rather than from the source
                // parcel.
                faturamentoDebitoParcela.Tipo = notaFiscalFornecedorFinanceiroArgs.TipoPagamento;
                faturamentoDebitoParcela.NumeroDocumento = parcela.NumeroDocumento;

                // Incremented after each parcel so that the numbering has no gaps.
                numeroParcela++;

                faturamentoParcelas.Add(faturamentoDebitoParcela);
            }

            // Returned in input order, ready for GerarFaturamento to link and save.
            return faturamentoParcelas;
        }

        /// <summary>
        /// Creates one payment entry for the operation from the invoice arguments and saves it with
        /// its parcels on the caller's manager. It opens no transaction, so the caller decides
        /// whether to commit or roll back.
        /// </summary>
        public static void GerarFaturamento(IEntityManager em, OperacaoVO operacao, NotaFiscalFornecedorFinanceiroArgs notaFiscalFornecedorFinanceiroArgs)
        {

            // Parcels are built first so that their count can be validated and stored on the
            // entry.
            var lisParc = GerarFaturamentoParcelas(notaFiscalFornecedorFinanceiroArgs);

            // Checked before any save, so an invoice without parcels writes nothing.
            if (lisParc == null || lisParc.Count == 0)
            {
                throw new Exception("A quantidade de parcelas deve ser maior que zero.");
            }

            var faturamento = new OperacaoFaturamentoPagarVO();
            faturamento.Operacao = operacao;
            faturamento.FormaPagamento = notaFiscalFornecedorFinanceiroArgs.FormaPagamento;
            faturamento.CentroCusto = notaFiscalFornecedorFinanceiroArgs.CentroCusto;
            // QtdParcelas equals the number of parcels built above.
            faturamento.QtdParcelas = lisParc.Count;
            // ValorPago and ValorFatura both receive the invoice total. For such an entry
            // ValorPago minus ValorFatura is 0, so it adds nothing to GetTotalLancadoTroco, while
            // its ValorFatura counts in the per-type total that matches its Tipo.
            faturamento.ValorPago = notaFiscalFornecedorFinanceiroArgs.ValorTotal;
            faturamento.ValorFatura = notaFiscalFornecedorFinanceiroArgs.ValorTotal;
            faturamento.NumeroDoc = notaFiscalFornecedorFinanceiroArgs.NumeroDocumento;
            // Emission is stamped with the current time.
            faturamento.Emissao = DateTime.Now;
            // Tipo decides which per-type total in GetTotalLancado includes this entry.
            faturamento.Tipo = notaFiscalFornecedorFinanceiroArgs.TipoPagamento;
            // The entry is saved before its parcels so they can reference it; IsConfirmado is not
            // assigned here.
            em.Save(faturamento);

            foreach (var item in lisParc)
            {
                // Each parcel is linked to the saved entry and then saved one by one, keeping the
                // Ids set by GerarFaturamentoParcelas.
                item.OperacaoFaturamentoPagar = faturamento;
                em.Save(item);
            }
        }
    }
}
