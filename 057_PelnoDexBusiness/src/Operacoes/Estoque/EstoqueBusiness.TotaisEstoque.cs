/*
 * Computes stock totals and seeds stock rows for a product package. Each query method builds a
 * DBSelectQuery over an item table or the stock movement view, renders it to SQL for the entity
 * manager's database and reads a single scalar back. The movement-view totals share
 * ConsultaCompletaArgs for their filters. They divide the summed quantity by QtdeEmbalagem and may
 * floor the result when fractional stock is not allowed. CadastrarEstoqueInicial comes as a
 * transactional wrapper plus an overload that runs inside a caller's existing manager and
 * transaction.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Enums.Estoque;
using System;
using System.Collections.Generic;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {

        /// <summary>
        /// Counts a saida diversa's items with COUNT over item Id, filtered by both the parent's id
        /// and the parent's company id, so saidaDiversaEstoque and its Empresa must be non-null.
        /// </summary>
        public static int GetItensCount(SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            // The using block disposes the manager once the scalar has been read.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This blank instance only supplies table and column names to the expression
                // lambdas; none of its values are read.
                SaidaDiversaEstoqueItemVO itens = new SaidaDiversaEstoqueItemVO();
                DBSelectQuery query = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => itens.Id)))
                    .From(itens)
                    .WhereField(itens.TableAttribute.Name, () => itens.SaidaDiversaEstoque.Id, Compare.Equal, DBConst.Int32(saidaDiversaEstoque.Id))
                    .AndWhere(itens.TableAttribute.Name, () => itens.SaidaDiversaEstoque.Empresa.Id, Compare.Equal, DBConst.Int32(saidaDiversaEstoque.Empresa.Id));

                // The query is rendered in the SQL dialect of this manager's database, so the same
                // query object works across supported databases.
                string sql = query.ToSQLString(em.DatabaseSqlBuilder());
                return DataUtils.ExecuteScalar<Int32>(em, sql);
            }
        }

        /// <summary>
        /// Sums EstoqueContabilizado over a balance's items, filtered by balance id and company id
        /// like the item count above.
        /// </summary>
        public static Decimal GetTotalEstoqueLancado(EstoqueBalancoVO estoqueBalanco)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            EstoqueBalancoItemVO balancoItem = new EstoqueBalancoItemVO();
            DBSelectQuery query = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => balancoItem.EstoqueContabilizado)))
                .From(balancoItem)
                .WhereField(balancoItem.TableAttribute.Name, () => balancoItem.EstoqueBalanco.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Id))
                .AndWhere(balancoItem.TableAttribute.Name, () => balancoItem.EstoqueBalanco.Empresa.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Empresa.Id));
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<Decimal>(em, sql);
        }

        /// <summary>
        /// Same query shape as GetTotalEstoqueLancado, but it sums EstoqueAtual, so the two totals
        /// cover the same set of balance items.
        /// </summary>
        public static Decimal GetTotalEstoqueAtual(EstoqueBalancoVO estoqueBalanco)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            EstoqueBalancoItemVO balancoItem = new EstoqueBalancoItemVO();
            DBSelectQuery query = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => balancoItem.EstoqueAtual)))
                .From(balancoItem)
                .WhereField(balancoItem.TableAttribute.Name, () => balancoItem.EstoqueBalanco.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Id))
                .AndWhere(balancoItem.TableAttribute.Name, () => balancoItem.EstoqueBalanco.Empresa.Id, Compare.Equal, DBConst.Int32(estoqueBalanco.Empresa.Id));
            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<Decimal>(em, sql);
        }

        /// <summary>
        /// Owns the transaction: the overload's work is committed as a unit, and any exception
        /// rolls back and is rethrown with its original stack.
        /// </summary>
        public static void CadastrarEstoqueInicial(ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    EstoqueBusiness.CadastrarEstoqueInicial(em, produtoEmbalagem);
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
        /// Makes sure every company has one ProdutoEstoqueInicial and one ProdutoEstoque row for
        /// the package and leaves existing rows untouched, so a repeated call saves nothing new. It
        /// neither begins nor commits a transaction, so the caller controls that.
        /// </summary>
        public static void CadastrarEstoqueInicial(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem)
        {
            EmpresaVO empresaVO = new EmpresaVO();
            // Loads every company, so a newly registered package gets stock rows for all of them,
            // not just one.
            IList<EmpresaVO> empresas = em.GetAllList<EmpresaVO>(empresaVO, ExpressionList.New<Object>(() => empresaVO.Id));
            foreach (EmpresaVO empresa in empresas)
            {
                #region ProdutoEstoqueInicial
                ProdutoEstoqueInicialVO produtoEstoqueInicial = new ProdutoEstoqueInicialVO();
                // Existence check filtered by company and package; only whether the returned list
                // is empty is used.
                IList<ProdutoEstoqueInicialVO> lstProdutoEstoqueInicial = em.GetAllList<ProdutoEstoqueInicialVO>(produtoEstoqueInicial, ExpressionList.New<Object>(() => produtoEstoqueInicial.ProdutoEmbalagem.Id),
                    DetachedCriteria.New<Boolean>(() => produtoEstoqueInicial.Empresa.Id == empresa.Id, () => produtoEstoqueInicial.ProdutoEmbalagem.Id == produtoEmbalagem.Id), 1);
                if (lstProdutoEstoqueInicial.Count == 0)
                {
                    // A new initial-stock record starts at zero quantity and is stamped with the
                    // current local time.
                    produtoEstoqueInicial = new ProdutoEstoqueInicialVO()
                    {
                        Empresa = empresa,
                        ProdutoEmbalagem = produtoEmbalagem,
                        DataHora = DateTime.Now,
                        EstoqueInicial = 0,
                        Observacao = "Estoque inicial por cadastro"
                    };
                    em.Save(produtoEstoqueInicial);
                }
                #endregion
                #region ProdutoEstoque
                // Same check-then-create pattern as above, for the stock row itself, which is
                // saved with only company and package set.
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();
                IList<ProdutoEstoqueVO> lstProdutoEstoque = em.GetAllList<ProdutoEstoqueVO>(produtoEstoque, ExpressionList.New<Object>(() => produtoEstoque.ProdutoEmbalagem.Id),
                    DetachedCriteria.New<Boolean>(() => produtoEstoque.Empresa.Id == empresa.Id, () => produtoEstoque.ProdutoEmbalagem.Id == produtoEmbalagem.Id), 1);
                if (lstProdutoEstoque.Count == 0)
                {
                    produtoEstoque = new ProdutoEstoqueVO()
                    {
                        Empresa = empresa,
                        ProdutoEmbalagem = produtoEmbalagem
                    };
                    em.Save(produtoEstoque);
                }
                #endregion
            }
        }

        /// <summary>
        /// Passes isConsiderarFracionado as true, so this overload never floors the divided result.
        /// </summary>
        public static Decimal GetTotalEstoqueAnterior(ConsultaCompletaArgs consultaCompletaArgs)
        {
            return GetTotalEstoqueAnterior(consultaCompletaArgs, true);
        }

        /// <summary>
        /// Returns stock before the start day: the sum of Entradas minus Saidas over view rows
        /// dated before DataInicial or with no date, excluding four movement types, divided by the
        /// package quantity. Without a DataInicial it returns 0 and runs no query.
        /// </summary>
        public static Decimal GetTotalEstoqueAnterior(ConsultaCompletaArgs consultaCompletaArgs, Boolean isConsiderarFracionado)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            ProdutoEstoqueMovimentacaoVW vwEntradaSaida = new ProdutoEstoqueMovimentacaoVW();
            Decimal qtdeEmbalagem = consultaCompletaArgs.QtdeEmbalagem;
            //Data inicial
            if (!consultaCompletaArgs.DataInicial.HasValue)
                return 0;

            // Truncating to midnight together with the strict less-than below leaves out every
            // movement on the start day itself; for example, 14:30 on a given day becomes 00:00 of
            // that day.
            DateTime dataInicial = consultaCompletaArgs.DataInicial.Value.Date;

            // The summed difference is passed to Function.Floor with a decimal 0 constant.
            // AndWhereAny ORs its two comparisons, so rows with a null DataHora also count as
            // prior stock.
            DBSelectQuery query = DBQuery.Select().Field(DBFunction.Function(Function.Floor, DBAggregate.Aggregate(AggregateFunction.Sum,DBCalc.Minus(DBField.Field(() => vwEntradaSaida.Entradas, vwEntradaSaida.TableAttribute.Name),DBField.Field(() => vwEntradaSaida.Saidas, vwEntradaSaida.TableAttribute.Name))), DBConst.Decimal(0)))
            .From(vwEntradaSaida)
            .WhereField(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.Empresa.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Empresa.Id))            
            .AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.CodigoTipo, Compare.Different, DBConst.Int32((int)TipoEntradaSaidaEnum.EntradaNFeFornecedor))
            .AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.CodigoTipo, Compare.Different, DBConst.Int32((int)TipoEntradaSaidaEnum.EntradaNFePropria))            
            .AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.CodigoTipo, Compare.Different, DBConst.Int32((int)TipoEntradaSaidaEnum.AjusteSaidaEstoque))
            .AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.CodigoTipo, Compare.Different, DBConst.Int32((int)TipoEntradaSaidaEnum.EntradaEstoqueInicial))
            .AndWhereAny(
                DBComparison.Compare(DBField.Field(() => vwEntradaSaida.DataHora), Compare.LessThan, DBConst.DateTime(dataInicial)),
                DBComparison.Compare(DBField.Field(() => vwEntradaSaida.DataHora), Compare.Is, DBConst.Null()));

            // Optional product filter: when Produto is null, movements of all products in the
            // company are summed.
            if (consultaCompletaArgs.Produto != null)
            {
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.Produto.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Produto.Id));
            }

            // Optional package filter, applied on top of the product filter when both are set.
            if (consultaCompletaArgs.ProdutoEmbalagem != null)
            {
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.ProdutoEmbalagem.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.ProdutoEmbalagem.Id));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            Decimal result = DataUtils.ExecuteScalar<Decimal>(em, sql);

            // Converts units into packages; for example, a sum of 25 with QtdeEmbalagem 12 gives
            // about 2.083. A QtdeEmbalagem of zero throws DivideByZeroException for decimal.
            var retorno = result / qtdeEmbalagem;

            // Flooring applies only when the caller disallows fractions and the args also say the
            // stock is not fractional, so the example above would become 2.
            if (!isConsiderarFracionado && !consultaCompletaArgs.IsEstoqueFracionado)
                retorno = Math.Floor(retorno);

            return retorno;
        }

        /// <summary>
        /// Passes isConsiderarFracionado as true, so the result keeps its fractional part.
        /// </summary>
        public static Decimal GetTotalEstoqueAtualPorTipo(ConsultaCompletaArgs consultaCompletaArgs, TipoEntradaSaidaEnum tipoEntradaSaidaEnum, Boolean isSaida)
        {
            return GetTotalEstoqueAtualPorTipo(consultaCompletaArgs, tipoEntradaSaidaEnum, isSaida, true);
        }

        /// <summary>
        /// Sums either exits or entries of a single movement type for a company, optionally bounded
        /// to whole days and filtered by product, package, client, seller and CFOP. The total is
        /// then converted to packages like GetTotalEstoqueAnterior.
        /// </summary>
        public static Decimal GetTotalEstoqueAtualPorTipo(ConsultaCompletaArgs consultaCompletaArgs, TipoEntradaSaidaEnum tipoEntradaSaidaEnum, Boolean isSaida, Boolean isConsiderarFracionado)
        {
            IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            ProdutoEstoqueMovimentacaoVW vwEntradaSaida = new ProdutoEstoqueMovimentacaoVW();
            Decimal qtdeEmbalagem = consultaCompletaArgs.QtdeEmbalagem;

            // isSaida picks the column: Saidas when true, Entradas otherwise. Rows of the chosen
            // type contribute only that column.
            DBAggregate aggregacao = DBAggregate.Aggregate(AggregateFunction.Sum, isSaida ? DBField.Field(() => (vwEntradaSaida.Saidas)) : DBField.Field(() => (vwEntradaSaida.Entradas)));
            DBSelectQuery query = DBQuery.Select().Field(aggregacao).From(vwEntradaSaida)
                .WhereField(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.CodigoTipo, Compare.Equal, DBConst.Int32(tipoEntradaSaidaEnum))                
                .AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.Empresa.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Empresa.Id));

            // For SaidaDiversa, both date bounds are skipped, so the total covers that type's
            // whole history.
            if (consultaCompletaArgs.DataInicial.HasValue && tipoEntradaSaidaEnum != TipoEntradaSaidaEnum.SaidaDiversa)
            {
                // The normalized date is written back into the caller's args object, so the caller
                // sees DataInicial truncated to midnight after the call.
                consultaCompletaArgs.DataInicial = consultaCompletaArgs.DataInicial.Value.Date;
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.DataHora, Compare.GreaterThanOrEqual, DBConst.DateTime((DateTime)consultaCompletaArgs.DataInicial));
            }

            if (consultaCompletaArgs.DataFinal.HasValue && tipoEntradaSaidaEnum != TipoEntradaSaidaEnum.SaidaDiversa)
            {
                // Stretches the bound to the last tick of the final day; a DataFinal at any time
                // on a given day becomes 23:59:59.9999999 of that day, so the inclusive comparison
                // covers the whole day. It is also written back into the args.
                consultaCompletaArgs.DataFinal = consultaCompletaArgs.DataFinal.Value.Date.AddDays(1).AddTicks(-1);
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.DataHora, Compare.LessThanOrEqual, DBConst.DateTime((DateTime)consultaCompletaArgs.DataFinal));
            }

            if (consultaCompletaArgs.Produto != null)
            {
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.Produto.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Produto.Id));
            }

            if (consultaCompletaArgs.ProdutoEmbalagem != null)
            {
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.ProdutoEmbalagem.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.ProdutoEmbalagem.Id));
            }

            if (consultaCompletaArgs.ClientePessoa != null)
            {
                // Compares the view's PessoaCliente column directly with the client person's Id.
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.PessoaCliente, Compare.Equal, DBConst.Int32(consultaCompletaArgs.ClientePessoa.Id));
            }

            if (consultaCompletaArgs.Vendedor != null)
            {
                // The seller filter uses the person id reached through
                // Vendedor.PessoaFisica.Pessoa, so each link in that chain must be non-null when
                // Vendedor is set.
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.PessoaVendedor, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Vendedor.PessoaFisica.Pessoa.Id));
            }

            if (consultaCompletaArgs.Cfop != null)
            {
                // Restricts the sum to movements with the given CFOP id when one is supplied.
                query.AndWhere(vwEntradaSaida.TableAttribute.Name, () => vwEntradaSaida.Cfop.Id, Compare.Equal, DBConst.Int32(consultaCompletaArgs.Cfop.Id));
            }

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());
            Decimal sum = DataUtils.ExecuteScalar<Decimal>(em, sql);

            // Same package conversion as GetTotalEstoqueAnterior: the sum is divided by
            // QtdeEmbalagem, and the flooring rule below matches it.
            var retorno = sum / qtdeEmbalagem;

            if (!isConsiderarFracionado && !consultaCompletaArgs.IsEstoqueFracionado)
                retorno = Math.Floor(retorno);

            return retorno;
        }

    }
}
