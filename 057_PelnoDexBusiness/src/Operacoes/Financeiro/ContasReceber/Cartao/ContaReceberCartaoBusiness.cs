/*
 * Computes card-receivable figures and manages card contract records. GetTaxaCartao picks a card
 * fee from the fee table, or falls back to the card network's own rates. The summary methods build
 * SQL with the query builder over instalments that have a card record, append the caller's
 * DetachedCriteria text after an " AND ", and read one scalar back. The remaining methods link,
 * load, delete and save card contracts and instalments, together with the document records those
 * point to. Most operations come in pairs: one opens its own entity manager (and, for writes, a
 * transaction), and the other takes a caller's manager so several steps can share it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao

{
    /// <summary>
    /// The class holds no fields, so each method depends only on its arguments and on the entity
    /// manager it is given or creates.
    /// </summary>
    public static class ContaReceberCartaoBusiness
    {
        /// <summary>
        /// Returns the fee rate for a card sale. It first reads one row from the card fee table
        /// that fits the given brand, network and payment form. If no row fits, it uses the
        /// network's credit or discount rate, chosen by isCredito. With no row and no network it
        /// returns zero.
        /// </summary>
        public static decimal GetTaxaCartao(IEntityManager em, EmpresaVO empresa, 
            FinanceiroRedeCartaoVO redeCartao, FinanceiroBandeiraCartaoVO bandeira,
            FinanceiroFormaPagamentoVO formaPagamento,
            bool isCredito)
        {
            // A null brand, network or payment form becomes id 0. The COALESCE(column, 0) = id
            // test then matches only fee rows whose column is null or 0, so a missing argument
            // never matches a row configured for a specific value.
            double idBandeira = 0;
            if (bandeira != null)
                idBandeira = ConvertibleUtils.ToDouble(bandeira.Id);

            double idRede = 0;
            if (redeCartao != null)
                idRede = ConvertibleUtils.ToDouble(redeCartao.Id);

            double idFormaPagamento = 0;
            if (formaPagamento != null)
                idFormaPagamento = ConvertibleUtils.ToDouble(formaPagamento.Id);

            FinanceiroTaxaCartaoVO taxaCartao = new FinanceiroTaxaCartaoVO();
            // Each of the three columns passes if it equals the argument or is null on the fee
            // row, so a null column works as a wildcard. Example: brand 5, network 2, form 0
            // matches a row (5, null, null) and a row (null, 2, null), but not (7, 2, null).
            // TopN(1) keeps the first row after ordering by brand, then network, then payment
            // form, each descending. Empresa.Id is selected but not used as a filter.
            DBSelectQuery query =
                DBQuery.Select(DBField.Field(() => taxaCartao.Id, taxaCartao),
				DBField.Field(() => taxaCartao.Empresa.Id, taxaCartao),
				DBField.Field(() => taxaCartao.Taxa, taxaCartao))
				.TopN(1)
                .From(taxaCartao)
                .Where(DBComparison.All(
                    DBComparison.Any(
                        DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.Bandeira.Id, taxaCartao), DBConst.Int32(0)), DBConst.Int32(idBandeira)),
                        DBComparison.Compare(DBField.Field(() => taxaCartao.Bandeira.Id, taxaCartao), Compare.Is, DBConst.Null())),
                    DBComparison.Any(
                        DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.Rede.Id, taxaCartao), DBConst.Int32(0)), DBConst.Int32(idRede)),
                        DBComparison.Compare(DBField.Field(() => taxaCartao.Rede.Id, taxaCartao), Compare.Is, DBConst.Null())),
                    DBComparison.Any(
                        DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.FormaPagamento.Id, taxaCartao), DBConst.Int32(0)), DBConst.Int32(idFormaPagamento)),
                        DBComparison.Compare(DBField.Field(() => taxaCartao.FormaPagamento.Id, taxaCartao), Compare.Is, DBConst.Null()))))
                    .OrderBy(DBField.Field(() => taxaCartao.Bandeira.Id, taxaCartao), Order.Descending)
                    .OrderBy(DBField.Field(() => taxaCartao.Rede.Id, taxaCartao), Order.Descending)
                    .OrderBy(DBField.Field(() => taxaCartao.FormaPagamento.Id, taxaCartao), Order.Descending);

            // The query is rendered to SQL text for the manager's own database dialect and run as
            // a plain command.
            string command = query.ToSQLString(em.DatabaseSqlBuilder(), false);

            DataTable result = em.GetDataTable(command);
            if (result.Rows.Count > 0)
            {
                // The rate is read by the Taxa property's mapped column name rather than by
                // position, so it stays correct if the selected columns are reordered.
                decimal resultTaxa = ConvertibleUtils.ToDecimal(result.Rows[0][ManagedEntityUtils.GetColumnAttribute(() => taxaCartao.Taxa).Name]);
                return resultTaxa;
            }
            else if (redeCartao != null)
            {
                // Fallback used only when the fee table has no matching row: TaxaCredito for
                // credit sales, TaxaDesconto otherwise.
                return isCredito ? redeCartao.TaxaCredito : redeCartao.TaxaDesconto;
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Average number of days between the due date and the current date, over instalments
        /// already past due that also meet the criteria. The result is cast to int, and is 0
        /// when no instalment matches.
        /// </summary>
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();
                DBSelectQuery query = DBQuery.Select().Avg(
                            DBFunction.DateDiff(
                                DBConst.Day(),
                                DBField.Field(() => documentoParcela.DataVencimento),
                                DBFunction.GetDate()))
                    .From(documentoParcela)
                    .WhereField(() => documentoParcela.DataVencimento, Compare.LesserThan, DBConst.Date(DateTime.Now));
                // The resolver gets the criteria and the instalment view and returns the query
                // used from here on. It must run before ToSQLString so that whatever it adds is
                // part of the rendered text.
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, documentoParcela);

                // The criteria's SQL is glued on with " AND ", so the rendered statement has to
                // end inside its WHERE clause. The due-date filter above always creates that
                // clause.
                string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

                object media = DataUtils.ExecuteSelectStatement(entityManager, command).Rows[0][0];
                // AVG over zero matching rows yields SQL NULL, which arrives as DBNull and becomes
                // 0 here.
                return media == DBNull.Value ? 0 : (int)media;
            }
        }

        /// <summary>
        /// Convenience overload: opens its own entity manager, delegates to the overload below, and
        /// disposes the manager when done.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVencidas(entityManager, criteria);
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal of open, persisted instalments due before now that have a card
        /// record, filtered further by the criteria. Takes the caller's manager, so it can run
        /// inside the caller's transaction.
        /// </summary>
        public static decimal GetTotalVencidas(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            CartaoParcelaReceberVW cartao = new CartaoParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();
            // The contract join matches on both contract id and empresa id, so an instalment joins
            // only to its own company's contract. The inner join to the card view drops
            // instalments with no card record. Region and route use left joins, so clients without
            // either still count. The joined tables put their columns in scope for the appended
            // criteria text. Only the comparison on DataVencimento differs among this method,
            // GetTotalAVencer and GetTotalVenceHoje.
            DBSelectQuery query = DBQuery.Select().Sum(() => documentoParcela.ValorCapitalTotal)
                    .From(documentoParcela)
                    .InnerJoin(documento.TableAttribute.Name).On
                        (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And
                        (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cartao.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equals, DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
                    .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equals, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                    .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                    .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                    .WhereField(() => documentoParcela.DataVencimento, Compare.LesserThan, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32((int)DocumentoSituacaoEnum.Aberto))
                    .AndWhere(() => documentoParcela.Persisted, Compare.Equals, DBConst.Int32(1));

            // Unlike GetMediaDiasVencidos, the card view is handed to the resolver here, not the
            // instalment.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cartao);

            // The WhereField above guarantees a WHERE clause for the appended " AND " criteria to
            // continue.
            string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return (DataUtils.ExecuteScalar<decimal>(entityManager, command));
        }

        /// <summary>
        /// Convenience overload: creates and disposes its own entity manager around the call below.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAVencer(entityManager, criteria);
            }
        }

        /// <summary>
        /// Same query as GetTotalVencidas, except DataVencimento must be later than now. Example:
        /// with identical criteria, an open instalment due tomorrow is counted here, and one due
        /// yesterday is counted in GetTotalVencidas.
        /// </summary>
        public static decimal GetTotalAVencer(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            CartaoParcelaReceberVW cartao = new CartaoParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();
            // The joins and the open and persisted filters repeat those of GetTotalVencidas. Only
            // the GreaterThan on DataVencimento differs, so changes to the join structure must be
            // made in all three methods.
            DBSelectQuery query = DBQuery.Select().Sum(() => documentoParcela.ValorCapitalTotal)
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name).On
                    (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And
                        (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cartao.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equals, DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equals, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.GreaterThan, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32((int)DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcela.Persisted, Compare.Equals, DBConst.Int32(1));

            // The resolver runs on the card view before rendering, as in the other totals.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cartao);

            // The criteria text is appended after " AND ", continuing the WHERE clause started by
            // the due-date filter.
            string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return (DataUtils.ExecuteScalar<decimal>(entityManager, command));
        }

        /// <summary>
        /// Convenience overload: creates and disposes its own entity manager around the call below.
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVenceHoje(entityManager, criteria);
            }
        }

        /// <summary>
        /// Same query as GetTotalVencidas, except DataVencimento is compared for equality with the
        /// current date constant.
        /// </summary>
        public static decimal GetTotalVenceHoje(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            CartaoParcelaReceberVW cartao = new CartaoParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();
            // Joins and the open and persisted filters repeat those of the other two due-date
            // totals. Only the Equals comparison on DataVencimento differs.
            DBSelectQuery query = DBQuery.Select().Sum(() => documentoParcela.ValorCapitalTotal)
                    .From(documentoParcela)
                    .InnerJoin(documento.TableAttribute.Name).On
                        (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And
                        (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cartao.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equals, DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
                    .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equals, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                    .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                    .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                    .WhereField(() => documentoParcela.DataVencimento, Compare.Equals, DBConst.Date(DateTime.Now))
                    .AndWhere(() => documentoSituacao.Id, Compare.Equals, DBConst.Int32((int)DocumentoSituacaoEnum.Aberto))
                    .AndWhere(() => documentoParcela.Persisted, Compare.Equals, DBConst.Int32(1));

            // The resolver runs on the card view before rendering, as in the other totals.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cartao);

            // The criteria text continues the WHERE clause after " AND ".
            string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return (DataUtils.ExecuteScalar<decimal>(entityManager, command));
        }

        /// <summary>
        /// Sums ValorCapitalTotal of every persisted card instalment that meets the criteria, with
        /// no due-date or situation filter, so open and settled instalments are both counted.
        /// Always uses its own entity manager.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
                DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
                CartaoParcelaReceberVW cartao = new CartaoParcelaReceberVW();
                ClienteVO cliente = new ClienteVO();
                ClienteRegiaoVO regiao = new ClienteRegiaoVO();
                ClienteRotaVO rota = new ClienteRotaVO();
                // COALESCE(SUM(...), 0) turns the NULL that SUM gives over zero rows into 0.
                // Example: criteria matching nothing returns 0 instead of a database NULL.
                DBSelectQuery query = DBQuery.Select().Field(DBFunction.Function(Function.Coalesce,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0)))
                        .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name).On
                            (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And
                            (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equals, DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                        .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                        .Where(DBConst.Int32(0), Compare.Equals, DBConst.Int32(0))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equals, DBConst.Int32(1));

                // No situation table is joined in this method, so the criteria text cannot refer
                // to it here.
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cartao);

                string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return (DataUtils.ExecuteScalar<decimal>(entityManager, command));
            }
        }

        /// <summary>
        /// Same query shape as GetTotal, but it sums ValorLiquidado instead of ValorCapitalTotal.
        /// The result is the amount already received on persisted card instalments meeting the
        /// criteria.
        /// </summary>
        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
                DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
                CartaoParcelaReceberVW cartao = new CartaoParcelaReceberVW();
                ClienteVO cliente = new ClienteVO();
                ClienteRegiaoVO regiao = new ClienteRegiaoVO();
                ClienteRotaVO rota = new ClienteRotaVO();
                // COALESCE makes an empty match return 0 rather than NULL.
                DBSelectQuery query = DBQuery.Select().Field(DBFunction.Function(Function.Coalesce,
                        DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorLiquidado)), DBConst.Decimal(0)))
                        .From(documentoParcela)
                        .InnerJoin(documento.TableAttribute.Name).On
                            (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And
                            (DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                        .InnerJoin(cartao.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equals, DBField.Field(() => cartao.DocumentoParcelaReceber.Id, cartao.TableAttribute.Name))
                        .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equals, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                        .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                        .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equals, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                        .Where(DBConst.Int32(0), Compare.Equals, DBConst.Int32(0))
                        .AndWhere(() => documentoParcela.Persisted, Compare.Equals, DBConst.Int32(1));

                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cartao);

                string command = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                return (DataUtils.ExecuteScalar<decimal>(entityManager, command));
            }
        }

        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            return decimal.Zero;
        }

        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Wraps each document instalment in a new card instalment that references it. The result
        /// keeps the input order, and every other card field is left at its default. An empty list
        /// gives an empty result; a null list throws when foreach starts.
        /// </summary>
        public static List<CartaoParcelaReceberVO> GerarCartaoParcelas(List<DocumentoParcelaReceberVO> documentoParcelas)
        {
            List<CartaoParcelaReceberVO> cartaoParcelas = new List<CartaoParcelaReceberVO>();
            foreach (DocumentoParcelaReceberVO documentoParcela in documentoParcelas)
            {
                CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();
                cartaoParcela.DocumentoParcelaReceber = documentoParcela;
                cartaoParcelas.Add(cartaoParcela);
            }

            return cartaoParcelas;
        }

        /// <summary>
        /// Loads the card instalments of one card contract. It matches on both the document
        /// contract id and empresa id taken from cartaoContrato, so
        /// cartaoContrato.DocumentoContratoReceber must be set.
        /// </summary>
        public static IList<CartaoParcelaReceberVO> GetCartaoContratoParcelas(IEntityManager em, CartaoContratoReceberVO cartaoContrato)
        {
            CartaoParcelaReceberVO cartaoParcelaVO = new CartaoParcelaReceberVO();

            // These expressions choose what is loaded for each card instalment: the instalment
            // itself plus the listed document-instalment fields. ExcluirCartaoContrato relies on
            // RegistradoraMovimentacaoDocumento being in this list, because it deletes that
            // object.
            ICollection<Expression<Func<object>>> expressionsList = ExpressionList.New(
                () => cartaoParcelaVO,
                () => cartaoParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Id,
                () => cartaoParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Empresa.Id,
                () => cartaoParcelaVO.DocumentoParcelaReceber.OperacaoGeradora,
                () => cartaoParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal,
                () => cartaoParcelaVO.DocumentoParcelaReceber.DataEmissao,
                () => cartaoParcelaVO.DocumentoParcelaReceber.HoraEmissao,
                () => cartaoParcelaVO.DocumentoParcelaReceber.Situacao,
                () => cartaoParcelaVO.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento);

            DetachedCriteria filterCriteria = DetachedCriteria.New(
                () => cartaoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == cartaoContrato.DocumentoContratoReceber.Id,
                () => cartaoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == cartaoContrato.DocumentoContratoReceber.Empresa.Id);

            IList<CartaoParcelaReceberVO> list = em.GetAllList(cartaoParcelaVO, expressionsList, filterCriteria);
            return list;
        }

        /// <summary>
        /// Same filter as the overload above, but the caller decides which fields are loaded. A
        /// caller that omits a related object gets instalments without it.
        /// </summary>
        public static IList<CartaoParcelaReceberVO> GetCartaoContratoParcelas(IEntityManager em, CartaoContratoReceberVO cartaoContrato, IEnumerable<Expression<Func<object>>> expressionsList)
        {
            CartaoParcelaReceberVO cartaoParcelaVO = new CartaoParcelaReceberVO();
            DetachedCriteria filterCriteria = DetachedCriteria.New(
                () => cartaoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == cartaoContrato.DocumentoContratoReceber.Id,
                () => cartaoParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == cartaoContrato.DocumentoContratoReceber.Empresa.Id);

            IList<CartaoParcelaReceberVO> list = em.GetAllList(cartaoParcelaVO, expressionsList, filterCriteria);
            return list;
        }

        /// <summary>
        /// Deletes a card contract inside a transaction of its own. If any delete throws, the
        /// transaction is rolled back and the same exception is rethrown with its stack intact. The
        /// manager is disposed either way.
        /// </summary>
        public static void ExcluirCartaoContrato(CartaoContratoReceberVO cartaoContrato)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();
                    ExcluirCartaoContrato(entityManager, cartaoContrato);  
                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a card contract and its related records using the caller's manager, without
        /// starting a transaction. A caller that needs all-or-nothing behaviour must wrap the call,
        /// as the overload above does.
        /// </summary>
        public static void ExcluirCartaoContrato(IEntityManager em, CartaoContratoReceberVO cartaoContrato)
        {
            try
            {
                // Instalments are loaded through the default field list, so each one comes with
                // its document instalment and RegistradoraMovimentacaoDocumento attached for the
                // deletes below.
                IList<CartaoParcelaReceberVO> cartaoParcelaReceber = GetCartaoContratoParcelas(em, cartaoContrato);
                foreach (CartaoParcelaReceberVO cartaoParcela in cartaoParcelaReceber)
                {
                    // For each instalment, the card record is removed first, then the document
                    // instalment it points to, then that instalment's
                    // RegistradoraMovimentacaoDocumento. If the database enforces those
                    // references, the reverse order would fail.
                    em.Delete(cartaoParcela);
                    em.Delete(cartaoParcela.DocumentoParcelaReceber);
                    em.Delete(cartaoParcela.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento);
                }

                // The contract is deleted only after all its instalments, following the same
                // card-record-first order: card contract, then document contract, then its
                // OperacaoRecebimento.
                em.Delete(cartaoContrato);
                em.Delete(cartaoContrato.DocumentoContratoReceber);
                em.Delete(cartaoContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves a card contract and its linked records in one transaction of its own. On any
        /// exception it rolls back and rethrows.
        /// </summary>
        public static void PersistCartaoContrato(CartaoContratoReceberVO cartaoContrato)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();
                    PersistCartaoContrato(entityManager, cartaoContrato);
                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves, using the caller's manager and transaction, the card contract, then its document
        /// contract, then that contract's OperacaoRecebimento. Instalments are not saved here;
        /// PersistCartaoParcela handles them one at a time.
        /// </summary>
        public static void PersistCartaoContrato(IEntityManager em, CartaoContratoReceberVO cartaoContrato)
        {
            try
            {
                EntityUtils.Persist(em, cartaoContrato);
                EntityUtils.Persist(em, cartaoContrato.DocumentoContratoReceber);
                EntityUtils.Persist(em, cartaoContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves one card instalment and then the document instalment it references, using the
        /// caller's manager. It has no transactional overload, so the caller must supply the
        /// transaction. RegistradoraMovimentacaoDocumento is not saved here.
        /// </summary>
        public static void PersistCartaoParcela(IEntityManager em, CartaoParcelaReceberVO cartaoParcela)
        {
            try
            {
                EntityUtils.Persist(em, cartaoParcela);
                EntityUtils.Persist(em, cartaoParcela.DocumentoParcelaReceber);
            }
            catch
            {
                throw;
            }
        }
    }
}
