/*
 * Builds and reads the daily LMC records of a fuel produto: one PostoCombustivelLmcVO header per
 * empresa, produto and day, one PostoCombustivelLmcTanqueVO per tanque holding that produto, and
 * one PostoCombustivelLmcBicoVO per bico linked to each tanque. InserirLmcPeriodo walks the days,
 * InserirLmcData finds the distinct produtos of the empresa's tanques, and InserirLmc deletes that
 * day's rows and rebuilds them. Each tanque row takes its opening from the latest earlier closing,
 * its inflow from confirmed supplier invoices, and its outflow from bico sales computed from
 * Abastecimento counter readings. The GetTotal* methods sum stored tanque columns for reports. No
 * state is kept between calls: every method works through the IEntityManager it is given.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.PostoCombustivel;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Preferencias.Empresa.Operacoes.PostoCombustivel;
namespace PelnoDex.Business.Operacoes.PostoCombustivel
{
    /// <summary>
    /// Stateless static helpers. Every query and save goes through the IEntityManager argument, so
    /// the caller decides which connection or session the reads and the deletes of InserirLmc
    /// share.
    /// </summary>
    public static class PostoCombustivelBusiness
    {
        /// <summary>
        /// Returns the EstoqueFechamento of the most recent LmcTanque row for the same empresa,
        /// tanque and produto whose header date is strictly earlier than this LMC's DataInclusao,
        /// or 0 when there is none. InserirLmc uses it as the new EstoqueAbertura, which chains
        /// each day's opening to the last recorded closing. Because the comparison is strict, a row
        /// of the same date never feeds its own opening.
        /// </summary>
        public static Decimal GetUltimoFechamentoLmcTanque(IEntityManager em, PostoCombustivelLmcVO postoCombustivelLmc, PostoCombustivelTanqueVO postoCombustivelTanque)
        {
            // This instance is never saved. It only gives the lambdas a target, so the framework
            // can turn the property paths into columns and joins.
            PostoCombustivelLmcTanqueVO combustivelLmcTanqueVo = new PostoCombustivelLmcTanqueVO();
            // Only EstoqueFechamento is selected. Rows are ordered by header DataInclusao
            // descending, with offset 0 and a limit of 1, so days that were skipped do not matter.
            // For example, with rows on the 3rd and the 5th and an LMC for the 6th, the 5th's
            // closing is returned.
            PostoCombustivelLmcTanqueVO ultimoLmcTanque = em.Query((IManagedEntity)combustivelLmcTanqueVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>)ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>)(() => combustivelLmcTanqueVo.EstoqueFechamento))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcTanqueVo.PostoCombustivelLmc.Empresa.Id == postoCombustivelLmc.Empresa.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcTanqueVo.Tanque.Id == postoCombustivelTanque.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcTanqueVo.PostoCombustivelLmc.DataInclusao < postoCombustivelLmc.DataInclusao), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcTanqueVo.PostoCombustivelLmc.Produto.Id == postoCombustivelLmc.Produto.Id)), (OrderBy) OrderByDesc.New((System.Linq.Expressions.Expression<Func<Object>>)(() => combustivelLmcTanqueVo.PostoCombustivelLmc.DataInclusao)), 0, 1).ToArray<PostoCombustivelLmcTanqueVO>().FirstOrDefault<PostoCombustivelLmcTanqueVO>();
            // There is no earlier row for this tanque and produto, as for the first LMC ever made,
            // so the opening starts at zero.
            if ((object)ultimoLmcTanque == null)
                return 0M;
            return ultimoLmcTanque.EstoqueFechamento;
        }

        /// <summary>
        /// Returns the LeituraFechamento of the most recent LmcBico row for this bico whose parent
        /// LmcTanque matches the same empresa, produto and tanque and has an earlier header date,
        /// or 0 when there is none. InserirLmc stores it as LeituraAbertura. A row recorded for the
        /// same bico under a different tanque does not match the tanque criterion, so it is not
        /// picked up.
        /// </summary>
        public static Decimal GetUltimoFechamentoBico(IEntityManager em, PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque, PostoCombustivelBombaBicoVO postoCombustivelBombaBico)
        {
            PostoCombustivelLmcBicoVO combustivelLmcBicoVo = new PostoCombustivelLmcBicoVO();
            // All criteria reach through PostoCombustivelLmcTanque to its header. The newest
            // earlier date wins through the descending order and the single-row limit, the same as
            // in GetUltimoFechamentoLmcTanque.
            PostoCombustivelLmcBicoVO ultimoLmcBico = em.Query((IManagedEntity)combustivelLmcBicoVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>)ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>)(() => combustivelLmcBicoVo.LeituraFechamento))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcBicoVo.PostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id == postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcBicoVo.PostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id == postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcBicoVo.PostoCombustivelLmcTanque.Tanque.Id == postoCombustivelLmcTanque.Tanque.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcBicoVo.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao < postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), (System.Linq.Expressions.Expression<Func<bool>>)(() => combustivelLmcBicoVo.Bico.Id == postoCombustivelBombaBico.Id)), (OrderBy) OrderByDesc.New((System.Linq.Expressions.Expression<Func<Object>>)(() => combustivelLmcBicoVo.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao)), 0, 1).ToArray<PostoCombustivelLmcBicoVO>().FirstOrDefault<PostoCombustivelLmcBicoVO>();
            // No earlier reading for this bico and tanque, so the reading starts at zero.
            if ((object)ultimoLmcBico == null)
                return 0M;
            return ultimoLmcBico.LeituraFechamento;
        }

        /// <summary>
        /// Sums Quantidade from the distribution view rows of this tanque. Rows are kept only when
        /// their supplier invoice has DataLancamento equal to the LMC date, Estado Gerada and
        /// IsEstoqueConfirmado true. ISNULL(SUM(...), 0) makes a day with no qualifying invoice
        /// return 0 rather than null. The result becomes the tanque row's Entrada.
        /// </summary>
        public static Decimal GetEntradaTanque(IEntityManager em, PostoCombustivelLmcVO postoCombustivelLmc, PostoCombustivelTanqueVO postoCombustivelTanque)
        {
            // These three instances only supply table names and column expressions for the SQL
            // builder. None of them is loaded or saved.
            PostoCombustivelDistribuicaoLancamentoVW distribuicaoLancamentoVw = new PostoCombustivelDistribuicaoLancamentoVW();
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            // The first join links each view row to its invoice item by item Id and by the invoice
            // key: Numero, Serie, Modelo, Pessoa and Empresa. The second join links it to the
            // invoice header by the same five key fields. Every right-hand column is qualified
            // with the view's table name, so both sides of each comparison read the view's own
            // columns. The WHERE part then filters on tanque Id, the launch date as a date
            // constant, the Gerada state and the stock-confirmed flag.
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => distribuicaoLancamentoVw.Quantidade), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) distribuicaoLancamentoVw)
                .InnerJoin(((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name)
                .On((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.Id), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id), ((ManagedEntity) notaFiscalFornecedorItem).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .InnerJoin(((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name)
                .On((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Numero), ((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Numero), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Serie), ((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Serie), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Modelo.Id), ((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Modelo.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Pessoa.Id), ((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Pessoa.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .And((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Empresa.Id), ((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name), Compare.Equal, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Empresa.Id), ((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name))
                .WhereField(((ManagedEntity) distribuicaoLancamentoVw).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => distribuicaoLancamentoVw.PostoCombustivelTanque.Id), Compare.Equal, (DBClause) DBConst.Int32(postoCombustivelTanque.Id))
                .AndWhere(((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.DataLancamento), Compare.Equal, (DBClause) DBConst.Date(postoCombustivelLmc.DataInclusao))
                .AndWhere(((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.Estado), Compare.Equal, (DBClause) DBConst.Int32(NotaFiscalFornecedorEstado.Gerada))
                .AndWhere(((ManagedEntity) notaFiscalFornecedor).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => notaFiscalFornecedor.IsEstoqueConfirmado), Compare.Equal, (DBClause) DBConst.Int32(true));
            // The SQL text is generated for the database dialect the entity manager reports. The
            // single scalar is then read as a Decimal.
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Outflow of a tanque for the LMC day. It loads the Ids of all bicos linked to the tanque
        /// and adds up GetVendaLmcBico for each one, using the LMC's empresa and DataInclusao. A
        /// tanque with no bicos yields 0 through LINQ Sum. Each bico costs three further queries.
        /// </summary>
        public static Decimal GetSaidaTanque(IEntityManager em, PostoCombustivelLmcVO postoCombustivelLmc, PostoCombustivelTanqueVO postoCombustivelTanque)
        {
            PostoCombustivelBombaBicoVO combustivelBombaBicoVo = new PostoCombustivelBombaBicoVO();
            // GetAll returns IManagedEntity, so each entity is cast back to
            // PostoCombustivelBombaBicoVO. Only Id is loaded, and Id is the only bico field the
            // sale queries read.
            return new List<IManagedEntity>(em.GetAll((IManagedEntity)combustivelBombaBicoVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => combustivelBombaBicoVo.Id))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => combustivelBombaBicoVo.Tanque.Id == postoCombustivelTanque.Id)))).Sum<IManagedEntity>((System.Func<IManagedEntity,Decimal>) (entity => GetVendaLmcBico(em, postoCombustivelLmc.Empresa, (PostoCombustivelBombaBicoVO) entity, postoCombustivelLmc.DataInclusao)));
        }

        /// <summary>
        /// Sums the volume of this nozzle's test dispensings (Estado Afericao) on the book's date.
        /// </summary>
        public static Decimal GetAfericaoLmcBico(IEntityManager em, PostoCombustivelLmcVO postoCombustivelLmc, PostoCombustivelBombaBicoVO postoCombustivelBombaBico)
        {
            // Fetches only VolumeTotal of the matching Abastecimento rows and adds them in memory
            // with LINQ, so no match gives 0. The date criterion compares DataHora directly with
            // DataInclusao.Date. GetSomaAfericoes, by contrast, filters the same state over the
            // range from data to GetLastMoment(data).
            AbastecimentoVO abastecimentoVo = new AbastecimentoVO();
            return em.Query((IManagedEntity)abastecimentoVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>)ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>)(() => abastecimentoVo.VolumeTotal))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>)(() => abastecimentoVo.Bico.Id == postoCombustivelBombaBico.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => abastecimentoVo.Empresa.Id == postoCombustivelLmc.Empresa.Id), (System.Linq.Expressions.Expression<Func<bool>>)(() => abastecimentoVo.DataHora == postoCombustivelLmc.DataInclusao.Date), (System.Linq.Expressions.Expression<Func<bool>>)(() => abastecimentoVo.Estado == AbastecimentoEstadoEnum.Afericao))).ToArray<AbastecimentoVO>().Sum<AbastecimentoVO>((Func<AbastecimentoVO, Decimal>) (x => x.VolumeTotal));
        }

        /// <summary>
        /// Sums EstoqueAbertura over every LmcTanque row of the empresa and produto whose header
        /// date equals dataInicial. The result is the opening stock of the first day of the period,
        /// across all tanques. For example, two tanques opening at 1000 and 500 on that day give
        /// 1500. If no LMC exists for that day, the result is 0.
        /// </summary>
        public static Decimal GetTotalEstoqueAbertura(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            // DBConst.Date turns the date into a date constant for an equality test, so only
            // headers stored on exactly that day match. InserirLmc always stores DataInclusao as a
            // date.
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.EstoqueAbertura), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.Equal, (DBClause) DBConst.Date(dataInicial));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums EstoqueEscritural, the opening plus inflow minus outflow, over the LmcTanque rows
        /// of the empresa and produto on dataFinal. This is the book stock at the end of the
        /// period's last day. A missing LMC on dataFinal gives 0.
        /// </summary>
        public static Decimal GetTotalEstoqueEscritural(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.EstoqueEscritural), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.Equal, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums EstoqueFechamento on dataFinal in the same way, giving the period's closing stock.
        /// Rows as written by InserirLmc carry a closing equal to EstoqueEscritural, so on such
        /// rows both totals agree.
        /// </summary>
        public static Decimal GetTotalEstoqueFechamento(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.EstoqueFechamento), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.Equal, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums Saida over every LmcTanque row of the empresa and produto with header dates from
        /// dataInicial through dataFinal, both ends included. For example, days with totals of 100,
        /// 120 and 80 give 300. ISNULL makes an empty range return 0.
        /// </summary>
        public static Decimal GetTotalSaida(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.Saida), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.GreaterEqual, (DBClause) DBConst.Date(dataInicial))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.LessEqual, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums Entrada over the same inclusive date range and filters as GetTotalSaida. These are
        /// the stored daily inflows taken from confirmed supplier invoices at build time.
        /// </summary>
        public static Decimal GetTotalEntrada(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.Entrada), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.GreaterEqual, (DBClause) DBConst.Date(dataInicial))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.LessEqual, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums Perca over the inclusive date range. InserirLmc writes Perca as 0, so rows left
        /// exactly as it saved them add nothing to this total.
        /// </summary>
        public static Decimal GetTotalPerca(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.Perca), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.GreaterEqual, (DBClause) DBConst.Date(dataInicial))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.LessEqual, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums Ganho over the inclusive date range. Like Perca, InserirLmc saves Ganho as 0.
        /// </summary>
        public static Decimal GetTotalGanho(IEntityManager em, EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal)
        {
            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBAggregate.Aggregate(AggregateFunction.SUM, (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.Ganho), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) postoCombustivelLmcTanque)
                .WhereField(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id), Compare.Equal, (DBClause) DBConst.Int32(produto.Id))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.GreaterEqual, (DBClause) DBConst.Date(dataInicial))
                .AndWhere(((ManagedEntity) postoCombustivelLmcTanque).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao), Compare.LessEqual, (DBClause) DBConst.Date(dataFinal));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sale of one bico on one day: the last counter reading of the day, minus the reading
        /// before the first dispensing, minus the day's test volumes. For example, a first
        /// dispensing with Encerrante 10050 and VolumeTotal 50 gives 10000, a last Encerrante of
        /// 10500 and Afericao volumes of 20 give 10500 − 10000 − 20 = 480. A day with no
        /// Abastecimento rows makes all three parts 0.
        /// </summary>
        public static Decimal GetVendaLmcBico(IEntityManager em, EmpresaVO empresa, PostoCombustivelBombaBicoVO bico, DateTime data)
        {
            // The three lookups are independent queries over the same bico, empresa and day range,
            // so their order does not change the result.
            Decimal primeiroEncerrante = GetAbastecimentoPrimeiroEncerrante(em, empresa, bico, data);
            Decimal ultimoEncerrante = GetAbastecimentoUltimoEncerrante(em, empresa, bico, data);
            Decimal somaAfericoes = GetSomaAfericoes(em, empresa, bico, data);
            return ultimoEncerrante - primeiroEncerrante - somaAfericoes;
        }

        /// <summary>
        /// Returns Encerrante minus VolumeTotal of the earliest Abastecimento of the bico in the
        /// window from data to GetLastMoment(data). That is the counter value just before the day's
        /// first dispensing. Callers pass a date at midnight, so the window covers the whole day.
        /// </summary>
        public static Decimal GetAbastecimentoPrimeiroEncerrante(IEntityManager em, EmpresaVO empresa, PostoCombustivelBombaBicoVO bico, DateTime data)
        {
            AbastecimentoVO abastecimentoVo = new AbastecimentoVO();
            // TopN(1) with ascending DataHora picks the first dispensing. ISNULL covers a null
            // difference on that row, for example a null volume, by returning 0 for the column.
            DBSelectQuery select = DBQuery.Select().TopN(1).Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBCalc.Minus((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Encerrante), (string) null), (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.VolumeTotal), (string) null)),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) abastecimentoVo)
                .WhereField(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Bico.Id), Compare.Equal, (DBClause) DBConst.Int32(bico.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.GreaterEqual, (DBClause) DBConst.DateTime(data))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.LessEqual, (DBClause) DBConst.DateTime(DateTimeUtils.GetLastMoment(data)))
                .OrderBy((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Returns Encerrante of the latest Abastecimento of the bico in the same day window. The
        /// descending DataHora order with TopN(1) picks it, so this is the counter value after the
        /// day's last dispensing.
        /// </summary>
        public static Decimal GetAbastecimentoUltimoEncerrante(IEntityManager em, EmpresaVO empresa, PostoCombustivelBombaBicoVO bico, DateTime data)
        {
            AbastecimentoVO abastecimentoVo = new AbastecimentoVO();
            // Unlike the first reading, no volume is subtracted: the latest counter value already
            // includes its own dispensing.
            DBSelectQuery select = DBQuery.Select().TopN(1).Field((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Encerrante), (string) null),
                (DBClause) DBConst.Decimal(0.0M)
            })).From((IManagedEntity) abastecimentoVo)
                .WhereField(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Bico.Id), Compare.Equal, (DBClause) DBConst.Int32(bico.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.GreaterEqual, (DBClause) DBConst.DateTime(data))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.LessEqual, (DBClause) DBConst.DateTime(DateTimeUtils.GetLastMoment(data)))
                .OrderBy((DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), (string) null), Order.Desc);
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Sums the VolumeTotal of this bico's Abastecimento rows in the day window whose Estado is
        /// Afericao. GetVendaLmcBico subtracts this amount from the counter difference.
        /// </summary>
        public static Decimal GetSomaAfericoes(IEntityManager em, EmpresaVO empresa, PostoCombustivelBombaBicoVO bico, DateTime data)
        {
            AbastecimentoVO abastecimentoVo = new AbastecimentoVO();
            // ISNULL wraps each VolumeTotal inside the SUM, so a row with a null volume counts as
            // 0 instead of being skipped.
            DBSelectQuery select = DBQuery.Select().Field((DBClause) DBAggregate.Sum((DBClause) DBFunction.Function(Function.IsNull, new DBClause[2]
            {
                (DBClause) DBField.Field((System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.VolumeTotal), (string) null),
                (DBClause) DBConst.Decimal(0.0M)
            }))).From((IManagedEntity) abastecimentoVo)
                .WhereField(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Bico.Id), Compare.Equal, (DBClause) DBConst.Int32(bico.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Empresa.Id), Compare.Equal, (DBClause) DBConst.Int32(empresa.Id))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.GreaterEqual, (DBClause) DBConst.DateTime(data))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.DataHora), Compare.LessEqual, (DBClause) DBConst.DateTime(DateTimeUtils.GetLastMoment(data)))
                .AndWhere(((ManagedEntity) abastecimentoVo).TableAttribute.Name, (System.Linq.Expressions.Expression<Func<object>>) (() => abastecimentoVo.Estado), Compare.Equal, (DBClause) DBConst.Int32(AbastecimentoEstadoEnum.Afericao));
            return DataUtils.ExecuteScalar<Decimal>(em, select.ToSQLString(DBDatabaseExtension.DatabaseSqlBuilder(em), false));
        }

        /// <summary>
        /// Rebuilds the LMC of one produto and date for empresaLogada and returns the new header.
        /// The value passed as postoCombustivelLmc is replaced before it is read. The method throws
        /// when the produto has no tanques, or when the blocking preference is on and the previous
        /// day is missing. It deletes that date's bico, tanque and header rows, then saves a new
        /// header, one tanque row per tanque and one bico row per bico of each tanque. Calling it
        /// twice for the same day replaces the rows instead of duplicating them.
        /// </summary>
        public static PostoCombustivelLmcVO InserirLmc(IEntityManager em, EmpresaVO empresaLogada, PostoCombustivelLmcVO postoCombustivelLmc, ProdutoVO produto, DateTime dataInclusao)
        {
            try
            {
                PostoCombustivelTanqueVO postoCombustivelTanqueVo = new PostoCombustivelTanqueVO();
                // Loads only the Ids of the empresa's tanques for this produto. Ids are all that
                // the later queries and the child rows need.
                List<PostoCombustivelTanqueVO> list = new List<PostoCombustivelTanqueVO>(em.GetAllList<PostoCombustivelTanqueVO>(postoCombustivelTanqueVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelTanqueVo.Id))), EntityUtils.GetCriteria(new System.Linq.Expressions.Expression<Func<bool>>[2]
                {
                    (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelTanqueVo.Empresa.Id == empresaLogada.Id),
                    (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelTanqueVo.Produto.Id == produto.Id)
                })));
                // Nothing can be built without a tanque, so the call stops here before anything is
                // deleted.
                if (list.Count < 1)
                    throw new Exception("O produto não possui tanques vinculados");
                // Blocks a gap only when there is already some LMC earlier than this date and none
                // exactly one day before. For example, with LMCs up to the 1st, building the 3rd
                // throws, while building the 2nd passes. The very first LMC of a produto always
                // passes, because no earlier LMC exists. The check runs before the deletes, so a
                // refusal leaves the existing rows untouched.
                if (PreferenciaEmpresaPostoCombustivelBusiness.IsBloquearIntercalarDiasLmc(em, empresaLogada) && ExisteLmcAnterior(em, empresaLogada, produto, dataInclusao, 0.0) && !ExisteLmcAnterior(em, empresaLogada, produto, dataInclusao, -1.0))
                    throw new Exception("O LMC do dia anterior não está completo");
                PostoCombustivelLmcBicoVO newPostoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
                // Deletion runs from LmcBico to LmcTanque to the header, the reverse of the
                // references the criteria navigate. Each delete therefore happens before the rows
                // it points to are removed. All three deletes match the date part of dataInclusao.
                DeleteCommand.Delete(em, (IManagedEntity)newPostoCombustivelLmcBico).Where(DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id == empresaLogada.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id == produto.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao == dataInclusao.Date))).Execute();
                PostoCombustivelLmcTanqueVO newPostoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
                DeleteCommand.Delete(em, (IManagedEntity)newPostoCombustivelLmcTanque).Where(DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id == empresaLogada.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id == produto.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => newPostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao == dataInclusao.Date))).Execute();
                PostoCombustivelLmcVO postoCombustivelLmcVo = new PostoCombustivelLmcVO();
                DeleteCommand.Delete(em, (IManagedEntity)postoCombustivelLmcVo).Where(DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Empresa.Id == empresaLogada.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Produto.Id == produto.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.DataInclusao == dataInclusao.Date))).Execute();
                // The header stores only the date part, the same value the later equality and
                // "earlier than" queries compare against.
                postoCombustivelLmc =
                    new PostoCombustivelLmcVO()
                    {
                        Produto = produto,
                        DataInclusao = dataInclusao.Date,
                        Empresa = empresaLogada
                    };
                // The header is saved before any tanque row that references it.
                em.Save((IManagedEntity)postoCombustivelLmc);
                // Tanques are processed one at a time. For each tanque, its row is saved before
                // its bicos are queried and written.
                foreach (PostoCombustivelTanqueVO postoCombustivelTanque in list)
                {
                    // The variable that held the delete template is reused for each new tanque
                    // row. Bico rows created in the inner loop point at whichever instance it
                    // holds at that moment.
                    newPostoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
                    newPostoCombustivelLmcTanque.PostoCombustivelLmc = postoCombustivelLmc;
                    newPostoCombustivelLmcTanque.Tanque = postoCombustivelTanque;
                    // The opening is the latest earlier closing for this tanque, or 0. This day's
                    // old rows were already deleted, and the strict date test would exclude them
                    // anyway.
                    newPostoCombustivelLmcTanque.EstoqueAbertura = GetUltimoFechamentoLmcTanque(em, postoCombustivelLmc, postoCombustivelTanque);
                    newPostoCombustivelLmcTanque.Entrada = GetEntradaTanque(em, postoCombustivelLmc, postoCombustivelTanque);
                    newPostoCombustivelLmcTanque.Saida = GetSaidaTanque(em, postoCombustivelLmc, postoCombustivelTanque);
                    // Book stock is the opening plus inflow minus outflow. For example, 5000 +
                    // 2000 − 1200 = 5800.
                    newPostoCombustivelLmcTanque.EstoqueEscritural = newPostoCombustivelLmcTanque.EstoqueAbertura + newPostoCombustivelLmcTanque.Entrada - newPostoCombustivelLmcTanque.Saida;
                    // Closing is set to the book stock, and loss, gain and dipstick measurement
                    // start at zero. A newly built day therefore shows no difference between the
                    // book stock and the closing.
                    newPostoCombustivelLmcTanque.EstoqueFechamento = newPostoCombustivelLmcTanque.EstoqueEscritural;
                    newPostoCombustivelLmcTanque.Perca = 0.0M;
                    newPostoCombustivelLmcTanque.Ganho = 0.0M;
                    newPostoCombustivelLmcTanque.MedicaoRegua = 0.0M;
                    // Saved before the bico rows, because each bico row references it and
                    // GetUltimoFechamentoBico reads its header and tanque.
                    em.Save((IManagedEntity)newPostoCombustivelLmcTanque);
                    PostoCombustivelBombaBicoVO postoCombustivelBombaBicoVo = new PostoCombustivelBombaBicoVO();
                    // Ids of the bicos linked to this tanque. These are the same bicos that
                    // GetSaidaTanque summed for the tanque's Saida.
                    List<PostoCombustivelBombaBicoVO> postoCombustivelBombaBicoList = new List<PostoCombustivelBombaBicoVO>(em.GetAllList<PostoCombustivelBombaBicoVO>(postoCombustivelBombaBicoVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelBombaBicoVo.Id))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelBombaBicoVo.Tanque.Id == postoCombustivelTanque.Id))));
                    foreach (PostoCombustivelBombaBicoVO bico in postoCombustivelBombaBicoList)
                    {
                        // The variable that held the bico delete template is reused here for each
                        // new row.
                        newPostoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
                        newPostoCombustivelLmcBico.PostoCombustivelLmcTanque = newPostoCombustivelLmcTanque;
                        newPostoCombustivelLmcBico.Bico = bico;
                        // The opening reading continues from the bico's latest earlier closing
                        // under this tanque, or 0.
                        newPostoCombustivelLmcBico.LeituraAbertura = GetUltimoFechamentoBico(em, newPostoCombustivelLmcTanque, bico);
                        // Venda repeats, for this bico alone, the same calculation that fed the
                        // tanque's Saida.
                        newPostoCombustivelLmcBico.Venda = GetVendaLmcBico(em, postoCombustivelLmc.Empresa, bico, postoCombustivelLmc.DataInclusao);
                        // Afericao is the day's test volume from GetAfericaoLmcBico, stored
                        // separately from Venda.
                        newPostoCombustivelLmcBico.Afericao = GetAfericaoLmcBico(em, postoCombustivelLmc, bico);
                        newPostoCombustivelLmcBico.NumeroIntervencao = 0.0;
                        // The closing reading is the opening plus sales plus tests. For example,
                        // 10000 + 480 + 20 = 10500. When the opening equals the first counter
                        // reading of the day, this matches the day's last Encerrante.
                        newPostoCombustivelLmcBico.LeituraFechamento = newPostoCombustivelLmcBico.LeituraAbertura + newPostoCombustivelLmcBico.Venda + newPostoCombustivelLmcBico.Afericao;
                        em.Save((IManagedEntity)newPostoCombustivelLmcBico);
                    }
                }
                // The caller receives the newly saved header, not the object it passed in.
                return postoCombustivelLmc;
            }
            catch
            {
                // Rethrows the caught exception unchanged, with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Builds the LMCs of one date for every produto held in the empresa's tanques, or only for
        /// the given produto when one is passed. It throws when no tanque matches. It calls
        /// InserirLmc once per distinct produto, so every exception InserirLmc raises also surfaces
        /// here. Both str and message start empty and are not changed below, so the returned text
        /// is a single line break.
        /// </summary>
        public static string InserirLmcData(IEntityManager em, EmpresaVO empresaLogada, DateTime dataIncluirLmcDiario, ProdutoVO produto = null)
        {
            string str = "";
            string message = "";
            // Keyed by Produto.Id as double?. Dictionary keys are unique, so several tanques of
            // one produto map to a single entry.
            Dictionary<double?, ProdutoVO> dictionary = new Dictionary<double?, ProdutoVO>();
            PostoCombustivelTanqueVO postoCombustivelTanqueVo = new PostoCombustivelTanqueVO();
            DetachedCriteria detachedCriteria = DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelTanqueVo.Empresa.Id == empresaLogada.Id));
            // With no produto, the filter covers all of the empresa's tanques.
            if (produto != null)
                detachedCriteria.Add((System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelTanqueVo.Produto.Id == produto.Id));
            // Loads tanque Id plus Produto Id and Descricao. The ProdutoVO handed to InserirLmc
            // therefore carries those fields, and InserirLmc reads only its Id.
            PostoCombustivelTanqueVO[] tanques = em.Query((IManagedEntity)postoCombustivelTanqueVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelTanqueVo.Id), (System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelTanqueVo.Produto.Id), (System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelTanqueVo.Produto.Descricao))), detachedCriteria).ToArray<PostoCombustivelTanqueVO>();
            // An empresa, or an empresa and produto pair, with no tanques stops the whole date
            // here.
            if (tanques.Length < 1)
                throw new Exception("Não há tanques cadastrados");
            foreach (PostoCombustivelTanqueVO tanque in tanques)
                DictionaryUtils.AddUnique<Nullable<double>, ProdutoVO>((IDictionary<double?, ProdutoVO>) dictionary, (double?) tanque.Produto.Id, tanque.Produto);
            // Produtos are processed in dictionary order. An exception for one produto ends the
            // loop, so produtos already processed keep their new rows and the rest are not built.
            foreach (KeyValuePair<double?, ProdutoVO> keyValuePair in dictionary)
                InserirLmc(em, empresaLogada, (PostoCombustivelLmcVO)null, keyValuePair.Value, dataIncluirLmcDiario);
            return str + "\n" + message;
        }

        /// <summary>
        /// Reports whether a header exists for the produto, empresa and dataInclusao. Only
        /// Produto.Id is selected, because only a non-null result matters. The date is compared as
        /// given, with no .Date applied.
        /// </summary>
        public static bool ExisteLmc(IEntityManager em, EmpresaVO empresaLogada, ProdutoVO produto, DateTime dataInclusao)
        {
            PostoCombustivelLmcVO lmc = new PostoCombustivelLmcVO();
            return EntityUtils.GetEntityByCriteria<PostoCombustivelLmcVO>(em, lmc, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => lmc.Produto.Id))), EntityUtils.GetCriteria(new System.Linq.Expressions.Expression<Func<bool>>[3]
            {
                (System.Linq.Expressions.Expression<Func<bool>>) (() => lmc.Produto.Id == produto.Id),
                (System.Linq.Expressions.Expression<Func<bool>>) (() => lmc.DataInclusao == dataInclusao),
                (System.Linq.Expressions.Expression<Func<bool>>) (() => lmc.Empresa.Id == empresaLogada.Id)
            })) != null;
        }

        /// <summary>
        /// With numeroDeDias 0, reports whether any LMC of the produto and empresa exists strictly
        /// before the date part of dataInclusao. Otherwise it reports whether one exists exactly on
        /// that date shifted by numeroDeDias. For example, −1 on the 10th checks the 9th.
        /// InserirLmc uses both forms in its gap check.
        /// </summary>
        public static bool ExisteLmcAnterior(IEntityManager em, EmpresaVO empresaLogada, ProdutoVO produto, DateTime dataInclusao, double numeroDeDias = 0.0)
        {
            PostoCombustivelLmcVO postoCombustivelLmcVo = new PostoCombustivelLmcVO();
            PostoCombustivelLmcVO lmc;
            // The default value 0.0 selects the "any earlier day" search, and any other value
            // selects the exact shifted day.
            if (numeroDeDias == 0.0)
            {
                // The query has no order and a limit of 1, because only the existence of an
                // earlier row matters.
                lmc = em.Query((IManagedEntity)postoCombustivelLmcVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelLmcVo.Produto.Id))), DetachedCriteria.New((System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Produto.Id == produto.Id), (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.DataInclusao < dataInclusao.Date), (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Empresa.Id == empresaLogada.Id)), 0, 1).ToArray<PostoCombustivelLmcVO>().FirstOrDefault<PostoCombustivelLmcVO>();
            }
            else
            {
                // AddDays on the date part allows both negative values, which look back, and
                // positive values, which look forward.
                PostoCombustivelLmcVO entityByCriteria = EntityUtils.GetEntityByCriteria<PostoCombustivelLmcVO>(em, postoCombustivelLmcVo, new List<System.Linq.Expressions.Expression<Func<Object>>>((System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<Object>>>) ExpressionList.New((System.Linq.Expressions.Expression<Func<Object>>) (() => postoCombustivelLmcVo.Produto.Id))), EntityUtils.GetCriteria(new System.Linq.Expressions.Expression<Func<bool>>[3]
                {
                    (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Produto.Id == produto.Id),
                    (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.DataInclusao == dataInclusao.Date.AddDays(numeroDeDias)),
                    (System.Linq.Expressions.Expression<Func<bool>>) (() => postoCombustivelLmcVo.Empresa.Id == empresaLogada.Id)
                }));
                lmc = entityByCriteria;
            }
            // Both branches reduce to a null test on whatever row was found.
            return lmc != null;
        }

        /// <summary>
        /// Runs InserirLmcData for each day IterateDays yields between dataInicial and dataFinal,
        /// with the same optional produto filter. Each InserirLmc takes its openings from the
        /// latest earlier LMC. When the days come in ascending order, each day therefore builds on
        /// the one just rebuilt, and the gap check of the blocking preference sees the previous day
        /// already in place.
        /// </summary>
        public static void InserirLmcPeriodo(IEntityManager em, EmpresaVO empresa, DateTime dataInicial, DateTime dataFinal, ProdutoVO produto = null)
        {
            foreach (var data in DateTimeUtils.IterateDays(dataInicial, dataFinal))
            {
                // An exception on any day stops the loop. Days already rebuilt keep their rows.
                InserirLmcData(em, empresa, data, produto);
            }
        }
    }
}
