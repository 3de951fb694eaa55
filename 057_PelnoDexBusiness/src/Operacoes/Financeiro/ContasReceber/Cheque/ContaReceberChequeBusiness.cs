/*
 * Computes cheque receivable figures from the database and loads, deletes and saves cheque
 * contracts with their parcels. The figures are an average of days overdue and sums of capital,
 * settled amount, interest and fine over cheque parcels. Each figure follows one path: build a
 * select with the Veltatec SQL builder, pass it to DBInnerJoinResolver.Resolve with the caller's
 * DetachedCriteria, render it to SQL, append the criteria text after an AND, and read one scalar
 * back. Overloads without an IEntityManager open and dispose their own manager, while overloads
 * that take one let a caller run several queries or writes on a single manager. The
 * single-argument delete and persist overloads wrap their work in a transaction that is rolled
 * back and rethrown on any exception; the manager overloads start none, so the caller owns the
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque
{
    public static class ContaReceberChequeBusiness
    {
        #region ETAPA 2
        /// <summary>
        /// Returns the average number of days by which the parcels matched by criteria are past
        /// due, as a whole number. DateDiff in days runs from the due date to the current date, so
        /// a parcel due 10 days ago counts as 10. With parcels 10 and 20 days overdue, the average
        /// is 15. Only parcels whose due date is before DateTime.Now enter the average. This query
        /// has no situation or Persisted filter, unlike the totals below.
        /// </summary>
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            // create entity manager using pelnodex entity
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The view instance holds no data here. It is referenced only inside the builder's
                // expression lambdas and as the FROM source, so its properties are never set.
                DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();

                // The current date comes from two clocks. GetDate() is evaluated by the database
                // for the day count, while DateTime.Now is taken on the application side for the
                // filter constant.
                DBSelectQuery query = DBQuery.Select()
                    .Avg
                    (
                        DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate())
                    )
                    .From(documentoParcela)
                    .WhereField(() => documentoParcela.DataVencimento, Compare.LESS_THAN, DBConst.Date(DateTime.Now))
                    ;

                // The returned query replaces the built one, so whatever the resolver adds for the
                // criteria is part of the SQL rendered next. Here the parcel view is passed as the
                // root entity, whereas the totals below pass the cheque view.
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, documentoParcela);

                // The rendered SQL already ends with the WHERE on the due date, so the criteria
                // text is joined as one more AND condition. Criteria must therefore render a
                // non-empty condition, or the statement ends in a dangling AND.
                String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                // An aggregate without GROUP BY yields exactly one row, so Rows[0][0] always
                // exists. Its value is NULL when no parcel matches the filters.
                object valor = DataUtils.ExecuteSelectStatement(entityManager, sql).Rows[0][0];
                // DBNull, meaning no overdue parcel matched, becomes an average of 0 days. The
                // (int) cast is an unboxing, so the value must arrive as an Int32; a value of any
                // other boxed type throws InvalidCastException.
                int mediaDiasVencidos = valor == DBNull.Value ? 0 : (int)valor;

                return mediaDiasVencidos;
            }
        }
        /// <summary>
        /// Opens its own entity manager for this single query and disposes it when the total
        /// returns. Call the two-argument overload to compute several totals on one manager that
        /// the caller already holds.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVencidas(entityManager, criteria);
            }
        }
        /// <summary>
        /// Sums ValorCapitalTotal of the parcels that are open, persisted, backed by a cheque row
        /// and due before DateTime.Now. For example, open cheque parcels of 100.00 due yesterday
        /// and 50.00 due tomorrow give 100.00. An overdue parcel whose situation is not Aberto adds
        /// nothing.
        /// </summary>
        public static decimal GetTotalVencidas(IEntityManager entityManager, DetachedCriteria criteria)
        {
            // These instances are used only for table names and for the expression lambdas that
            // name columns. No property values are assigned to them, and the same holds in the
            // other query methods below.
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVW cheque = new ChequeParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
            ClienteRotaVO clienteRota = new ClienteRotaVO();

            // ISNULL(SUM(...), 0) turns the NULL that SUM yields over zero rows into 0, so
            // ExecuteScalar<decimal> receives a number when nothing matches. Parcels join their
            // contract on both contract Id and company Id, so a parcel only meets the contract of
            // its own company. The inner join on the cheque view drops parcels that have no cheque
            // row. Region and route are neither selected nor filtered; as left joins they keep
            // clients lacking either, while making their columns available to the appended
            // criteria.
            DBSelectQuery query = DBQuery.Select()
                .Field
                (
                    DBFunction.Function(Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0))
                )
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cheque.TableAttribute.Name,
                    DBField.Field(() => documentoParcela.Id), Compare.EQUALS, DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name,
                    DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name,
                    DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteRegiao.TableAttribute.Name,
                    DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                .LeftJoin(clienteRota.TableAttribute.Name,
                    DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.LESS_THAN, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.EQUALS, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcela.Persisted, Compare.EQUALS, DBConst.Int32(1));

            // The cheque view is the root entity handed to the resolver together with the caller's
            // criteria. The returned query is the one rendered below.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

            // The query ends with the Persisted condition, so the criteria text continues the same
            // WHERE clause after a literal AND.
            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
            // A single cell is expected: one row from the ungrouped SUM, already defaulted to 0 by
            // ISNULL.
            decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

            return total;
        }

        /// <summary>
        /// Opens and disposes its own entity manager around the two-argument overload.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAVencer(entityManager, criteria);
            }
        }
        /// <summary>
        /// Uses the same joins and filters as GetTotalVencidas and differs only in the due-date
        /// comparison, which here is strictly greater than DateTime.Now. For example, open cheque
        /// parcels of 100.00 due yesterday and 50.00 due tomorrow give 50.00 here.
        /// </summary>
        public static decimal GetTotalAVencer(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVW cheque = new ChequeParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            Domain.Entities.Cadastro.Cliente.ClienteVO cliente = new Domain.Entities.Cadastro.Cliente.ClienteVO();
            Domain.Entities.Cadastro.Cliente.ClienteRegiaoVO clienteRegiao = new Domain.Entities.Cadastro.Cliente.ClienteRegiaoVO();
            Domain.Entities.Cadastro.Cliente.ClienteRotaVO clienteRota = new Domain.Entities.Cadastro.Cliente.ClienteRotaVO();

            // The due-date test uses GREATERTHAN, while GetTotalVencidas uses LESS_THAN and
            // GetTotalVenceHoje uses EQUALS against the same kind of date constant. A parcel whose
            // due date equals the constant is therefore counted by GetTotalVenceHoje and by
            // neither of the other two.
            DBSelectQuery query = DBQuery.Select()
                .Field
                (
                    DBFunction.Function(Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0))
                )
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cheque.TableAttribute.Name,
                    DBField.Field(() => documentoParcela.Id), Compare.EQUALS, DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name,
                    DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name,
                    DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteRegiao.TableAttribute.Name,
                    DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                .LeftJoin(clienteRota.TableAttribute.Name,
                    DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.GREATERTHAN, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.EQUALS, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcela.Persisted, Compare.EQUALS, DBConst.Int32(1));

            // The cheque view is again the root entity for the resolver, as in GetTotalVencidas.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
            decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

            return total;
        }
        /// <summary>
        /// Opens and disposes its own entity manager around the two-argument overload.
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVenceHoje(entityManager, criteria);
            }
        }
        /// <summary>
        /// Sums the capital of open, persisted cheque parcels whose due date equals the
        /// DBConst.Date built from DateTime.Now. Any time-of-day handling depends on how that
        /// constant and the column are rendered. When nothing matches, ISNULL returns 0.
        /// </summary>
        public static decimal GetTotalVenceHoje(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVW cheque = new ChequeParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
            ClienteRotaVO clienteRota = new ClienteRotaVO();

            // The joins match the other two open-parcel totals; only the EQUALS comparison on
            // DataVencimento sets this one apart.
            DBSelectQuery query = DBQuery.Select()
                .Field
                (
                    DBFunction.Function(Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                        DBConst.Decimal(0))
                )
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cheque.TableAttribute.Name,
                    DBField.Field(() => documentoParcela.Id), Compare.EQUALS, DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name,
                    DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name,
                    DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteRegiao.TableAttribute.Name,
                    DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                .LeftJoin(clienteRota.TableAttribute.Name,
                    DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                .WhereField(() => documentoParcela.DataVencimento, Compare.EQUALS, DBConst.Date(DateTime.Now))
                .AndWhere(() => documentoSituacao.Id, Compare.EQUALS, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcela.Persisted, Compare.EQUALS, DBConst.Int32(1));

            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
            decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

            return total;
        }
        #endregion

        #region ETAPA 3
        /// <summary>
        /// Sums ValorCapitalTotal of every persisted cheque parcel the criteria match, whatever its
        /// situation or due date. No situation join is made, so settled, open and any other parcels
        /// all count.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
                DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
                ChequeParcelaReceberVW cheque = new ChequeParcelaReceberVW();

                ClienteVO cliente = new ClienteVO();
                ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
                ClienteRotaVO clienteRota = new ClienteRotaVO();

                // WHERE 0 = 0 is always true. It exists only so that the rendered SQL has a WHERE
                // clause that the Persisted condition and the appended " AND criteria" can extend.
                // Removing it leaves the later AND conditions without a WHERE to attach to.
                DBSelectQuery query = DBQuery.Select()
                    .Field
                    (
                        DBFunction.Function(Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorCapitalTotal)),
                            DBConst.Decimal(0))
                    )
                    .From(documentoParcela)
                    .InnerJoin(documento.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name),
                            Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name),
                            Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name,
                        DBField.Field(() => documentoParcela.Id), Compare.EQUALS, DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                    .InnerJoin(cliente.TableAttribute.Name,
                        DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                    .LeftJoin(clienteRegiao.TableAttribute.Name,
                        DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                    .LeftJoin(clienteRota.TableAttribute.Name,
                        DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.EQUALS, DBConst.Int32(0))
                    .AndWhere(() => documentoParcela.Persisted, Compare.EQUALS, DBConst.Int32(1));

                // The returned query replaces the built one before rendering, with the cheque view
                // as root entity.
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

                String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

                return total;
            }
        }

        /// <summary>
        /// Sums ValorLiquidado instead of the capital, over the same rows as GetTotal. For example,
        /// a cheque parcel of 100.00 with 40.00 liquidated adds 40.00 here and 100.00 to GetTotal.
        /// </summary>
        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
                DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
                ChequeParcelaReceberVW cheque = new ChequeParcelaReceberVW();

                ClienteVO cliente = new ClienteVO();
                ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
                ClienteRotaVO clienteRota = new ClienteRotaVO();

                // As in GetTotal, the always-true 0 = 0 gives the Persisted condition and the
                // appended criteria a WHERE clause to extend. ISNULL maps an empty match to 0.
                DBSelectQuery query = DBQuery.Select()
                    .Field
                    (
                        DBFunction.Function(Function.ISNULL,
                            DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => documentoParcela.ValorLiquidado)),
                            DBConst.Decimal(0))
                    )
                    .From(documentoParcela)
                    .InnerJoin(documento.TableAttribute.Name)
                        .On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name),
                            Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name))
                        .And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name),
                            Compare.EQUALS, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                    .InnerJoin(cheque.TableAttribute.Name,
                        DBField.Field(() => documentoParcela.Id), Compare.EQUALS, DBField.Field(() => cheque.DocumentoParcelaReceber.Id, cheque.TableAttribute.Name))
                    .InnerJoin(cliente.TableAttribute.Name,
                        DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                    .LeftJoin(clienteRegiao.TableAttribute.Name,
                        DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                    .LeftJoin(clienteRota.TableAttribute.Name,
                        DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                    .Where(DBConst.Int32(0), Compare.EQUALS, DBConst.Int32(0))
                    .AndWhere(() => documentoParcela.Persisted, Compare.EQUALS, DBConst.Int32(1));

                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

                String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
                decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

                return total;
            }
        }

        /// <summary>
        /// Opens and disposes its own entity manager around the two-argument overload.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalJuros(entityManager, criteria);
            }
        }
        /// <summary>
        /// Sums, over open and persisted cheque parcels, the value that the database function
        /// dbo.CalcularJuros returns for each parcel. There is no due-date filter here, so every
        /// open parcel is passed to the function; what it returns for parcels not yet due is
        /// decided inside that function.
        /// </summary>
        public static decimal GetTotalJuros(IEntityManager entityManager, DetachedCriteria criteria)
        {
            EmpresaParametroVW empresaParametro = new EmpresaParametroVW();
            ClienteJurosPersonalizadoVW clienteJurosPersonalizado = new ClienteJurosPersonalizadoVW();

            DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVW chequeParcelaReceberVW = new ChequeParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
            ClienteRotaVO clienteRota = new ClienteRotaVO();

            // dbo.CalcularJuros receives six arguments: capital, daily rate, due date, the
            // database's current date, tolerance days and the company's compound-interest flag.
            // The rate is the company's TaxaJurosDiaria when the client's personal entry is
            // blocked, otherwise the personal Percentual, otherwise the company rate. For a client
            // with no personal row, the left join gives NULL; NULL = 1 is not true, so COALESCE
            // falls back to the company rate. Tolerance is the client's DiasTolerancia when above
            // 0, for example 3, otherwise the company's CarenciaJurosMulta. The raw IIF text names
            // tables literally, so it only works while the joins bring in tables with exactly
            // those names.
            DBSelectQuery query = DBQuery.Select()
                .Sum
                (
                    DBFunction.Function
                    (
                        "dbo.CalcularJuros",
                        DBField.Field(() => documentoParcelaReceberVO.ValorCapitalTotal),
                        DBField.Field("IIF(VwOpr_ClienteJurosPersonalizado.Bloqueado = 1, VwSys_EmpresaParametro.TaxaJurosDiaria, " +
                                                        "COALESCE(VwOpr_ClienteJurosPersonalizado.Percentual, VwSys_EmpresaParametro.TaxaJurosDiaria))", false),
                        DBField.Field(() => documentoParcelaReceberVO.DataVencimento),
                        DBFunction.GetDate(),
                        DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false),
                        DBField.Field(() => empresaParametro.IsJurosComposto)
                    )
                )
                .From(documentoParcelaReceberVO)
                .InnerJoin(documentoContratoReceberVO.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoContratoReceberVO.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoParcelaReceberVO.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoContratoReceberVO.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(chequeParcelaReceberVW.TableAttribute.Name,
                    DBField.Field(() => documentoParcelaReceberVO.Id), Compare.EQUALS, DBField.Field(() => chequeParcelaReceberVW.DocumentoParcelaReceber.Id, chequeParcelaReceberVW.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name,
                    DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.Situacao.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(empresaParametro.TableAttribute.Name,
                    DBField.Field(() => empresaParametro.Empresa), Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name,
                    DBField.Field(() => documentoContratoReceberVO.Cliente.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteJurosPersonalizado.TableAttribute.Name,
                    DBField.Field(() => clienteJurosPersonalizado.Cliente.Id, clienteJurosPersonalizado.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteRegiao.TableAttribute.Name,
                    DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                .LeftJoin(clienteRota.TableAttribute.Name,
                    DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                .Where(DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcelaReceberVO.Persisted, Compare.EQUALS, DBConst.Int32(1));

            // The cheque view is passed as the root entity for the resolver. The company parameter
            // and personal-rate joins are already in place, so the criteria can sit beside them.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, chequeParcelaReceberVW);

            // The query ends with the Persisted condition, so the criteria text is appended as
            // another AND condition in the same WHERE clause.
            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
            decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

            return total;
        }

        /// <summary>
        /// Opens and disposes its own entity manager around the two-argument overload.
        /// </summary>
        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalMulta(entityManager, criteria);
            }
        }
        /// <summary>
        /// Sums, over open and persisted cheque parcels, the value that dbo.CalcularMulta returns
        /// for each parcel. It follows the same join and filter shape as GetTotalJuros, but it has
        /// no personal-rate join, because the fine rate comes only from the company parameters.
        /// </summary>
        public static decimal GetTotalMulta(IEntityManager entityManager, DetachedCriteria criteria)
        {
            EmpresaParametroVW empresaParametro = new EmpresaParametroVW();

            DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            ChequeParcelaReceberVW chequeParcelaReceberVW = new ChequeParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
            ClienteRotaVO clienteRota = new ClienteRotaVO();

            // dbo.CalcularMulta receives five arguments: capital, the company's TaxaMulta, due
            // date, the database's current date and the tolerance days. Tolerance uses the same
            // IIF as the interest query: the client's DiasTolerancia when above 0, else the
            // company's CarenciaJurosMulta. For example, a client with DiasTolerancia 0 and a
            // company grace of 5 passes 5. The literal table names in that text must match the
            // joined tables.
            DBSelectQuery query = DBQuery.Select()
                .Sum
                (
                    DBFunction.Function
                    (
                        "dbo.CalcularMulta",
                        DBField.Field(() => documentoParcelaReceberVO.ValorCapitalTotal),
                        DBField.Field(() => empresaParametro.TaxaMulta),
                        DBField.Field(() => documentoParcelaReceberVO.DataVencimento),
                        DBFunction.GetDate(),
                        DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false)
                    )
                )
                .From(documentoParcelaReceberVO)
                .InnerJoin(documentoContratoReceberVO.TableAttribute.Name)
                    .On(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoContratoReceberVO.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoParcelaReceberVO.TableAttribute.Name))
                    .And(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoContratoReceberVO.TableAttribute.Name),
                        Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(chequeParcelaReceberVW.TableAttribute.Name,
                    DBField.Field(() => documentoParcelaReceberVO.Id), Compare.EQUALS, DBField.Field(() => chequeParcelaReceberVW.DocumentoParcelaReceber.Id, chequeParcelaReceberVW.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name,
                    DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.Situacao.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(empresaParametro.TableAttribute.Name,
                    DBField.Field(() => empresaParametro.Empresa), Compare.EQUALS, DBField.Field(() => documentoParcelaReceberVO.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name,
                    DBField.Field(() => documentoContratoReceberVO.Cliente.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(clienteRegiao.TableAttribute.Name,
                    DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Regiao.Id, clienteRegiao.TableAttribute.Name))
                .LeftJoin(clienteRota.TableAttribute.Name,
                    DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.EQUALS, DBField.Field(() => cliente.Rota.Id, clienteRota.TableAttribute.Name))
                .Where(DBField.Field(() => documentoSituacao.Id), Compare.EQUALS, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcelaReceberVO.Persisted, Compare.EQUALS, DBConst.Int32(1));

            // The returned query replaces the built one, and the cheque view is the root entity
            // for the criteria.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, chequeParcelaReceberVW);

            String sql = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());
            decimal total = DataUtils.ExecuteScalar<decimal>(entityManager, sql);

            return total;
        }
        #endregion

        #region ETAPA 4
        /// <summary>
        /// Builds one new cheque parcel per document parcel, in the same order, and sets only its
        /// DocumentoParcelaReceber reference. Nothing is persisted here. An empty list gives an
        /// empty result, and a null list makes the foreach throw NullReferenceException.
        /// </summary>
        public static List<ChequeParcelaReceberVO> GerarChequeParcelas(List<DocumentoParcelaReceberVO> documentoParcelas)
        {
            List<ChequeParcelaReceberVO> chequeParcelaVOList = new List<ChequeParcelaReceberVO>();

            foreach (DocumentoParcelaReceberVO documentoParcela in documentoParcelas)
            {
                ChequeParcelaReceberVO chequeParcela = new ChequeParcelaReceberVO();
                chequeParcela.DocumentoParcelaReceber = documentoParcela;
                chequeParcelaVOList.Add(chequeParcela);
            }

            return chequeParcelaVOList;
        }

        /// <summary>
        /// Loads the cheque parcels of the given contract, matched on both contract Id and company
        /// Id. The expression list selects which members are filled, including
        /// RegistradoraMovimentacaoDocumento, which ExcluirChequeContrato deletes for each parcel.
        /// recebimento.DocumentoContratoReceber and its Empresa must be non-null for the criteria
        /// lambdas to evaluate.
        /// </summary>
        public static IList<ChequeParcelaReceberVO> GetChequeContratoParcelas(IEntityManager em, ChequeContratoReceberVO recebimento)
        {
            ChequeParcelaReceberVO chequeParcelaVO = new ChequeParcelaReceberVO();

            ICollection<Expression<Func<object>>> expressionsList = ExpressionList.New<Expression<Func<Object>>>(
                () => chequeParcelaVO,
                () => chequeParcelaVO.DocumentoParcelaReceber.OperacaoGeradora,
                () => chequeParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal,
                () => chequeParcelaVO.DocumentoParcelaReceber.DataEmissao,
                () => chequeParcelaVO.DocumentoParcelaReceber.HoraEmissao,
                () => chequeParcelaVO.DocumentoParcelaReceber.Situacao,
                () => chequeParcelaVO.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento,
                () => chequeParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Id,
                () => chequeParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Empresa.Id
                );

            // Both conditions are needed, because a contract is matched by its Id together with
            // its company's Id. Matching on the Id alone could return parcels that belong to
            // another company's contract.
            DetachedCriteria criteria = DetachedCriteria.New(
                () => chequeParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == recebimento.DocumentoContratoReceber.Id,
                () => chequeParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == recebimento.DocumentoContratoReceber.Empresa.Id
                );

            IList<ChequeParcelaReceberVO> chequeParcelaList = em.GetAllList<ChequeParcelaReceberVO>(chequeParcelaVO, expressionsList, criteria);

            return chequeParcelaList;
        }
        /// <summary>
        /// Same lookup as the overload above, but the caller chooses which members are loaded. A
        /// caller that later deletes or reads related rows must include those members in
        /// expressionsList.
        /// </summary>
        public static IList<ChequeParcelaReceberVO> GetChequeContratoParcelas(IEntityManager em, ChequeContratoReceberVO chequeContrato, IEnumerable<Expression<Func<Object>>> expressionsList)
        {
            ChequeParcelaReceberVO chequeParcelaVO = new ChequeParcelaReceberVO();

            IList<ChequeParcelaReceberVO> chequeParcelaList = em.GetAllList<ChequeParcelaReceberVO>(chequeParcelaVO, expressionsList,
                DetachedCriteria.New(
                    () => chequeParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == chequeContrato.DocumentoContratoReceber.Id,
                    () => chequeParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == chequeContrato.DocumentoContratoReceber.Empresa.Id
                ));

            return chequeParcelaList;
        }

        /// <summary>
        /// Runs the deletion inside a transaction on a manager it creates and disposes. Any
        /// exception rolls back every delete already issued and is rethrown, so the contract is
        /// either removed in full or left untouched.
        /// </summary>
        public static void ExcluirChequeContrato(ChequeContratoReceberVO chequeContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    ExcluirChequeContrato(em, chequeContrato);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Joins the caller's current transaction and starts none of its own, so a failure partway
        /// through leaves earlier deletes pending until the caller commits or rolls back.
        /// </summary>
        public static void ExcluirChequeContrato(IEntityManager em, ChequeContratoReceberVO chequeContrato)
        {
            try
            {
                // The parcels are fetched with the default member list. That list loads
                // RegistradoraMovimentacaoDocumento, which the loop below deletes.
                IList<ChequeParcelaReceberVO> chequeParcelas = GetChequeContratoParcelas(em, chequeContrato);

                // For each parcel, the cheque row is deleted before the document parcel it
                // references, and that document parcel before its
                // RegistradoraMovimentacaoDocumento. All parcels go before the contract rows
                // below, so each row goes before the row it points to.
                foreach (ChequeParcelaReceberVO chequeParcela in chequeParcelas)
                {
                    em.Delete(chequeParcela);
                    em.Delete(chequeParcela.DocumentoParcelaReceber);
                    em.Delete(chequeParcela.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento);
                }

                // The contract rows are deleted in the same direction as the parcels: the cheque
                // contract, then its DocumentoContratoReceber, then that contract's
                // OperacaoRecebimento.
                em.Delete(chequeContrato);
                em.Delete(chequeContrato.DocumentoContratoReceber);
                em.Delete(chequeContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// Saves the contract inside a transaction on a manager it creates and disposes, rolling
        /// back and rethrowing on any exception.
        /// </summary>
        public static void PersistChequeContrato(ChequeContratoReceberVO chequeContrato)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    PersistChequeContrato(em, chequeContrato);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        /// <summary>
        /// Saves the cheque contract, its DocumentoContratoReceber and that contract's
        /// OperacaoRecebimento on the caller's manager and transaction. Parcels are not saved here;
        /// PersistChequeParcela saves one parcel together with its document parcel.
        /// </summary>
        public static void PersistChequeContrato(IEntityManager em, ChequeContratoReceberVO chequeContrato)
        {
            try
            {
                EntityUtils.Persist(em, chequeContrato);
                EntityUtils.Persist(em, chequeContrato.DocumentoContratoReceber);
                EntityUtils.Persist(em, chequeContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves one cheque parcel and then its DocumentoParcelaReceber on the caller's manager. It
        /// opens no transaction, so the caller decides when the writes are committed together with
        /// the contract.
        /// </summary>
        public static void PersistChequeParcela(IEntityManager em, ChequeParcelaReceberVO chequeParcela)
        {
            try
            {
                EntityUtils.Persist(em, chequeParcela);
                EntityUtils.Persist(em, chequeParcela.DocumentoParcelaReceber);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
