/*
 * Computes totals and an average for card-paid payable parcels, and creates, persists and deletes
 * card contracts with their parcels. Each query method opens its own entity manager and builds a
 * select over the payable parcel. It then lets DBInnerJoinResolver adjust the select using the
 * caller's criteria and appends that criteria's SQL text after a literal " AND ". Because of that
 * appended text, every select must already end in a WHERE clause. Each write method comes in two
 * forms: one opens a transaction and rolls back on any exception, and the other runs on a
 * caller-supplied entity manager, so it joins whatever transaction that caller holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using System.Data;
using Veltatec.Data;
using PelnoDex.Business.Extensions;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao {
    /// <summary>
    /// Stateless helpers; the only state is the entity manager each method creates or receives, and
    /// none of it is kept between calls.
    /// </summary>
    public static class ContaPagarCartaoBusiness {

        /// <summary>
        /// Returns the average number of days between each parcel's due date and the database's
        /// current date, over parcels of the parcel view whose due date is not after DateTime.Now.
        /// Unlike the totals below, it joins no card, contract or situation table and does not
        /// filter on open status. Example: two matching parcels due 10 and 4 days ago give DateDiff
        /// values 10 and 4, so the average is 7.
        /// </summary>
        public static int GetMediaDiasVencidos(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoParcelaPagarVW documentoParcela = new DocumentoParcelaPagarVW();

                // The WHERE comes from WhereField, so the criteria text appended below joins it
                // with AND; DateDiff runs from the due date to GETDATE, so past due dates give
                // positive day counts.
                DBSelectQuery select = DBQuery.Select()
                    .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                    .From(documentoParcela)
                    .WhereField(() => documentoParcela.DataVencimento, Compare.LessEquals, DBConst.Date(DateTime.Now));

                // The resolver receives the select, the configuration, the criteria and the parcel
                // object and returns the select used from here on; it must run before ToSQLString
                // so its output is part of the generated SQL.
                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, documentoParcela);

                // The criteria is appended as raw SQL text after the built statement, so it must
                // read as a valid condition in this query's table and alias context.
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                DataTable dt = DataUtils.ExecuteSelectStatement(entityManager, sql);

                // AVG over no matching rows yields DBNull, which is mapped to 0; any other value
                // is unboxed with a direct int cast, so it only succeeds when the provider returns
                // an int.
                return dt.Rows[0][0] == DBNull.Value ? 0 : (int)(dt.Rows[0][0]);
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal of open card parcels due on or before DateTime.Now. Any parcel
        /// counted by GetTotalVenceHoje also satisfies this less-or-equal test, so the two totals
        /// can overlap. GetTotalAVencer uses a strict greater-than test, so it never overlaps this
        /// one.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                // ISNULL wraps SUM so that no matching rows gives 0 instead of null. The contract
                // join matches on both contract Id and Empresa.Id, which keys a contract per
                // company. The inner join to the card view keeps only parcels that have a card
                // row, and the situation join allows filtering on status.
                DBSelectQuery select = DBQuery.Select()
                    .Field(
                        DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0)))
                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoSituacao.Id),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                    .WhereField(() => documentoParcela.DataVencimento, Compare.LessEquals, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                // The card view is passed as the reference entity here, not the parcel, so the
                // resolver works from the card side of the joins.
                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                // The ISNULL wrapper ensures a number comes back even when nothing matches.
                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Same query shape as GetTotalVencidas, but it keeps open card parcels whose due date is
        /// strictly after DateTime.Now. Adding this total to GetTotalVencidas covers every open
        /// card parcel that has a due date, with no overlap.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                // Only the due-date comparison differs from the other open-status totals; the
                // joins and the ISNULL(SUM) projection are the same.
                DBSelectQuery select = DBQuery.Select()
                    .Field(
                        DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0)))

                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoSituacao.Id),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))

                    .WhereField(() => documentoParcela.DataVencimento, Compare.Greater, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Sums open card parcels whose due date equals DateTime.Now as produced by DBConst.Date.
        /// The same parcels are also counted in GetTotalVencidas.
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                DBSelectQuery select = DBQuery.Select()

                    .Field(
                        DBFunction.Function(Function.IsNull,                        
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0)))

                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                        .InnerJoin(documentoSituacao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoSituacao.Id),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))

                    .WhereField(() => documentoParcela.DataVencimento, Compare.Equals, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal over every card parcel matched by the criteria, with no date or
        /// situation filter, and returns 0 when nothing matches.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();

                // No situation table is joined here. The WHERE 0 = 0 matches every row; it exists
                // so the " AND criteria" text appended below always follows an existing WHERE
                // clause.
                DBSelectQuery select = DBQuery.Select()                
                    .Field(
                        DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0)))
                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equals, DBConst.Int32(0));
            
                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Same shape as GetTotal, but it sums ValorLiquidado (amount settled) instead of capital,
        /// across card parcels of any situation.
        /// </summary>
        public static decimal GetTotalRecebido(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();

                // The WHERE 0 = 0 keeps the appended criteria text syntactically valid, as in
                // GetTotal.
                DBSelectQuery select = DBQuery.Select()
                    .Field(
                        DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBField.Field(() => documentoParcela.ValorLiquidado)),
                        DBConst.Decimal(0)))
                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equals, DBConst.Int32(0));
            
                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Delegates to the shared parcel business, passing the card document type so only card
        /// parcels are considered there.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria) {
            return ContaPagarDocumentoParcelaBusiness.GetTotalJuros(criteria, DocumentoTipoEnum.Cartao);
        }

        /// <summary>
        /// Builds the same card and contract joins as GetTotal, but its projection sums the
        /// constant 0 for every matching row instead of reading a column, so parcel values do not
        /// affect the result.
        /// </summary>
        public static decimal GetTotalMulta(DetachedCriteria criteria) {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {

                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                CartaoParcelaPagarVW cartao = new CartaoParcelaPagarVW();

                // No ISNULL wrapper is used here, unlike the other totals; the select still ends
                // in WHERE 0 = 0 for the appended criteria.
                DBSelectQuery select = DBQuery.Select()
                    .Sum(DBConst.Double(0))
                    .From(documentoParcela)
                        .InnerJoin(documentoContrato.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name),
                                Compare.Equals,
                                DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name)
                            .On(DBField.Field(() => documentoParcela.Id),
                                Compare.Equals,
                                DBField.Field(() => cartao.DocumentoParcelaPagar.Id, cartao.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equals, DBConst.Int32(0));
            
                select = DBInnerJoinResolver.Resolve(select, entityManager.Configuration, criteria, cartao);

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Wraps each document parcel in a new card parcel, keeping input order, and persists
        /// nothing. An empty list gives an empty list; a null list throws when the foreach starts
        /// enumerating.
        /// </summary>
        public static List<CartaoParcelaPagarVO> GerarCartaoParcelas(List<DocumentoParcelaPagarVO> documentoParcelas) {
            List<CartaoParcelaPagarVO> cartaoParcelas = new List<CartaoParcelaPagarVO>();

            foreach (DocumentoParcelaPagarVO documentoParcela in documentoParcelas) {
                CartaoParcelaPagarVO cartaoParcela = new CartaoParcelaPagarVO();
                cartaoParcela.DocumentoParcelaPagar = documentoParcela;

                cartaoParcelas.Add(cartaoParcela);
            }

            return cartaoParcelas;
        }

        /// <summary>
        /// Loads the card parcels of a contract with a default field list. The list includes the
        /// parcel's operation, value, emission date and time, situation, and the financial record's
        /// Id and Empresa.Id; ExcluirCartaoContrato relies on that record being reachable for
        /// deletion.
        /// </summary>
        public static IList<CartaoParcelaPagarVO> GetCartaoContratoParcelas(IEntityManager em, CartaoContratoPagarVO pagamento) {
            CartaoParcelaPagarVO cartaoParcelaVO = new CartaoParcelaPagarVO();

            // The first expression selects the card parcel itself; each later one names a nested
            // member path to load along with it.
            Expression<Func<object>>[] expressionsList = 
                ExpressionList.NewArray(
                    () => cartaoParcelaVO,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.OperacaoGeradora,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.DataEmissao,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.Situacao,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                    () => cartaoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id);

            // The projection is passed on, and the filtering is done by the overload below.
            return GetCartaoContratoParcelas(em, pagamento, expressionsList);
        }

        /// <summary>
        /// Lets callers choose which fields are loaded. Parcels are matched on both the contract Id
        /// and the contract's Empresa.Id, taken from pagamento.DocumentoContratoPagar, which
        /// therefore must not be null.
        /// </summary>
        public static IList<CartaoParcelaPagarVO> GetCartaoContratoParcelas(IEntityManager em, CartaoContratoPagarVO pagamento, Expression<Func<object>>[] expressionsList) {
            CartaoParcelaPagarVO cartaoParcelaVO = new CartaoParcelaPagarVO();

            // The lambdas are handed to DetachedCriteria.New as expressions, and the pagamento
            // values are read from the captured object.
            IList<CartaoParcelaPagarVO> parcelas =
                em.GetAllList<CartaoParcelaPagarVO>(
                    cartaoParcelaVO,
                    expressionsList,
                    DetachedCriteria.New(
                        () => cartaoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id == pagamento.DocumentoContratoPagar.Id,
                        () => cartaoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id == pagamento.DocumentoContratoPagar.Empresa.Id
                    ));

            return parcelas;
        }

        /// <summary>
        /// Transactional entry point: it opens its own entity manager and transaction, commits only
        /// if every delete succeeds, and otherwise rolls back and rethrows the original exception.
        /// </summary>
        public static void ExcluirCartaoContrato(CartaoContratoPagarVO cartaoContrato) {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                try {
                    // The transaction must start before the inner overload runs so that all of its
                    // deletes share one unit of work.
                    em.BeginTransaction();

                    ExcluirCartaoContrato(em, cartaoContrato);

                    em.CommitTransaction();
                } catch  {
                    // The rollback runs before the rethrow, so a caller never sees partial deletes
                    // committed.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Performs the deletes on a caller-supplied entity manager without managing a transaction
        /// itself, so it can be composed into a larger transactional operation.
        /// </summary>
        public static void ExcluirCartaoContrato(IEntityManager em, CartaoContratoPagarVO cartaoContrato) {
            try {
                // Parcels are read through the default projection, which brings the financial
                // record needed for the third delete in the loop.
                IList<CartaoParcelaPagarVO> parcelas = GetCartaoContratoParcelas(em, cartaoContrato);

                // For each parcel, the card row is deleted first, then the document parcel it
                // references, then that parcel's financial record; each object goes before the
                // object it points to.
                foreach (CartaoParcelaPagarVO cartaoParcela in parcelas) {
                    em.Delete(cartaoParcela);
                    em.Delete(cartaoParcela.DocumentoParcelaPagar);
                    em.Delete(cartaoParcela.DocumentoParcelaPagar.RegistroFinanceiro);
                }

                // The contract side follows the same order as the parcels: card contract, then
                // document contract, then its payment operation. It runs only after all parcels
                // are gone.
                em.Delete(cartaoContrato);
                em.Delete(cartaoContrato.DocumentoContratoPagar);
                em.Delete(cartaoContrato.DocumentoContratoPagar.OperacaoPagamento);
                
            } catch  {
                throw;
            }            
        }

        /// <summary>
        /// Transactional wrapper for persisting a card contract; it commits on success, and on any
        /// failure rolls back and rethrows.
        /// </summary>
        public static void PersistCartaoContrato(CartaoContratoPagarVO cartaoContrato) {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                try {
                    em.BeginTransaction();

                    // The work is delegated to the entity-manager overload so that callers already
                    // inside a transaction can call that one directly.
                    PersistCartaoContrato(em, cartaoContrato);

                    em.CommitTransaction();
                } catch {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Persists the card contract, its document contract and that contract's payment operation,
        /// in that order, on the given entity manager. It starts no transaction, and exceptions
        /// reach the caller unchanged.
        /// </summary>
        public static void PersistCartaoContrato(IEntityManager em, CartaoContratoPagarVO cartaoContrato) {
            try {
                // DocumentoContratoPagar must be non-null before the second and third calls,
                // because they dereference it.
                EntityUtils.Persist(em, cartaoContrato);
                EntityUtils.Persist(em, cartaoContrato.DocumentoContratoPagar);
                EntityUtils.Persist(em, cartaoContrato.DocumentoContratoPagar.OperacaoPagamento);

            } catch {
                throw;
            }
        }

        /// <summary>
        /// Persists a card parcel and then its document parcel on the caller's entity manager; the
        /// parcel's financial record is not persisted here, and no transaction is opened, so the
        /// caller is responsible for commit and rollback.
        /// </summary>
        public static void PersistCartaoParcela(IEntityManager em, CartaoParcelaPagarVO cartaoParcela) {
            try {
                // The card parcel is saved before the document parcel, matching the order used for
                // contracts in PersistCartaoContrato.
                EntityUtils.Persist(em, cartaoParcela);
                EntityUtils.Persist(em, cartaoParcela.DocumentoParcelaPagar);
            } catch {
                throw;
            }
        }
    }
}
