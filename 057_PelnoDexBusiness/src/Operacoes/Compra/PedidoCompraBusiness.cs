/*
 * Creates a PedidoCompraVO together with its Operacao, and computes item totals for a
 * PedidoCompraVO. IniciarPedidoCompra copies the args into a new PedidoCompraVO, generates an
 * Operacao for it and saves both through an IEntityManager; one overload owns the manager and
 * transaction, the other uses the caller's. The public Get* totals each add a "normal" figure read
 * from PedidoCompraItemVW to a "bonificado" figure read from PedidoCompraItemBonificadoVW. Every
 * query method opens its own entity manager, builds a one-column aggregate SELECT filtered by the
 * order's Id and its Empresa's Id, renders it to SQL and reads the scalar. The class holds no
 * state, so totals can be read in any order, but the two halves of a total are separate reads, not
 * one transaction.
 */
using System;
using System.Linq;
using System.Data;

using Veltatec.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;


using PelnoDex.Domain.Contracts;

using PelnoDex.Business.Operacoes.Generic;
using System.Data.Common;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Operacao.Compra;

namespace PelnoDex.Business.Operacoes.Compra
{
    /// <summary>
    /// Static and stateless: the create methods share only the entity manager passed between them,
    /// and each total method reads through a manager of its own.
    /// </summary>
    public static class PedidoCompraBusiness
    {
        /// <summary>
        /// Self-contained entry point that owns the unit of work: it opens a manager, begins a
        /// transaction, delegates to the overload below and commits. Any exception rolls the
        /// transaction back and is rethrown with its stack intact, and the using block disposes the
        /// manager on both paths.
        /// </summary>
        public static PedidoCompraVO IniciarPedidoCompra(PedidoCompraArgs args)
        {
            // Declared outside the using block so the saved instance can be returned after the
            // manager is disposed; it is only assigned once the inner call has returned, and it is
            // returned only after the commit succeeds.
            PedidoCompraVO pedido;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    pedido = IniciarPedidoCompra(em, args);
                    em.CommitTransaction();
                }
                catch
                {
                    // Rolling back before the rethrow keeps an Operacao that was already saved
                    // from being committed without its pedido when the second Save fails.
                    em.RollbackTransaction();
                    throw;
                }
            }
            return pedido;
        }

        /// <summary>
        /// Caller-owned variant: it neither begins nor commits anything, so the caller must wrap it
        /// in a transaction (as the overload above does) for the two saves to succeed or fail
        /// together. The catch block only rethrows, so exceptions reach the caller unchanged.
        /// </summary>
        public static PedidoCompraVO IniciarPedidoCompra(IEntityManager em, PedidoCompraArgs args)
        {
            try
            {
                PedidoCompraVO pedido = new PedidoCompraVO();
                // Empresa here is the same object the total queries later dereference for
                // Empresa.Id, so a pedido created with a null Empresa will make those queries
                // throw.
                pedido.Empresa = args.Empresa;
                pedido.Fornecedor = args.Fornecedor;
                // GerarOperacao is not passed em, so it has no access to this manager; the
                // Operacao it returns is stored below through em.
                pedido.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
                // The description is set after generation and before the save, so whatever
                // GerarOperacao put there is replaced with this fixed text.
                pedido.Operacao.Descricao = "Pedido Compra";
                pedido.DataEmissao = args.DataEmissao;
                pedido.DataPrevisao = args.DataPrevisao;
                pedido.Persisted = true;

                // The Operacao is saved first so it is stored before the pedido that refers to it
                // through pedido.Operacao.
                em.Save(pedido.Operacao);
                em.Save(pedido);

                // The returned object is the same instance that was handed to em.Save, as Save
                // left it.
                return pedido;

            }
            catch { throw; }

        }

        /// <summary>
        /// Count of item rows across both views. Each half opens its own manager and runs its own
        /// query; for example 3 normal rows and 1 bonificado row give 4.
        /// </summary>
        public static Int32 GetCountProdutos(PedidoCompraVO pedidoCompra)
        {
            return GetCountProdutosNormal(pedidoCompra) + GetCountProdutosBonificados(pedidoCompra);
        }

        /// <summary>
        /// Quantities summed across both views; for example normal items totalling 2.5 plus a
        /// bonificado item of 1 give 3.5. Both halves return 0 when their view has no rows, so an
        /// order with items on one side only still gets a number.
        /// </summary>
        public static Decimal GetCountQuantidadeItems(PedidoCompraVO pedidoCompra)
        {
            return GetCountQuantidadeItemsNormal(pedidoCompra) + GetCountQuantidadeItemsBonificados(pedidoCompra);
        }

        /// <summary>
        /// Adds the ValorTotalBruto sums of the two views; with no items on either side the result
        /// is 0.
        /// </summary>
        public static Decimal GetValorTotalBruto(PedidoCompraVO pedidoCompra)
        {
            return GetValorTotalBrutoNormal(pedidoCompra) + GetValorTotalBrutoBonificados(pedidoCompra);
        }

        /// <summary>
        /// Adds the ValorTotalLiquido sums of the two views.
        /// </summary>
        public static Decimal GetValorTotalLiquido(PedidoCompraVO pedidoCompra)
        {
            return GetValorTotalLiquidoNormal(pedidoCompra) + GetValorTotalLiquidoBonificados(pedidoCompra);
        }

        /// <summary>
        /// Adds the FreteValor sums of the two views.
        /// </summary>
        public static Decimal GetTotalFrete(PedidoCompraVO pedidoCompra)
        {
            return GetTotalFreteNormais(pedidoCompra) + GetTotalFreteBonificados(pedidoCompra);
        }

        /// <summary>
        /// Includes both discount columns of every item: an item with DescontoProdutoValor 5 and
        /// DescontoValor 2 counts 7.
        /// </summary>
        public static Decimal GetTotalDesconto(PedidoCompraVO pedidoCompra)
        {
            return GetTotalDescontoNormal(pedidoCompra) + GetTotalDescontoBonificados(pedidoCompra);
        }

        /// <summary>
        /// Only DescontoValor is summed here, so for the item above this counts 2, not 7; the
        /// difference from GetTotalDesconto is the DescontoProdutoValor part.
        /// </summary>
        public static Decimal GetTotalDescontoFinal(PedidoCompraVO pedidoCompra)
        {
            return GetTotalDescontoFinalNormais(pedidoCompra) + GetTotalDescontoFinalBonificados(pedidoCompra);
        }

        /// <summary>
        /// Gross value minus the product discount per item, with DescontoValor left out: an item
        /// with ValorTotalBruto 100 and DescontoProdutoValor 5 contributes 95.
        /// </summary>
        public static Decimal GetValorTotalLiquidoProduto(PedidoCompraVO pedidoCompra)
        {
            return GetValorTotalLiquidoProdutoNormais(pedidoCompra) + GetValorTotalLiquidoProdutoBonificados(pedidoCompra);
        }





        #region "Bonificados"
        /// <summary>
        /// COUNT over Id needs no COALESCE because COUNT yields 0 when no row matches. Both filters
        /// take the pedido's Id and Empresa.Id, so pedidoCompra and its Empresa must be non-null or
        /// a NullReferenceException is thrown while the query is being built.
        /// </summary>
        public static Int32 GetCountProdutosBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A blank view instance, used only so the lambdas and TableAttribute can name the
                // table and columns; its own values are never read.
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                // Filtering on Empresa.Id as well as the pedido Id restricts rows to the same
                // company even if the Id alone would match items of another company's order.
                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.COUNT, DBField.Field(() => pedidoCompraItem.Id)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                // The query is turned into a SQL string for this manager's database before it is
                // run; the Ids enter the query as DBConst values.
                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                // The single cell of the one-row result is read as Int32 and the manager is
                // disposed on leaving the using block.
                return DataUtils.ExecuteScalar<Int32>(em, Sql);
            }
        }

        /// <summary>
        /// SUM over zero matching rows yields NULL in SQL; COALESCE turns that into 0 so the
        /// Decimal read and the addition in GetCountQuantidadeItems always get a number.
        /// </summary>
        public static Decimal GetCountQuantidadeItemsBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.Quantidade)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Same query shape as above over ValorTotalBruto; an order with no bonificado items gives
        /// 0.
        /// </summary>
        public static Decimal GetValorTotalBrutoBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.ValorTotalBruto)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Built with the Coalesce and Sum helpers instead of the generic Function/Aggregate calls,
        /// still COALESCE over SUM with 0 as the fallback.
        /// </summary>
        public static Decimal GetValorTotalLiquidoBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => pedidoCompraItem.ValorTotalLiquido)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Sums FreteValor of the bonificado items, falling back to 0 when there are none.
        /// </summary>
        public static Decimal GetTotalFreteBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.FreteValor)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql)
                    ;
            }
        }

        /// <summary>
        /// The addition happens per row inside SUM; a row where either discount column is NULL adds
        /// NULL, which SUM skips, so neither of its discounts is counted. Two items with (5, 2) and
        /// (3, 0) give 10.
        /// </summary>
        public static Decimal GetTotalDescontoBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBCalc.Plus(DBField.Field(() => pedidoCompraItem.DescontoProdutoValor), DBField.Field(() => pedidoCompraItem.DescontoValor))), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Only DescontoValor is summed, so NULLs in DescontoProdutoValor do not affect this
        /// figure.
        /// </summary>
        public static Decimal GetTotalDescontoFinalBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => pedidoCompraItem.DescontoValor)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Subtracts per row inside SUM: items (100, 5) and (50, 0) give 95 + 50 = 145. As with the
        /// addition above, a NULL in either column drops that row from the sum.
        /// </summary>
        public static Decimal GetValorTotalLiquidoProdutoBonificados(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemBonificadoVW pedidoCompraItem = new PedidoCompraItemBonificadoVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => pedidoCompraItem.ValorTotalBruto), DBField.Field(() => pedidoCompraItem.DescontoProdutoValor))), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));
                ;
                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }
        #endregion

        #region "Não bonificados"
        /// <summary>
        /// Mirror of the bonificado count, but read from PedidoCompraItemVW; the same non-null
        /// requirement on pedidoCompra.Empresa applies.
        /// </summary>
        public static Int32 GetCountProdutosNormal(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // A fresh, empty view instance serves only as the source of table and column names
                // for the query builder.
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.COUNT, DBField.Field(() => pedidoCompraItem.Id)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));
                
                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                // COUNT gives 0 for an order without normal items, so the sum in GetCountProdutos
                // stays valid.
                return DataUtils.ExecuteScalar<Int32>(em, Sql);
            }
        }

        /// <summary>
        /// COALESCE supplies 0 when the order has no normal items, as on the bonificado side.
        /// </summary>
        public static Decimal GetCountQuantidadeItemsNormal(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.Quantidade)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto of the normal items; 0 when none match both filters.
        /// </summary>
        public static Decimal GetValorTotalBrutoNormal(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.ValorTotalBruto)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Sums ValorTotalLiquido of the normal items, with the same COALESCE fallback of 0.
        /// </summary>
        public static Decimal GetValorTotalLiquidoNormal(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => pedidoCompraItem.ValorTotalLiquido)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Sums FreteValor of the normal items, falling back to 0.
        /// </summary>
        public static Decimal GetTotalFreteNormais(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE, DBAggregate.Aggregate(global::Veltatec.Data.SqlBuilder.AggregateFunction.SUM, DBField.Field(() => pedidoCompraItem.FreteValor)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// Adds both discount columns per row before summing, so it keeps the same NULL behaviour
        /// as GetTotalDescontoBonificados and stays comparable with it when the two are added.
        /// </summary>
        public static Decimal GetTotalDescontoNormal(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBCalc.Plus(DBField.Field(() => pedidoCompraItem.DescontoProdutoValor), DBField.Field(() => pedidoCompraItem.DescontoValor))), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// DescontoValor alone; subtracting this from GetTotalDescontoNormal leaves the
        /// product-discount part when no NULLs are involved.
        /// </summary>
        public static Decimal GetTotalDescontoFinalNormais(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => pedidoCompraItem.DescontoValor)), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));

                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }

        /// <summary>
        /// ValorTotalBruto minus DescontoProdutoValor per row, then summed: rows (80, 10) and (20,
        /// 0) give 70 + 20 = 90.
        /// </summary>
        public static Decimal GetValorTotalLiquidoProdutoNormais(PedidoCompraVO pedidoCompra)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                PedidoCompraItemVW pedidoCompraItem = new PedidoCompraItemVW();

                DBSelectQuery statement = DBQuery.Select()
                    .Field(DBFunction.Coalesce(DBAggregate.Sum(DBCalc.Minus(DBField.Field(() => pedidoCompraItem.ValorTotalBruto), DBField.Field(() => pedidoCompraItem.DescontoProdutoValor))), DBConst.Decimal(0.0M)))
                    .From(pedidoCompraItem)
                    .WhereField(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Id))
                    .AndWhere(pedidoCompraItem.TableAttribute.Name, () => pedidoCompraItem.PedidoCompra.Empresa.Id, Compare.Equal, DBConst.Int32(pedidoCompra.Empresa.Id));
                ;
                // Rendered for this manager's database and read as a single Decimal, like every
                // other total in this class.
                String Sql = statement.ToSQLString(em.DatabaseSqlBuilder(), false);
                return DataUtils.ExecuteScalar<Decimal>(em, Sql);
            }
        }
        #endregion
    }
}
