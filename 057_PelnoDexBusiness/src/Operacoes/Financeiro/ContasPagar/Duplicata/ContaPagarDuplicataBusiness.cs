/*
 * Computes payable totals and an average count of overdue days for duplicata-type installments,
 * and creates, loads, persists and deletes duplicata contracts with their installments. Each
 * aggregate method builds a SELECT with the query builder and passes it through
 * DBInnerJoinResolver with the caller's DetachedCriteria. It renders the SQL, appends the criteria
 * text after " AND " and runs it as a scalar on an entity manager it creates itself. The
 * persistence and deletion methods instead work on an entity manager the caller passes in.
 * Deletion reads the contract's installments through GetDuplicataContratoParcelas and then removes
 * each installment's chain of rows before the contract's own chain.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata
{
    public static class ContaPagarDuplicataBusiness
    {
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoParcelaPagarVW documentoParcela = new DocumentoParcelaPagarVW();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                .From(documentoParcela)
                .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now));


            // The resolver receives the built query, the manager's configuration, the criteria and
            // the installment view. Its returned query replaces the local one, so it must run
            // before ToSQLString renders the text that the criteria is appended to.
            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, documentoParcela);

            // The criteria is glued on as " AND <criteria>", so the rendered query must already
            // end inside a WHERE clause; here the due-date condition provides it.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString()); ;

            // AVG over DATEDIFF(day, DataVencimento, now), restricted to installments due before
            // now, gives the mean age in days of overdue installments. For example, rows due 10
            // and 4 days ago give (10 + 4) / 2 = 7.
            object valor = DataUtils.ExecuteSelectStatement(em, sql).Rows[0][0];

            // With no matching rows AVG yields NULL, which arrives as DBNull.Value and is reported
            // as 0 days.
            int media = valor == DBNull.Value ? 0 : (int)valor;

            return media;
        }

        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            // NVL(SUM(ValorCapitalTotal), 0) turns the NULL that SUM gives for an empty set into
            // 0, so ExecuteScalar<decimal> receives a number. For example, no overdue open
            // installments gives 0, and two of 100 and 50 give 150.
            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Field(
                    DBFunction.Function(Function.NVL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0m))
                )
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));


            // Here the resolver receives the duplicata view, not the installment table, unlike
            // GetMediaDiasVencidos, which passes its installment view.
            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Same query as GetTotalVencidas except for the due-date comparison, which selects open
        /// installments due on or after the current date value.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Field(
                    DBFunction.Function(Function.NVL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0m))
                )
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.GreatEqual, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));


            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Same query as GetTotalVencidas but keeps only open installments whose due date is equal
        /// to DBConst.Date(DateTime.Now).
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Field(
                    DBFunction.Function(Function.NVL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0m))
                )
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.Equal, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));


            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Sums ValorCapitalTotal over all duplicata installments that match the criteria. There is
        /// no due-date or situation filter and no situation join.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Field(
                    DBFunction.Function(Function.NVL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0m))
                )
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));


            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Interest is computed by the shared installment logic, restricted to the Duplicata
        /// document type rather than built here.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            return ContaPagarDocumentoParcelaBusiness.GetTotalJuros(criteria, PelnoDex.Domain.Enums.Financeiro.DocumentoTipoEnum.Duplicata);
        }

        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Sum(DBConst.Decimal(0))
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));


            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Wraps each given installment in a new duplicata installment that references it, keeping
        /// the input order. An empty list yields an empty list, and a null list throws
        /// NullReferenceException when foreach starts. Nothing is persisted here.
        /// </summary>
        public static List<DuplicataParcelaPagarVO> GerarDuplicataParcelas(List<DocumentoParcelaPagarVO> documentoParcelas)
        {
            List<DuplicataParcelaPagarVO> duplicataParcelas = new List<DuplicataParcelaPagarVO>();

            foreach (DocumentoParcelaPagarVO documentoParcela in documentoParcelas)
            {
                DuplicataParcelaPagarVO duplicataParcela = new DuplicataParcelaPagarVO
                {
                    DocumentoParcelaPagar = documentoParcela
                };

                duplicataParcelas.Add(duplicataParcela);
            }

            return duplicataParcelas;
        }

        /// <summary>
        /// Same shape as GetTotal but sums ValorLiquidado instead of ValorCapitalTotal, with NVL
        /// mapping an empty set to 0.
        /// </summary>
        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();

            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

            DuplicataParcelaPagarVW duplicata = new DuplicataParcelaPagarVW();

            DBSelectQuery dbSelectQuery =
                DBQuery.Select()
                .Field(
                    DBFunction.Function(Function.NVL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorLiquidado)),
                        DBConst.Decimal(0m))
                )
                .From(documentoParcela)
                .InnerJoin(documentoContrato.TableAttribute.Name)
                .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaPagar.Id, duplicata.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));


            dbSelectQuery = DBInnerJoinResolver.Resolve(dbSelectQuery, em.Configuration, criteria, duplicata);

            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

            decimal total = DataUtils.ExecuteScalar<decimal>(em, sql);

            return total;
        }

        /// <summary>
        /// Deletes through the caller's entity manager, so these deletions take part in whatever
        /// the caller does with that manager. Installments are removed before the contract because
        /// they belong to it through DocumentoContratoPagar.
        /// </summary>
        public static void ExcluirDuplicataContrato(IEntityManager em, DuplicataContratoPagarVO duplicataContrato)
        {
            try
            {
                // The installments are looked up from the contract's DocumentoContratoPagar Id and
                // company Id. That lookup loads RegistroFinanceiro.Id and Empresa.Id, which the
                // deletion of the financial record below depends on.
                IList<DuplicataParcelaPagarVO> duplicataParcelas = ContaPagarDuplicataBusiness.GetDuplicataContratoParcelas(em, duplicataContrato);

                foreach (DuplicataParcelaPagarVO duplicataParcela in duplicataParcelas)
                {
                    // For each installment the duplicata row goes first, then the installment it
                    // references, then that installment's financial record. Each row is removed
                    // before the row it points to.
                    em.Delete(duplicataParcela);

                    em.Delete(duplicataParcela.DocumentoParcelaPagar);

                    em.Delete(duplicataParcela.DocumentoParcelaPagar.RegistroFinanceiro);
                }

                // The contract chain is removed in the same order: duplicata contract, then its
                // DocumentoContratoPagar, then that contract's OperacaoPagamento.
                em.Delete(duplicataContrato);
                em.Delete(duplicataContrato.DocumentoContratoPagar);
                em.Delete(duplicataContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns every duplicata installment whose DocumentoContratoPagar matches the given
        /// contract on both Id and company Id. Only the listed fields are requested, and they
        /// include the RegistroFinanceiro keys that ExcluirDuplicataContrato needs.
        /// </summary>
        public static IList<DuplicataParcelaPagarVO> GetDuplicataContratoParcelas(IEntityManager em, DuplicataContratoPagarVO pagamento)
        {
            DuplicataParcelaPagarVO duplicataParcelaVO = new DuplicataParcelaPagarVO();

            // The expression list names what GetAllList fetches for each row: the duplicata
            // entity, OperacaoGeradora, ValorCapitalTotal, emission date and time, situation, and
            // the RegistroFinanceiro Id and company Id.
            IList<DuplicataParcelaPagarVO> parcelas = em.GetAllList(duplicataParcelaVO, ExpressionList.NewArray(
                () => duplicataParcelaVO,
                () => duplicataParcelaVO.DocumentoParcelaPagar.OperacaoGeradora,
                () => duplicataParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                () => duplicataParcelaVO.DocumentoParcelaPagar.DataEmissao,
                () => duplicataParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                () => duplicataParcelaVO.DocumentoParcelaPagar.Situacao,
                () => duplicataParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                () => duplicataParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id
                ),
                ComparissonList.New(
                () => duplicataParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id == pagamento.DocumentoContratoPagar.Id,
                () => duplicataParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id == pagamento.DocumentoContratoPagar.Empresa.Id
                )
            );

            return parcelas;
        }

        /// <summary>
        /// Same contract filter as the overload above, but the caller chooses which fields are
        /// loaded by passing its own expressions. Fields not listed there should not be relied on
        /// by the caller.
        /// </summary>
        public static IList<DuplicataParcelaPagarVO> GetDuplicataContratoParcelas(IEntityManager em, DuplicataContratoPagarVO pagamento, params System.Linq.Expressions.Expression<Func<object>>[] expressionsList)
        {
            DuplicataParcelaPagarVO duplicataParcelaVO = new DuplicataParcelaPagarVO();

            // The params array is passed straight to GetAllList as the field list. The two
            // comparisons again tie the installments to the contract's Id and company Id.
            IList<DuplicataParcelaPagarVO> parcelas = em.GetAllList(duplicataParcelaVO, expressionsList,
                ComparissonList.New(
                () => duplicataParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id == pagamento.DocumentoContratoPagar.Id,
                () => duplicataParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id == pagamento.DocumentoContratoPagar.Empresa.Id
                )
            );

            return parcelas;
        }

        /// <summary>
        /// Persists the duplicata contract, then its DocumentoContratoPagar, then that contract's
        /// OperacaoPagamento, all through the caller's manager. The contract and its nested objects
        /// must be non-null for every step to run.
        /// </summary>
        public static void PersistDuplicataContrato(IEntityManager em, DuplicataContratoPagarVO duplicataContrato)
        {
            try
            {
                EntityUtils.Persist(em, duplicataContrato);

                EntityUtils.Persist(em, duplicataContrato.DocumentoContratoPagar);

                EntityUtils.Persist(em, duplicataContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Persists the duplicata installment and then the DocumentoParcelaPagar it wraps. Unlike
        /// ExcluirDuplicataContrato, the installment's RegistroFinanceiro is not passed to Persist
        /// here.
        /// </summary>
        public static void PersistDuplicataParcela(IEntityManager em, DuplicataParcelaPagarVO duplicataParcela)
        {
            try
            {
                EntityUtils.Persist(em, duplicataParcela);

                EntityUtils.Persist(em, duplicataParcela.DocumentoParcelaPagar);
            }
            catch
            {
                throw;
            }
        }
    }
}
