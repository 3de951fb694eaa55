/*
 * Computes dashboard figures over receivable installments that have a duplicate record, and
 * creates, saves and deletes duplicate contracts and installments. Each figure method builds a
 * SELECT with the fluent DBQuery builder: it reads the installment table, joins contract,
 * duplicate view, situation, client and, through LEFT JOINs, the client's region and route, then
 * adds fixed filters. It then passes the query through DBInnerJoinResolver.Resolve with the
 * caller's DetachedCriteria, renders it, appends the criteria text after " AND " and runs it as a
 * scalar or single-row select. Each overload without an entity manager opens one for
 * PelnoDexEntity, delegates, and disposes it. The Recebimentos region works on the caller's entity
 * manager and saves or deletes each duplicate together with the document objects it links to, in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using SqlFunction = Veltatec.Data.SqlBuilder.Function;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata
{
    /// <summary>
    /// Stateless static helpers. Every query method builds a statement that already has a WHERE
    /// clause, because the criteria SQL is glued on with " AND ". The criteria must therefore
    /// render to a bare boolean condition, with no leading WHERE or AND.
    /// </summary>
    public static class ContaReceberDuplicataBusiness
    {
        /// <summary>
        /// Returns the average number of days from due date to now, over rows of the
        /// DocumentoParcelaReceberVW view whose due date is before now. For example, two overdue
        /// installments due 10 and 20 days ago give DATEDIFF values of 10 and 20, so the method
        /// returns 15. When no rows match, the database returns NULL and the method returns 0.
        /// </summary>
        public static int GetMediaDiasVencidos(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
            // Unlike the totals below, the source here is the view alone. There are no joins, and
            // there is no situation or Persisted filter in the fixed part of the query.
            DocumentoParcelaReceberVW documentoParcela = new DocumentoParcelaReceberVW();

            DBSelectQuery query = DBQuery.Select()
                .Avg(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()))
                .From(documentoParcela)
                .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now));

            // Resolve receives the installment view as its root object, and the query it returns
            // replaces the one built above. That returned query is the one rendered into SQL.
            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, documentoParcela);

            // The appended " AND " clause depends on the WhereField above. Removing that filter
            // would leave the criteria text without a WHERE clause to attach to.
            String sqlString = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            DataTable data = DataUtils.ExecuteSelectStatement(em, sqlString);
            // An aggregate with no GROUP BY returns exactly one row even when nothing matches, so
            // Rows[0] is present. Its single cell holds DBNull when no installment qualified.
            object media = data.Rows[0][0];
            // The direct cast to int expects the database to return the average as an integer
            // value. A decimal or double result would make this unboxing throw.
            int quantidadeMedia = media == DBNull.Value ? 0 : (int)media;

            return quantidadeMedia;
            }
        }

        /// <summary>
        /// Opens a short-lived entity manager for a single call and disposes it once the overdue
        /// total is returned.
        /// </summary>
        public static decimal GetTotalVencidas(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVencidas(em, criteria);
            }
        }

        /// <summary>
        /// Sums ValorCapitalTotal over installments that are due before now, are in situation
        /// DocumentoSituacaoEnum.Aberto, have Persisted = 1 and have a duplicate row. IsNull(SUM,
        /// 0) turns an empty match into 0 rather than SQL NULL before ExecuteScalar&lt;decimal&gt;
        /// reads it.
        /// </summary>
        public static decimal GetTotalVencidas(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicata = new DuplicataParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            // The contract join matches both the contract Id and the Empresa Id, so installments
            // of another company with the same contract Id never pair up. Region and route are
            // LEFT JOINed, so clients without them still count. No fixed part of the query reads
            // those two tables; only the appended criteria can use them.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(SqlFunction.IsNull,
                       DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0m)))
           .From(documentoParcela)
           .InnerJoin(documento.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
           .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaReceber.Id, duplicata.TableAttribute.Name))
           .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
           .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
           .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
           .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
           .WhereField(() => documentoParcela.DataVencimento, Compare.Less, DBConst.Date(DateTime.Now))
           .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
           .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            // Here the duplicate view is the root object given to Resolve, whereas
            // GetMediaDiasVencidos passes the installment view.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, duplicata);

            // The rendered query already ends in the three fixed filters, and the criteria
            // condition is ANDed after them. With criteria "X", the statement ends "... AND
            // Persisted = 1 AND X".
            String sqlString = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(entityManager, sqlString);
        }

        /// <summary>
        /// Opens and disposes an entity manager around the not-yet-due total.
        /// </summary>
        public static decimal GetTotalAVencer(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalAVencer(em, criteria);
            }
        }

        /// <summary>
        /// Same statement as GetTotalVencidas except that the due-date test is GreaterOrEqual
        /// against the same DBConst.Date(DateTime.Now) value. Overdue and not-yet-due therefore
        /// split the open installments between them. Any row that GetTotalVenceHoje matches with
        /// Equal also satisfies GreaterOrEqual and is counted here as well.
        /// </summary>
        public static decimal GetTotalAVencer(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicata = new DuplicataParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            DBSelectQuery query = DBQuery.Select()
            .Field(DBFunction.Function(SqlFunction.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0m)))            
            .From(documentoParcela)
            .InnerJoin(documento.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
            .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaReceber.Id, duplicata.TableAttribute.Name))
            .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
            .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
            .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
            .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
            .WhereField(() => documentoParcela.DataVencimento, Compare.GreaterOrEqual, DBConst.Date(DateTime.Now))
            .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
            .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            // Resolve again takes the duplicate view as root, which keeps the criteria handling
            // identical to the overdue total.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, duplicata);

            String sqlString = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(entityManager, sqlString);
        }

        /// <summary>
        /// Opens and disposes an entity manager around the due-today total.
        /// </summary>
        public static decimal GetTotalVenceHoje(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalVenceHoje(em, criteria);
            }
        }

        /// <summary>
        /// Same joins and filters as the other totals, with the due date compared for equality to
        /// DBConst.Date(DateTime.Now). Whether a stored value with a time part matches depends on
        /// how DBConst.Date renders that value. The amount it returns is a subset of
        /// GetTotalAVencer, so adding the two counts these installments twice.
        /// </summary>
        public static decimal GetTotalVenceHoje(IEntityManager entityManager, DetachedCriteria criteria)
        {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicata = new DuplicataParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            DBSelectQuery query = DBQuery.Select()
            .Field(DBFunction.Function(SqlFunction.IsNull,
                    DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0m)))                  
            .From(documentoParcela)
            .InnerJoin(documento.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
            .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaReceber.Id, duplicata.TableAttribute.Name))
            .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
            .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
            .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
            .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
            .WhereField(() => documentoParcela.DataVencimento, Compare.Equal, DBConst.Date(DateTime.Now))
            .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
            .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            // The duplicate view is the root object for Resolve, as in the two totals above.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, duplicata);

            String sqlString = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(entityManager, sqlString);
        }

        /// <summary>
        /// Sums ValorCapitalTotal over every persisted installment that has a duplicate row,
        /// whatever its situation or due date; the situation table is not joined. The method
        /// manages its own entity manager and has no overload that accepts one.
        /// </summary>
        public static decimal GetTotal(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicata = new DuplicataParcelaReceberVW();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            // WHERE 0 = 0 is there only to open a WHERE clause. With it, both the following
            // AndWhere and the appended " AND criteria" produce valid SQL even though there is no
            // real first filter.
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(SqlFunction.IsNull,
                       DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorCapitalTotal)), DBConst.Decimal(0m)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaReceber.Id, duplicata.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documento.Cliente.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documento.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0))
                .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, duplicata);

            String sqlString = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, sqlString);
            }
        }

        /// <summary>
        /// Opens and disposes an entity manager around the interest total.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalJuros(em, criteria);
            }
        }

        /// <summary>
        /// Sums dbo.CalcularJuros per installment. The arguments are capital, daily rate, due date,
        /// the current database time, grace days and the company's IsJurosComposto flag. It covers
        /// open, persisted installments with a duplicate row and has no due-date filter, so
        /// installments not yet due also reach the function. The company parameter view is INNER
        /// JOINed on the installment's company, so installments of a company with no parameter row
        /// are left out.
        /// </summary>
        public static decimal GetTotalJuros(IEntityManager entityManager, DetachedCriteria criteria)
        {
            EmpresaParametroVW empresaParametroVW = new EmpresaParametroVW();
            ClienteJurosPersonalizadoVW clienteJurosPersonalizadoVW = new ClienteJurosPersonalizadoVW();
            DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicataParcelaReceberVW = new DuplicataParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            // The rate comes from a raw SQL expression. When the client's custom interest row has
            // Bloqueado = 1, the company TaxaJurosDiaria is used. Otherwise Percentual is used,
            // and COALESCE falls back to the company rate when Percentual is NULL or no custom row
            // exists. Grace days are the client's DiasTolerancia when it is above 0, else
            // CarenciaJurosMulta; DiasTolerancia 0 with CarenciaJurosMulta 5 gives 5. These raw
            // strings name the tables literally, so they must match the names the joins render.
            DBSelectQuery query = DBQuery.Select()
               .Sum(DBFunction.Function("dbo.CalcularJuros", DBField.Field(() => documentoParcelaReceberVO.ValorCapitalTotal), DBField.Field("IIF(VwOpr_ClienteJurosPersonalizado.Bloqueado = 1, VwSys_EmpresaParametro.TaxaJurosDiaria, COALESCE(VwOpr_ClienteJurosPersonalizado.Percentual, VwSys_EmpresaParametro.TaxaJurosDiaria))", false), DBField.Field(() => documentoParcelaReceberVO.DataVencimento), DBFunction.GetDate(), DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false), DBField.Field(() => empresaParametroVW.IsJurosComposto)))
               .From(documentoParcelaReceberVO)
               .InnerJoin(documentoContratoReceberVO.TableAttribute.Name).On(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoParcelaReceberVO.TableAttribute.Name)).And(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
               .InnerJoin(duplicataParcelaReceberVW.TableAttribute.Name, DBField.Field(() => documentoParcelaReceberVO.Id), Compare.Equal, DBField.Field(() => duplicataParcelaReceberVW.DocumentoParcelaReceber.Id, duplicataParcelaReceberVW.TableAttribute.Name))
               .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.Situacao.Id, documentoParcelaReceberVO.TableAttribute.Name))
               .InnerJoin(empresaParametroVW.TableAttribute.Name, DBField.Field(() => empresaParametroVW.Empresa), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
               .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, cliente.TableAttribute.Name))
               .LeftJoin(clienteJurosPersonalizadoVW.TableAttribute.Name, DBField.Field(() => clienteJurosPersonalizadoVW.Cliente.Id, clienteJurosPersonalizadoVW.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Id, cliente.TableAttribute.Name))
               .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
               .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
               .Where(DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
               .AndWhere(() => documentoParcelaReceberVO.Persisted, Compare.Equal, DBConst.Int32(1));

            // The duplicate view is the root for Resolve. The SUM here has no IsNull wrapper, so
            // with no matching rows the statement yields SQL NULL rather than 0.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, duplicataParcelaReceberVW);

            String sqlString = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(entityManager, sqlString);
        }

        /// <summary>
        /// Opens and disposes an entity manager around the penalty total.
        /// </summary>
        public static decimal GetTotalMulta(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalMulta(em, criteria);
            }
        }

        /// <summary>
        /// Sums dbo.CalcularMulta per open, persisted installment that has a duplicate row. The
        /// arguments are capital, the company's TaxaMulta, due date, the current database time and
        /// the same grace-day expression as the interest total. The client's custom interest view
        /// is not joined here, so the penalty rate always comes from the company parameters.
        /// </summary>
        public static decimal GetTotalMulta(IEntityManager entityManager, DetachedCriteria criteria)
        {
            EmpresaParametroVW empresaParametroVW = new EmpresaParametroVW();
            ClienteJurosPersonalizadoVW clienteJurosPersonalizado = new ClienteJurosPersonalizadoVW();
            DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicataParcelaReceberVW = new DuplicataParcelaReceberVW();
            DocumentoSituacaoVO documentoSituacao = new DocumentoSituacaoVO();
            ClienteVO cliente = new ClienteVO();
            ClienteRegiaoVO regiao = new ClienteRegiaoVO();
            ClienteRotaVO rota = new ClienteRotaVO();

            // The raw grace-day expression refers to TbCad_Cliente and VwSys_EmpresaParametro by
            // name. The client and company parameter joins below must therefore stay in the query
            // for this select to resolve.
            DBSelectQuery query = DBQuery.Select()
                .Sum(DBFunction.Function("dbo.CalcularMulta", DBField.Field(() => documentoParcelaReceberVO.ValorCapitalTotal), DBField.Field(() => empresaParametroVW.TaxaMulta), DBField.Field(() => documentoParcelaReceberVO.DataVencimento), DBFunction.GetDate(), DBField.Field("IIF(TbCad_Cliente.DiasTolerancia > 0, TbCad_Cliente.DiasTolerancia, VwSys_EmpresaParametro.CarenciaJurosMulta)", false)))
                .From(documentoParcelaReceberVO)
                .InnerJoin(documentoContratoReceberVO.TableAttribute.Name).On(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Id, documentoParcelaReceberVO.TableAttribute.Name)).And(DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.DocumentoContratoReceber.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(duplicataParcelaReceberVW.TableAttribute.Name, DBField.Field(() => documentoParcelaReceberVO.Id), Compare.Equal, DBField.Field(() => duplicataParcelaReceberVW.DocumentoParcelaReceber.Id, duplicataParcelaReceberVW.TableAttribute.Name))
                .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.Situacao.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(empresaParametroVW.TableAttribute.Name, DBField.Field(() => empresaParametroVW.Empresa), Compare.Equal, DBField.Field(() => documentoParcelaReceberVO.Empresa.Id, documentoParcelaReceberVO.TableAttribute.Name))
                .InnerJoin(cliente.TableAttribute.Name, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, documentoContratoReceberVO.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoContratoReceberVO.Cliente.Id, cliente.TableAttribute.Name))
                .LeftJoin(regiao.TableAttribute.Name, DBField.Field(() => cliente.Regiao.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Regiao.Id, regiao.TableAttribute.Name))
                .LeftJoin(rota.TableAttribute.Name, DBField.Field(() => cliente.Rota.Id, cliente.TableAttribute.Name), Compare.Equal, DBField.Field(() => cliente.Rota.Id, rota.TableAttribute.Name))
                .Where(DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                .AndWhere(() => documentoParcelaReceberVO.Persisted, Compare.Equal, DBConst.Int32(1));

            // The duplicate view is the root for Resolve. As in the interest total, the SUM is not
            // wrapped in IsNull.
            query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, duplicataParcelaReceberVW);

            String sqlString = query.ToSQLString(entityManager.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(entityManager, sqlString);
        }

        /// <summary>
        /// Wraps each given installment in a new, unsaved DuplicataParcelaReceberVO that references
        /// it, keeping the input order. An empty list gives an empty list, and a null list throws
        /// on the foreach. Nothing is saved here; PersistDuplicataParcela saves the results.
        /// </summary>
        public static List<DuplicataParcelaReceberVO> GerarDuplicataParcelas(List<DocumentoParcelaReceberVO> documentoParcelas)
        {
            List<DuplicataParcelaReceberVO> duplicataParcelas = new List<DuplicataParcelaReceberVO>();
            foreach (DocumentoParcelaReceberVO documentoParcela in documentoParcelas)
            {
                DuplicataParcelaReceberVO duplicataParcela = new DuplicataParcelaReceberVO();
                duplicataParcela.DocumentoParcelaReceber = documentoParcela;

                duplicataParcelas.Add(duplicataParcela);
            }

            return duplicataParcelas;
        }

        public static decimal GetTotalRecebido(DetachedCriteria criteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
            DocumentoContratoReceberVO documento = new DocumentoContratoReceberVO();
            DocumentoParcelaReceberVO documentoParcela = new DocumentoParcelaReceberVO();
            DuplicataParcelaReceberVW duplicata = new DuplicataParcelaReceberVW();

            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(SqlFunction.IsNull,
                       DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => documentoParcela.ValorLiquidado)), DBConst.Decimal(0m)))
                .From(documentoParcela)
                .InnerJoin(documento.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Id, documentoParcela.TableAttribute.Name)).And(DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documento.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoReceber.Empresa.Id, documentoParcela.TableAttribute.Name))
                .InnerJoin(duplicata.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => duplicata.DocumentoParcelaReceber.Id, duplicata.TableAttribute.Name))
                .Where(DBConst.Int32(0), Compare.Equal, DBConst.Int32(0))
                .AndWhere(() => documentoParcela.Persisted, Compare.Equal, DBConst.Int32(1));

            query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, duplicata);

            String sqlString = query.ToSQLString(em.DatabaseSqlBuilder(), false) + String.Format(" AND {0}", criteria.ToSqlString());

            return DataUtils.ExecuteScalar<decimal>(em, sqlString);
            }
        }

        #region Recebimentos

        /// <summary>
        /// Deletes a duplicate contract and everything under it through the caller's entity
        /// manager; no manager is created here. For each loaded installment it deletes the
        /// duplicate row first, then its document installment, then that installment's
        /// RegistradoraMovimentacaoDocumento. The contract level follows the same pattern:
        /// duplicate contract, its document contract, then the OperacaoRecebimento. The catch
        /// rethrows unchanged, so failures reach the caller as is.
        /// </summary>
        public static void ExcluirDuplicataContrato(IEntityManager em, DuplicataContratoReceberVO duplicataContrato)
        {
            try
            {
                // Installments are looked up by the contract's Id and Empresa Id, not taken from
                // the object passed in. Deletion therefore covers what is stored, even when the
                // in-memory contract holds no installment list.
                IList<DuplicataParcelaReceberVO> parcelas = GetDuplicataContratoParcelas(em, duplicataContrato);

                foreach (DuplicataParcelaReceberVO duplicataParcela in parcelas)
                {
                    em.Delete(duplicataParcela);
                    em.Delete(duplicataParcela.DocumentoParcelaReceber);
                    em.Delete(duplicataParcela.DocumentoParcelaReceber.RegistradoraMovimentacaoDocumento);
                }

                em.Delete(duplicataContrato);
                em.Delete(duplicataContrato.DocumentoContratoReceber);
                em.Delete(duplicataContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch { throw; }
        }

        /// <summary>
        /// Loads every duplicate installment whose document installment belongs to the given
        /// contract, matching both the contract Id and its Empresa Id. The expression list names
        /// the columns to fetch: the duplicate itself plus the installment's generating operation,
        /// capital, emission date and time, situation, and financial record keys.
        /// </summary>
        public static IList<DuplicataParcelaReceberVO> GetDuplicataContratoParcelas(IEntityManager em, DuplicataContratoReceberVO recebimento)
        {
            DuplicataParcelaReceberVO duplicataParcelaVO = new DuplicataParcelaReceberVO();

            IList<DuplicataParcelaReceberVO> parcelas = em.GetAllList<DuplicataParcelaReceberVO>(duplicataParcelaVO,

                ExpressionList.New(
                () => duplicataParcelaVO,
                () => duplicataParcelaVO.DocumentoParcelaReceber.OperacaoGeradora,
                () => duplicataParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal,
                () => duplicataParcelaVO.DocumentoParcelaReceber.DataEmissao,
                () => duplicataParcelaVO.DocumentoParcelaReceber.HoraEmissao,
                () => duplicataParcelaVO.DocumentoParcelaReceber.Situacao,
                () => duplicataParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Id,
                () => duplicataParcelaVO.DocumentoParcelaReceber.RegistroFinanceiro.Empresa.Id),

               ComparissonList.New(
                () => duplicataParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Id == recebimento.DocumentoContratoReceber.Id,
               () => duplicataParcelaVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == recebimento.DocumentoContratoReceber.Empresa.Id));

            return parcelas;
        }

        /// <summary>
        /// Saves the duplicate contract, then its document contract, then the OperacaoRecebimento,
        /// in the same order used by ExcluirDuplicataContrato. Installments are not saved here;
        /// each goes through PersistDuplicataParcela.
        /// </summary>
        public static void PersistDuplicataContrato(IEntityManager em, DuplicataContratoReceberVO duplicataContrato)
        {
            try
            {
                em.Persist(duplicataContrato);
                em.Persist(duplicataContrato.DocumentoContratoReceber);
                em.Persist(duplicataContrato.DocumentoContratoReceber.OperacaoRecebimento);
            }
            catch { throw; }
        }

        /// <summary>
        /// Realiza persistencia de duplicata parcela
        /// </summary>
        /// <param name="em">Gerenciador de entidades que realizara tal operacao</param>
        /// <param name="duplicataParcela">Parcela de duplicata a ser persistido no banco</param>
        public static void PersistDuplicataParcela(IEntityManager em, DuplicataParcelaReceberVO duplicataParcela)
        {
            // Saves the duplicate row before its document installment. The installment's
            // RegistradoraMovimentacaoDocumento is not saved here, although
            // ExcluirDuplicataContrato deletes it along with the installment.
            try
            {
                em.Persist(duplicataParcela);
                em.Persist(duplicataParcela.DocumentoParcelaReceber);
            }
            catch { throw; }
        }

        #endregion Recebimentos
    }
}
