/*
 * Computes summary figures and manages persistence for payable instalments paid by boleto, with
 * every method static and stateless. The totals and the average build a SQL select with the query
 * builder, run it through DBInnerJoinResolver with the caller's DetachedCriteria, then append that
 * criteria's SQL as an extra AND clause and execute the text as a scalar or single-row table on a
 * freshly created entity manager. The delete, load and persist methods instead work on a
 * caller-supplied IEntityManager and walk the chain from boleto to payable document to financial
 * record or payment operation. GerarBoletoParcelas only wraps documents in new boleto objects;
 * saving them is a separate PersistBoletoParcela call per item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Enums;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Boleto
{
    /// <summary>
    /// Classe para execução de business ligados aos boletos de contas a pagar
    /// </summary>
    public static class ContaPagarBoletoBusiness
    {
        /// <summary>
        /// Gerar Numero documento refaturado de acordo com o titulo para pagar com boleto
        /// </summary>
        /// <param name="boleto"></param>
        /// <returns></returns>
        public static string GerarNumeroDocumentoRefaturado(BoletoParcelaPagarVO boleto)
        {
            // The document type is cast to int and printed with no padding, then the document Id
            // is zero-padded to nine digits; for example type 2 and Id 1234 give "2000001234". An
            // Id with more than nine digits is printed in full, so the result grows longer rather
            // than being cut.
            return string.Format("{0:0}{1:000000000}", (int)boleto.DocumentoParcelaPagar.Tipo, boleto.DocumentoParcelaPagar.Id);
        }


        /// <summary>
        /// Metodo que retorna a MEDIA de Dias vencidos das parcelas filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns>Media de Dias Vencidos</returns>
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            // Each summary method creates its own entity manager from PelnoDexEntity instead of
            // taking one from the caller, so these queries do not share the caller's manager.
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            // This instance is never filled with data; it only lets the lambda expressions below
            // resolve column and table names for the instalment view.
            DocumentoParcelaPagarVW documentoParcela = new DocumentoParcelaPagarVW();

            // DATEDIFF in days from the due date to the current date is positive for past due
            // dates, and the WHERE keeps only due dates before now, so AVG averages days overdue;
            // for example, due dates 10 and 4 days ago average to 7.
            DBSelectQuery query = DBQuery.Select()
                .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                .From(documentoParcela)
                .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now));

            // The resolver is given the view instance as its starting entity here, while the sum
            // methods below pass the boleto view; the returned query replaces the built one and
            // must be in place before the SQL text is generated.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, documentoParcela);

            // The criteria text is appended after the generated SQL with a leading AND, so it only
            // works because the query already ends in a WHERE clause, here the due-date filter.
            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            DataTable metaDatas = DataUtils.ExecuteSelectStatement(em, sqlCommand);

            // The average comes back as a single row with a single column; when no instalment
            // matches, AVG yields NULL, which arrives as DBNull.
            object media = metaDatas.Rows[0][0];
            // DBNull is mapped to 0, so "no overdue instalments" and "average of zero days" give
            // the same result.
            int totalVencidas = media == DBNull.Value ? 0 : (int)media;

            return totalVencidas;
        }

        /// <summary>
        /// Metodo que retorna a SOMA das parcelas Vencidas filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns></returns>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            // As with the view above, these instances only supply table and column names to the
            // builder expressions; their property values are never read.
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            // ISNULL around SUM turns the NULL that SUM returns for an empty match into 0. The
            // contract table is joined on both contract Id and company Id, which treats the pair
            // as the contract key, and joining the boleto view restricts the sum to instalments
            // that have a boleto row.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.ISNULL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

            // Joins are resolved relative to the boleto view, so criteria fields are matched
            // against the boleto side of the query.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            // The due-date and open-status conditions already form the WHERE clause, so the
            // appended " AND criteria" narrows them further.
            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // The SQL yields one value, already defaulted to 0 by ISNULL, which is read as a
            // decimal.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Metodo que retorna a SOMA das parcelas A vencer filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns></returns>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            // Same joins and open-status filter as the overdue total, but the due date must be
            // strictly after the current date constant; together with the overdue and due-today
            // totals this splits open instalments into three disjoint groups by due date.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.ISNULL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.Greater, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

            // Join resolution uses the boleto view as in the other sums, keeping the three
            // date-bucket totals comparable for the same criteria.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // Returns 0 when nothing matches, because of the ISNULL wrapper.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Metodo que retorna a SOMA das parcelas que vencem Hoje filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns></returns>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();

            // Identical to the other bucket sums except that the due date must equal the date
            // constant built from DateTime.Now; how a stored time part compares depends on the
            // column type.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.ISNULL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.Equal, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto));

            // Resolution happens before SQL generation, as in the other sums.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // The scalar is the sum of capital totals for open instalments due on the current
            // date, or 0.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Metodo que retorna a SOMA das parcelas filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns></returns>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();

            // There is no status or date filter here, so every boleto instalment matched by the
            // criteria is summed whatever its situation; the constant 0 = 0 condition exists only
            // so that a WHERE clause is present for the appended criteria.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.ISNULL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

            // Same join resolution against the boleto view as the filtered totals.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            // With the 0 = 0 placeholder, the final text reads WHERE 0 = 0 AND criteria, so the
            // criteria alone decide which rows are summed.
            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // Returns 0 when no instalment matches.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Metodo que retorna a SOMA das parcelas Recebidas filtradas pelo critério Enviado
        /// </summary>
        /// <param name="criteria">Critério da busca</param>
        /// <returns></returns>
        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();

            // Sums ValorLiquidado instead of ValorCapitalTotal and applies no status filter, so
            // partially paid instalments in any situation contribute whatever settled amount they
            // hold.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.ISNULL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorLiquidado)), DBConst.Decimal(0)))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

            // Same join resolution as the other totals.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            // The 0 = 0 placeholder again carries the appended criteria clause.
            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // Returns 0 when nothing matches, because of the ISNULL wrapper.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Método responsável por excluir o boletoContrato recebido por parametro
        /// </summary>
        /// <param name="boletoContrato"></param>
        /// <returns></returns>
        public static void ExcluirBoletoContrato(IEntityManager em, BoletoContratoPagarVO boletoContrato)
        {
            // The caller's entity manager is used for every delete, so whether the deletes commit
            // together is governed by how the caller set that manager up.
            try
            {
                //busca todas as parcelas para excluir
                IList<BoletoParcelaPagarVO> parcelas = GetBoletoContratoParcelas(em, boletoContrato);

                //excluir parcelas
                foreach (BoletoParcelaPagarVO parc in parcelas)
                {
                    //excluir boletos e documentos de parcelas
                    em.Delete(parc);
                    // The parcel list was loaded with the RegistroFinanceiro Id and company Id,
                    // which is what lets the next delete identify the financial record from the
                    // loaded parcel.
                    em.Delete(parc.DocumentoParcelaPagar);
                    // Each object is deleted before the object it references: the boleto before
                    // its document, and the document before its financial record.
                    em.Delete(parc.DocumentoParcelaPagar.RegistroFinanceiro);
                }

                //excluir boleto e titulo de contrato
                em.Delete(boletoContrato);
                // The contract-level boleto and document are removed only after all their parcels,
                // following the same order of deleting the referring object first.
                em.Delete(boletoContrato.DocumentoContratoPagar);
                // Requires DocumentoContratoPagar and its OperacaoPagamento to be loaded on the
                // passed boleto; a null here throws after the parcels have already been deleted
                // through the manager.
                em.Delete(boletoContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                // Rethrows the original exception unchanged.
                throw;
            }
        }

        /// <summary>
        /// Método específico que faz busca de parcelas de um boleto específico que recebe como entrada
        /// </summary>
        /// <param name="boletoContrato"></param>
        /// <returns></returns>
        public static IList<BoletoParcelaPagarVO> GetBoletoContratoParcelas(IEntityManager em, BoletoContratoPagarVO pagamento)
        {
            // The instance only anchors the lambda expressions that name which members to load.
            BoletoParcelaPagarVO boletoParcelaVO = new BoletoParcelaPagarVO();

            // The fields listed are the ones ExcluirBoletoContrato relies on, including the
            // financial record's Id and company Id, so removing an entry here can leave the delete
            // without the key it needs.
            var expressions = ExpressionList.NewArray(
                () => boletoParcelaVO,
                () => boletoParcelaVO.DocumentoParcelaPagar.OperacaoGeradora,
                () => boletoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                () => boletoParcelaVO.DocumentoParcelaPagar.DataEmissao,
                () => boletoParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                () => boletoParcelaVO.DocumentoParcelaPagar.Situacao,
                () => boletoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                () => boletoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id
            );

            // Delegates to the overload that takes an explicit field list.
            return GetBoletoContratoParcelas(em, pagamento, expressions);
        }

        /// <summary>
        /// Método específico que faz busca de parcelas de um boleto específico que recebe como entrada passando um array de expressões
        /// </summary>
        /// <param name="boletoContrato"></param>
        /// <returns></returns>
        public static IList<BoletoParcelaPagarVO> GetBoletoContratoParcelas(IEntityManager em, BoletoContratoPagarVO pagamento, params Expression<Func<object>>[] expressionsList)
        {
            // This instance anchors both the field expressions and the comparison lambdas passed
            // to GetAllList.
            BoletoParcelaPagarVO boletoParcelaVO = new BoletoParcelaPagarVO();

            // Parcels are matched on both contract Id and company Id taken from the passed
            // boleto's DocumentoContratoPagar, so that document and its Empresa must be set; an
            // unmatched contract yields whatever empty list GetAllList returns.
            IList<BoletoParcelaPagarVO> parcelasBoleto = em.GetAllList<BoletoParcelaPagarVO>(
                boletoParcelaVO,
                expressionsList,
                ComparissonList.New(
                    () => boletoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id == pagamento.DocumentoContratoPagar.Id,
                    () => boletoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id == pagamento.DocumentoContratoPagar.Empresa.Id
                )
            );

            // The list holds one BoletoParcelaPagarVO per matching instalment, loaded with only
            // the requested members.
            return parcelasBoleto;
        }

        /// <summary>
        /// Total dos juros 
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            // The interest total is computed by the generic instalment business, restricted here
            // to the Boleto document type instead of using the boleto-view joins of the other
            // totals.
            return ContaPagarDocumentoParcelaBusiness.GetTotalJuros(criteria, DocumentoTipoEnum.Boleto);
        }

        /// <summary>
        /// Builds the same joins and 0 = 0 placeholder as GetTotal, then appends the criteria in
        /// the same way; the aggregated expression is the constant 0 rather than a column of the
        /// instalment.
        /// </summary>
        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            DocumentoContratoPagarVO documentoContratoPagar = new DocumentoContratoPagarVO();
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            BoletoParcelaPagarVW boleto = new BoletoParcelaPagarVW();
            DBSelectQuery query = DBQuery.Select()
                .Sum(DBConst.Decimal(0))
                .From(documentoParcela)
                .InnerJoin(documentoContratoPagar.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal,
                    DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(boleto.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => boleto.DocumentoParcelaPagar.Id, boleto.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0));

            // Resolution uses the boleto view, as in the other boleto totals.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, boleto);

            // The criteria clause is appended after the placeholder WHERE.
            string sqlCommand = query.ToSQLString(em.DatabaseSqlBuilder(), false) + string.Format(" AND {0}", criteria.ToSqlString());

            // The single aggregated value is read as a decimal.
            return DataUtils.ExecuteScalar<decimal>(em, sqlCommand);
        }

        /// <summary>
        /// Método específico que prepara o objeto de parcelas do boletoContrato para geração de boleto 
        /// </summary>
        /// <param name="documentoParcelas"></param>
        /// <returns></returns>
        public static List<BoletoParcelaPagarVO> GerarBoletoParcelas(List<DocumentoParcelaPagarVO> documentoParcelas)
        {
            // The result keeps the input order and has exactly one entry per input document; an
            // empty input gives an empty list.
            List<BoletoParcelaPagarVO> listaParcelas = new List<BoletoParcelaPagarVO>();

            foreach (var documentoParcelaVO in documentoParcelas)
            {
                // Only DocumentoParcelaPagar is set on each new boleto; nothing is persisted here,
                // and PersistBoletoParcela is the call that saves each item.
                BoletoParcelaPagarVO boletoParcelaVO = new BoletoParcelaPagarVO();

                // The same document instance is referenced, not copied, so later changes to the
                // document are seen through the boleto.
                boletoParcelaVO.DocumentoParcelaPagar = documentoParcelaVO;

                listaParcelas.Add(boletoParcelaVO);
            }

            return listaParcelas;
        }

        /// <summary>
        /// Metodo responsável por persistir o BoletoContratoPagarVO, seu documento de contrato e a operação de pagamento
        /// </summary>
        /// <param name="em"></param>
        /// <param name="boletoContrato"></param>
        public static void PersistBoletoContrato(IEntityManager em, BoletoContratoPagarVO boletoContrato)
        {
            
            // The caller owns the entity manager, so these three persists belong to whatever unit
            // of work the caller opened.
            try
            {
                // The boleto is persisted first, then its contract document, then that document's
                // payment operation.
                EntityUtils.Persist(em, boletoContrato);
            
                EntityUtils.Persist(em, boletoContrato.DocumentoContratoPagar);
                // Requires DocumentoContratoPagar and its OperacaoPagamento to be set; a null here
                // fails after the earlier persists have already been issued.
                EntityUtils.Persist(em, boletoContrato.DocumentoContratoPagar.OperacaoPagamento);
            }
            catch
            {
                // Rethrows the original exception unchanged.
                throw;
            }
        }


        /// <summary>
        /// Método específico para boleto que persiste uma parcela do docContasPagar
        /// </summary>
        /// <param name="em"></param>
        /// <param name="boletoParcela"></param>
        public static void PersistBoletoParcela(IEntityManager em, BoletoParcelaPagarVO boletoParcela)
        {
            try
            {
                // The boleto is persisted before its instalment document, following the order used
                // for the contract in PersistBoletoContrato.
                EntityUtils.Persist(em, boletoParcela);
                // Only the boleto and its document are saved; the instalment's financial record,
                // which ExcluirBoletoContrato deletes, is not persisted here.
                EntityUtils.Persist(em, boletoParcela.DocumentoParcelaPagar);
            }
            catch
            {
                // Rethrows the original exception unchanged.
                throw;
            }
        }
    }
}
