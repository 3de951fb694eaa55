/*
 * Sums payment amounts recorded for one attendance (Atendimento) in its billing table, by payment
 * type: duplicata, card and cheque, and for some types only the product or service share. Each
 * total has two overloads: one opens its own entity manager and disposes it after the call, and
 * the other takes a caller's IEntityManager and does the work. The worker builds a SELECT with the
 * framework's query builder. It joins the billing rows to the attendance table and filters by
 * payment type, attendance Id and company Id, then optionally by the confirmed and generated
 * flags. It renders the query to SQL for the manager's database and reads back a single decimal,
 * building each query from scratch with no shared state.
 */
namespace PelnoDex.Business.Operacoes.Atendimento
{
    using System;
    using System.Data;
    using System.Linq;

    using Veltatec.Data;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.SqlBuilder;
    using Veltatec.Data.SqlBuilder.Query;
    using Veltatec.Data.Utils;

    using PelnoDex.Business.Extensions;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Enums.Financeiro;
    
    public static partial class AtendimentoFaturamentoBusiness
    {
        #region SERVICO

        /// <summary>
        /// Retorna o Total de Lancamento(Parcelas) de Duplicata, no Servico Faturado de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoDuplicataServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Creates a manager bound to PelnoDexEntity just for this call, and the using block
            // disposes it after the scalar is read. Callers that already hold a manager can call
            // the overload that takes one instead of opening a second.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Passes the optional flags through unchanged, so a null flag here still means no
                // filter on that column.
                return AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicataServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Recupera o total lançado em duplicata, no serviço do Atendimento
        /// </summary>
        /// <param name="em">Gerenciador de Entidade</param>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor Total</returns>
        public static decimal GetTotalLancadoDuplicataServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Serves only as a template: the lambdas below read its property paths and
            // TableAttribute to name the billing table and its columns, and no row is read into
            // it.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // The inner join matches the attendance table on both Id and Empresa.Id. The WHERE
            // clauses then keep only billing rows with this attendance's Id and company Id.
            // Because atendimento.Id and atendimento.Empresa.Id are read directly here, both
            // atendimento and its Empresa must be non-null, or building the query throws.
            var query = DBQuery.Select()
                               .Field(DBFunction.Function(
                                                      Function.IsNull
                                                     ,DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoServico))
                                                     ,DBConst.Decimal(0)
                                                  )
                                     )
                               .From(atendimentoFaturamento)
                               .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name)
                                         ,DBComparison.All(DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          ,DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),  DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          )
                                         )
                               .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Duplicata))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // When isConfirmado is null, no condition is added, so confirmed and unconfirmed rows
            // are both summed. Otherwise the flag is passed to the builder as an Int32 constant
            // and compared for equality with IsConfirmado.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // IsGerado follows the same rule, and the two optional filters are independent, so
            // passing both keeps only rows that match both flags.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // Renders the finished query with the SQL builder of this manager's database, so the
            // same query object produces SQL for whichever database the manager targets.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            // Returns the single value of the one-column aggregate. For example, two duplicata
            // rows with ValorPagoServico 120.00 and 80.50 give 200.50. With no matching rows SUM
            // is NULL, and the ISNULL wrapper turns that into 0.
            return em.ExecuteScalar<decimal>(sql);
        }

        #endregion SERVICO

        #region CARTÃO

        /// <summary>
        /// Retorna o Total Lançado no Cartão, em pagamento de Serviço/Produto de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoCartao(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Same wrapper pattern as the duplicata total: a short-lived manager that is disposed
            // when the call returns.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCartao(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Recupera o Total Lançado no Cartão, em pagamento de Serviço/Produto de um Atendimento
        /// </summary>
        /// <param name="em">Gerenciador de Entidade</param>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor Total</returns>
        public static decimal GetTotalLancadoCartao(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Template object that names the billing table and columns, as in the service
            // duplicata query.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Differs from the duplicata query in two places: it sums the full ValorPago column
            // and filters Tipo to Cartao. For example, card rows paying 100.00 and 45.00 sum to
            // 145.00, with no split between product and service.
            var query = DBQuery.Select()
                               .Field(DBFunction.Function(
                                                      Function.IsNull
                                                     ,DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago))
                                                     ,DBConst.Decimal(0)
                                                  )
                                     )
                               .From(atendimentoFaturamento)
                               .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name)
                                         ,DBComparison.All(DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          ,DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),  DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          )
                                         )
                               .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cartao))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // The optional confirmed and generated filters follow the same null-means-all rule as
            // in the duplicata total.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // Rendered and executed like the other totals, returning 0 when no card row matches.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        #endregion CARTÃO

        #region PRODUTO

        #region CARTÃO

        /// <summary>
        /// Retorna o Total de Lancamento(Parcelas) no Cartao, no Produto Faturado de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoCartaoProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Opens and disposes its own manager around the worker overload below.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCartaoProduto(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Recupera o total lançado no cartão, no produto do Atendimento
        /// </summary>
        /// <param name="em">Gerenciador de Entidade</param>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor Total</returns>
        public static decimal GetTotalLancadoCartaoProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Template for table and column names; only its property paths are used.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Uses the same card filter as GetTotalLancadoCartao (Tipo Cartao, attendance Id and
            // company Id) but sums ValorPagoProduto, so it returns only the product share. Take a
            // card row with ValorPago 100.00, ValorPagoProduto 30.00 and ValorPagoServico 70.00:
            // it gives 100.00 in the card total, 30.00 here and 70.00 in the service variant.
            var query = DBQuery.Select()
                               .Field(DBFunction.Function(
                                                      Function.IsNull
                                                     ,DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoProduto))
                                                     ,DBConst.Decimal(0)
                                                  )
                                     )
                               .From(atendimentoFaturamento)
                               .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name)
                                         ,DBComparison.All(DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          ,DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),  DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          )
                                         )
                               .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cartao))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // A null flag adds no condition, and a non-null flag is compared for equality,
            // appended after the Tipo and key filters.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        #endregion CARTÃO

        #region CARTÃO SERVICO

        /// <summary>
        /// Retorna o Total de Lancamento(Parcelas) no Cartao, no Servico Faturado de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoCartaoServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Wrapper that owns a manager for a single call of the card service total.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCartaoServico(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Recupera o total lançado no cartão, no serviço do Atendimento
        /// </summary>
        /// <param name="em">Gerenciador de Entidade</param>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor Total</returns>
        public static decimal GetTotalLancadoCartaoServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Template object whose fields only name columns for the builder.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Sums ValorPagoServico for this attendance's card rows. Apart from the Tipo constant
            // (Cartao instead of Duplicata), the query matches GetTotalLancadoDuplicataServico, so
            // any change to the join or filters should be checked in both.
            var query = DBQuery.Select()
                               .Field(DBFunction.Function(
                                                      Function.IsNull
                                                     ,DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPagoServico))
                                                     ,DBConst.Decimal(0)
                                                  )
                                     )
                               .From(atendimentoFaturamento)
                               .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name)
                                         ,DBComparison.All(DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          ,DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),  DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          )
                                         )
                               .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cartao))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            // IsGerado is filtered only when a value is given; a null leaves both generated and
            // non-generated rows in the sum.
            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        #endregion CARTÃO SERVICO

        #endregion PRODUTO

        #region CHEQUE

        /// <summary>
        /// Retorna o Total Lançado no Cheque, em pagamento de Serviço/Produto de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoCheque(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Opens a manager for one cheque total and disposes it on return, including when the
            // query throws.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(em, atendimento, isConfirmado, isGerado);
            }
        }

        /// <summary>
        /// Recupera o Total Lançado no Cheque, em pagamento de Serviço/Produto de um Atendimento
        /// </summary>
        /// <param name="em">Gerenciador de Entidade</param>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor Total</returns>
        public static decimal GetTotalLancadoCheque(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Template that names the billing table and columns for the cheque query.
            var atendimentoFaturamento = new AtendimentoFaturamentoVO();

            // Sums the full ValorPago of rows whose Tipo is Cheque, with the same join on
            // attendance Id and company Id as the other totals. This query does not split product
            // and service.
            var query = DBQuery.Select()
                               .Field(DBFunction.Function(
                                                      Function.IsNull
                                                     ,DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoFaturamento.ValorPago))
                                                     ,DBConst.Decimal(0)
                                                  )
                                     )
                               .From(atendimentoFaturamento)
                               .InnerJoin(DBTable.Table(atendimento.TableAttribute.Name)
                                         ,DBComparison.All(DBComparison.Equal(DBField.Field(() => atendimento.Id), DBField.Field(() => atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          ,DBComparison.Equal(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name),  DBField.Field(() => atendimentoFaturamento.Atendimento.Empresa.Id, atendimentoFaturamento.TableAttribute.Name))
                                                          )
                                         )
                               .WhereField(() => atendimentoFaturamento.Tipo, Compare.Equal, DBConst.Const(FaturamentoTipoEnum.Cheque))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Id, Compare.Equal, DBConst.Const(atendimento.Id))
                               .AndWhere(atendimentoFaturamento.TableAttribute.Name, () => atendimentoFaturamento.Atendimento.Empresa.Id, Compare.Equal, DBConst.Const(atendimento.Empresa.Id));

            // The isConfirmado and isGerado filters behave as in the other totals: a null skips
            // the condition.
            if (isConfirmado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsConfirmado, Compare.Equal, DBConst.Int32(isConfirmado));
            }

            if (isGerado != null)
            {
                query = query.AndWhere(() => atendimentoFaturamento.IsGerado, Compare.Equal, DBConst.Int32(isGerado));
            }

            // Renders SQL for the manager's database, and the scalar read below gives 0 for an
            // attendance with no cheque rows.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            return em.ExecuteScalar<decimal>(sql);
        }

        #endregion CHEQUE

        #region CHEQUE PRODUTO

        /// <summary>
        /// Retorna o Total de Lancamento(Parcelas) no Cheque, no Produto Faturado de um Atendimento
        /// </summary>
        /// <param name="atendimento">Atendimento</param>
        /// <param name="isConfirmado">Se vai ser Confirmada</param>
        /// <param name="isGerado">Se veio do Financeiro</param>
        /// <returns>Valor total</returns>
        public static decimal GetTotalLancadoChequeProduto(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
        {
            // Creates a manager tied to PelnoDexEntity and disposes it once the product cheque
            // total has been read.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Delegates to the overload that takes an IEntityManager, forwarding the
                // attendance and both optional flags unchanged.
                return AtendimentoFaturamentoBusiness.GetTotalLancadoChequeProduto(em, atendimento, isConfirmado, isGerado);
            }
        }
        #endregion CHEQUE PRODUTO
    }
}
