/*
 * Computes cheque payables figures and handles the stored records behind cheque payment contracts.
 * The aggregate methods each build a SQL query with the fluent builder, pass it through
 * DBInnerJoinResolver against the caller's DetachedCriteria, append the criteria's own SQL after "
 * AND ", and run it on a short-lived entity manager. The Vencidas, AVencer and VenceHoje totals
 * differ only in how the due date compares to now. The contract methods come in pairs: one opens
 * its own manager and transaction, then calls its twin, which works inside a caller-supplied
 * manager. Deletion reads each installment's linked records from GetChequeContratoParcelas and
 * removes them before the contract rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using Veltatec.Data.Utils;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque
{
    public static class ContaPagarChequeBusiness
    {
        /// <summary>
        /// Returns the average age in days of overdue installments: DATEDIFF in days from each due
        /// date to the server's current date, averaged over rows due before now. For example,
        /// installments due 10 and 4 days ago give (10 + 4) / 2 = 7. Unlike the totals below, it
        /// reads the DocumentoParcelaPagarVW view with no cheque join and anchors join resolution
        /// on that view.
        /// </summary>
        public static Int32 GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoParcelaPagarVW documentoParcela = new DocumentoParcelaPagarVW();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                    .From(documentoParcela)
                    .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now));

                // The resolver gets the query, the mapping configuration, the criteria and the
                // anchor entity, and its result replaces the query. Any joins it adds must exist
                // before rendering, because the criteria SQL appended next refers to columns by
                // table.
                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, documentoParcela);

                // The criteria are glued on as text with a leading AND, which is valid only
                // because the query already renders a WHERE clause from the due-date filter.
                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                object media = DataUtils.ExecuteSelectStatement(em, sql).Rows[0][0];
                // AVG over no matching rows yields NULL, which arrives as DBNull and is mapped to
                // 0. Any other value is unboxed straight to Int32, so the database must return an
                // integer average.
                return media == DBNull.Value ? 0 : (Int32)media;
            }
        }

        /// <summary>
        /// Sums the capital of open, overdue installments that have a cheque row. COALESCE turns
        /// the NULL sum of an empty set into 0, so the caller always receives a decimal.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                    .From(documentoParcela)
                    .InnerJoin(documentoContrato.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                    .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id, null), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                    .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                // Resolution is anchored on the cheque view here, not on the installment as in
                // GetMediaDiasVencidos.
                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query as GetTotalVencidas except that the due date must be strictly after now,
        /// giving the open cheque capital still to fall due.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                    .From(documentoParcela)
                    .InnerJoin(documentoContrato.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                    .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id, null), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                    .WhereField(() => documentoParcela.DataVencimento, Compare.Greater, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Same query as GetTotalVencidas but with the due date equal to the date constant for now,
        /// giving the open cheque capital due today.
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();
                DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

                DBSelectQuery query = DBQuery
                   .Select()
                   .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                   .From(documentoParcela)
                   .InnerJoin(documentoContrato.TableAttribute.Name)
                       .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                       .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                   .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                   .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id, null), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                   .WhereField(() => documentoParcela.DataVencimento, Compare.Equal, DBConst.Date(DateTime.Now))
                   .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums capital over every cheque installment matching the criteria, with no date or
        /// situation filter, so open and closed installments alike are counted.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                    .From(documentoParcela)
                    .InnerJoin(documentoContrato.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Sums ValorLiquidado, the settled amount, over every cheque installment matching the
        /// criteria, again with 0 = 0 as the anchor for the appended criteria.
        /// </summary>
        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Field(DBFunction.Function(Function.COALESCE, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorLiquidado)), DBConst.Decimal(0)))
                    .From(documentoParcela)
                    .InnerJoin(documentoContrato.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Delegates to the shared installment logic, restricted by document type to cheques,
        /// instead of building a query here.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            return ContaPagarDocumentoParcelaBusiness.GetTotalJuros(criteria, Domain.Enums.Financeiro.DocumentoTipoEnum.Cheque);
        }

        /// <summary>
        /// Uses the same joins and criteria handling as GetTotal, but the selected expression is a
        /// SUM of the constant 0 rather than of a column.
        /// </summary>
        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                DocumentoContratoPagarVO documentoContrato = new DocumentoContratoPagarVO();
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
                ChequeParcelaPagarVW cheque = new ChequeParcelaPagarVW();

                DBSelectQuery query = DBQuery
                    .Select()
                    .Sum(DBConst.Decimal(0))
                    .From(documentoParcela)
                    .InnerJoin(documentoContrato.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContrato.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id, null), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, cheque);

                String sql = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Wraps each document installment in a new cheque installment, in the same order, setting
        /// only the DocumentoParcelaPagar link. An empty list gives an empty result, and a null
        /// list throws when the foreach starts. Nothing is saved here; PersistChequeParcela stores
        /// the pairs later.
        /// </summary>
        public static List<ChequeParcelaPagarVO> GerarChequeParcelas(List<DocumentoParcelaPagarVO> documentoParcelas)
        {
            List<ChequeParcelaPagarVO> chequeParcelas = new List<ChequeParcelaPagarVO>();

            foreach (DocumentoParcelaPagarVO documentoParcela in documentoParcelas)
            {
                ChequeParcelaPagarVO ChequeParcela = new ChequeParcelaPagarVO();
                ChequeParcela.DocumentoParcelaPagar = documentoParcela;
                chequeParcelas.Add(ChequeParcela);
            }

            return chequeParcelas;
        }

        #region Cheque Contrato
        /// <summary>
        /// Loads a contract's cheque installments with a default field list, then defers to the
        /// overload below.
        /// </summary>
        public static IList<ChequeParcelaPagarVO> GetChequeContratoParcelas(IEntityManager em,
                                                                                ChequeContratoPagarVO pagamento)
        {
            ChequeParcelaPagarVO chequeParcelaVO = new ChequeParcelaPagarVO();

            // The lambdas only name fields through the template instance and are never run for
            // their values. The list includes the RegistroFinanceiro id and its Empresa id, which
            // ExcluirChequeContrato reaches through each result when it deletes that record.
            Expression<Func<object>>[] expressionsList = ExpressionList.NewArray(
                () => chequeParcelaVO,
                () => chequeParcelaVO.DocumentoParcelaPagar.OperacaoGeradora,
                () => chequeParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                () => chequeParcelaVO.DocumentoParcelaPagar.DataEmissao,
                () => chequeParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                () => chequeParcelaVO.DocumentoParcelaPagar.Situacao,
                () => chequeParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                () => chequeParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id
                );

            return GetChequeContratoParcelas(em, pagamento, expressionsList);
        }

        /// <summary>
        /// Returns every cheque installment whose document contract matches the payment's
        /// DocumentoContratoPagar on both id and Empresa id. Only the fields in expressionsList are
        /// requested, so callers that later follow other navigation paths must list them.
        /// </summary>
        public static IList<ChequeParcelaPagarVO> GetChequeContratoParcelas(IEntityManager em,
                                                                                ChequeContratoPagarVO pagamento,
                                                                                params Expression<Func<object>>[] expressionsList)
        {
            ChequeParcelaPagarVO chequeParcelaVO = new ChequeParcelaPagarVO();

            // GetAllList takes the template instance, the projection and the comparison list. The
            // comparisons read pagamento.DocumentoContratoPagar and its Empresa, so both must be
            // set before calling.
            IList<ChequeParcelaPagarVO> ChequeParcelas =
                em.GetAllList<ChequeParcelaPagarVO>(
                    chequeParcelaVO, expressionsList,
                    ComparissonList.New(
                    () => chequeParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id == pagamento.DocumentoContratoPagar.Id,
                    () => chequeParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id == pagamento.DocumentoContratoPagar.Empresa.Id
                    ));

            return ChequeParcelas;
        }

        /// <summary>
        /// Standalone entry point: owns the entity manager and a transaction, so the whole contract
        /// is removed or, if any delete fails, rolled back and the exception rethrown unchanged.
        /// </summary>
        public static void ExcluirChequeContrato(ChequeContratoPagarVO chequeContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirChequeContrato(em, chequeContrato);

                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a cheque contract inside a caller's manager and transaction. It starts none of
        /// its own, so the caller must roll back on failure.
        /// </summary>
        public static void ExcluirChequeContrato(IEntityManager em, ChequeContratoPagarVO chequeContrato)
        {
            try
            {
                // The installments are fetched before any delete, with the default field list, so
                // each one carries the linked installment and RegistroFinanceiro that the loop
                // removes.
                IList<ChequeParcelaPagarVO> chequeParcelas = GetChequeContratoParcelas(em, chequeContrato);

                // For each installment, the cheque row goes first, then the document installment
                // it points to, then that installment's financial record, so each row is deleted
                // before the rows it references.
                foreach (ChequeParcelaPagarVO chequeParcela in chequeParcelas)
                {
                    em.Delete(chequeParcela);
                    em.Delete(chequeParcela.DocumentoParcelaPagar);
                    em.Delete(chequeParcela.DocumentoParcelaPagar.RegistroFinanceiro);
                }
                // Contract rows follow the same rule after all installments are gone: the cheque
                // contract, then its document contract, then that contract's payment operation.
                em.Delete(chequeContrato);
                em.Delete(chequeContrato.DocumentoContratoPagar);
                em.Delete(chequeContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Standalone save: opens its own manager and transaction, commits once the three contract
        /// records are persisted, and rolls back and rethrows on any error.
        /// </summary>
        public static void PersistChequeContrato(ChequeContratoPagarVO chequeContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    PersistChequeContrato(em, chequeContrato);

                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the cheque contract, then its document contract, then that contract's payment
        /// operation, within the caller's transaction. Installments are not included; each is saved
        /// separately through PersistChequeParcela.
        /// </summary>
        public static void PersistChequeContrato(IEntityManager em, ChequeContratoPagarVO chequeContrato)
        {
            try
            {
                EntityUtils.Persist(em, chequeContrato);
                EntityUtils.Persist(em, chequeContrato.DocumentoContratoPagar);
                EntityUtils.Persist(em, chequeContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves one cheque installment and then its document installment, using the caller's
        /// manager and transaction. The installment's RegistroFinanceiro is not persisted here,
        /// although ExcluirChequeContrato deletes it.
        /// </summary>
        public static void PersistChequeParcela(IEntityManager em, ChequeParcelaPagarVO chequeParcela)
        {
            try
            {
                EntityUtils.Persist(em, chequeParcela);
                EntityUtils.Persist(em, chequeParcela.DocumentoParcelaPagar);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
