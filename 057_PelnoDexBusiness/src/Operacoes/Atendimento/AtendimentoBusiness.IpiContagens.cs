/*
 * Runs single-value aggregate queries over the item rows of one atendimento: sums of IPI, IPI
 * base, other expenses, quantities and weight, and counts of service lines, product lines and
 * vendas. Each method builds a DBSelectQuery from a blank VO that only supplies table and column
 * names, renders it to SQL for the manager's database and reads one scalar. Every query filters on
 * both the atendimento Id and its Empresa Id, and all but the venda count also require the row's
 * Estado to equal Valido. Most queries have a second overload without a manager, which opens its
 * own manager and disposes it after the one query.
 */
using System;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Sums OutrasDespesasProdutoValor over valid item rows of the atendimento, on the caller's
        /// manager. There is no overload that opens a manager for this total. Both atendimento and
        /// atendimento.Empresa are read, so neither can be null.
        /// </summary>
        public static decimal GetTotalOutrasDespesasProdutoItem(IEntityManager em, AtendimentoVO atendimento)
        {
            // The new item is never saved or read back; the lambdas below use it only to resolve
            // column names, and TableAttribute.Name gives the table.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            // COALESCE turns the NULL that SUM returns when no row matches into 0, so
            // ExecuteScalar<decimal> gets a number. For example, valid rows of 10.00 and 5.50 plus
            // a row in another Estado give 15.50; with no rows the result is 0.
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => atendimentoItem.OutrasDespesasProdutoValor)), DBConst.Decimal(0)))
            .From(atendimentoItem)
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            // The SQL text is rendered with the builder of this manager's database, so the same
            // query object serves whichever database the manager points at.
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            // The single cell of the one result row becomes the decimal result.
            decimal result = DataUtils.ExecuteScalar<decimal>(em, str);
            return result;
        }

        /// <summary>
        /// Opens a PelnoDexEntity manager for this one query and disposes it when the call returns.
        /// Callers that run several totals can pass their own manager to the other overload instead
        /// and share it.
        /// </summary>
        public static decimal GetTotalIpiProdutoItem(AtendimentoVO atendimento)
        {
            // The using block disposes the manager even if the query throws.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalIpiProdutoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Totals IpiValor over the valid items of the atendimento in the same way as the
        /// other-expense sum, with zero when there are none.
        /// </summary>
        public static decimal GetTotalIpiProdutoItem(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            // Only the summed column differs from the other sums. The three filter conditions are
            // combined with AND, so an item of the same Id under another Empresa is excluded.
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => atendimentoItem.IpiValor)), DBConst.Decimal(0)))
            .From(atendimentoItem)
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            decimal result = DataUtils.ExecuteScalar<decimal>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that opens and disposes its own manager around the IPI base query.
        /// </summary>
        public static decimal GetTotalBaseCalculoIpiProdutoItem(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalBaseCalculoIpiProdutoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Sums BaseCalculoIpi over valid items. Like the other sums, it returns 0 rather than null
        /// when the atendimento has no valid items.
        /// </summary>
        public static decimal GetTotalBaseCalculoIpiProdutoItem(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Coalesce(DBAggregate.Sum(DBField.Field(() => atendimentoItem.BaseCalculoIpi)), DBConst.Decimal(0)))
            .From(atendimentoItem)
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            decimal result = DataUtils.ExecuteScalar<decimal>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that runs the service-line count on a short-lived manager.
        /// </summary>
        public static Int32 GetCountServicos(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetCountServicos(em, atendimento);
            }
        }

        /// <summary>
        /// Counts service item rows of the atendimento whose Estado is
        /// ServicoItemEstadoEnum.Valido. It returns a number of lines, not a sum of quantities.
        /// </summary>
        public static Int32 GetCountServicos(IEntityManager em, AtendimentoVO atendimento)
        {
            ServicoItemVO servicoItem = new ServicoItemVO();
            // COUNT over a column skips rows where that column is NULL, and with no rows it yields
            // 0, so no COALESCE is needed here.
            DBSelectQuery select = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => servicoItem.Quantidade)))
            .From(servicoItem)
            .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Int32 result = DataUtils.ExecuteScalar<Int32>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that runs the product-line count on its own manager.
        /// </summary>
        public static Int32 GetCountProdutos(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetCountProdutos(em, atendimento);
            }
        }

        /// <summary>
        /// Counts valid product item lines. Two lines with quantities 3 and 2 give 2 here, while
        /// GetCountQuantidadeItems gives 5.
        /// </summary>
        public static Int32 GetCountProdutos(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            DBSelectQuery select = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => atendimentoItem.Quantidade)))
            .From(atendimentoItem)
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Int32 result = DataUtils.ExecuteScalar<Int32>(em, str);
            return result;
        }

        /// <summary>
        /// Counts venda rows linked to the atendimento and its Empresa. There is no Estado filter,
        /// so every venda row of the atendimento counts. This query has only the overload that
        /// takes a manager.
        /// </summary>
        public static Int32 GetCountVendas(IEntityManager em, AtendimentoVO atendimento)
        {
            VendaVO venda = new VendaVO();
            // Counting Id counts every matching venda row, since rows are counted whenever Id is
            // not NULL.
            DBSelectQuery select = DBQuery.Select().Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => venda.Id)))
            .From(venda)
            .WhereField(venda.TableAttribute.Name, () => venda.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(venda.TableAttribute.Name, () => venda.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Int32 result = DataUtils.ExecuteScalar<Int32>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that returns the summed service quantity using a manager it creates and
        /// disposes.
        /// </summary>
        public static Decimal GetCountQuantidadeServicos(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetCountQuantidadeServicos(em, atendimento);
            }
        }

        /// <summary>
        /// Adds up Quantidade over the atendimento's service items and returns a decimal total. It
        /// is not a row count.
        /// </summary>
        public static Decimal GetCountQuantidadeServicos(IEntityManager em, AtendimentoVO atendimento)
        {
            ServicoItemVO servicoItem = new ServicoItemVO();
            // The Estado filter here compares against AtendimentoItemEstadoEnum.Valido. The result
            // is 0 when nothing matches because of the COALESCE.
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => servicoItem.Quantidade)), DBConst.Decimal(0)))
            .From(servicoItem)
            .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Decimal result = DataUtils.ExecuteScalar<Decimal>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that returns the summed product quantity on a short-lived manager.
        /// </summary>
        public static Decimal GetCountQuantidadeItems(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetCountQuantidadeItems(em, atendimento);
            }
        }

        /// <summary>
        /// Sums Quantidade over valid product items, so fractional quantities are kept in the
        /// decimal result.
        /// </summary>
        public static Decimal GetCountQuantidadeItems(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => atendimentoItem.Quantidade)), DBConst.Decimal(0)))
            .From(atendimentoItem)
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Decimal result = DataUtils.ExecuteScalar<Decimal>(em, str);
            return result;
        }

        /// <summary>
        /// Wrapper that computes the total item weight with a manager it creates and disposes.
        /// </summary>
        public static Decimal GetPesoItems(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetPesoItems(em, atendimento);
            }
        }

        /// <summary>
        /// Computes the total weight of the atendimento's valid items by joining each item to its
        /// packaging and to the packaging's product.
        /// </summary>
        public static Decimal GetPesoItems(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            // The packaging and product VOs are also used only to supply table and column names
            // for the joins.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            ProdutoVO produto = new ProdutoVO();
            // Each row contributes Peso × Quantidade × QtdeEmbalagem. For example, Peso 2.5,
            // Quantidade 4 and QtdeEmbalagem 12 give 120. The inner joins drop items whose
            // packaging or product row is missing, and a NULL factor makes that row's product
            // NULL, which SUM ignores.
            DBSelectQuery select = DBQuery.Select().Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Sum, DBCalc.Times(DBCalc.Times(DBField.Field(() => produto.Peso), DBField.Field(() => atendimentoItem.Quantidade)), DBField.Field(() => produtoEmbalagem.QtdeEmbalagem))), DBConst.Decimal(0)))
            .From(atendimentoItem)
            .InnerJoin(produtoEmbalagem.TableAttribute.Name).On(DBField.Field(() => produtoEmbalagem.Id, produtoEmbalagem.TableAttribute.Name), Compare.Equal, DBField.Field(() => atendimentoItem.ProdutoEmbalagem.Id, atendimentoItem.TableAttribute.Name))
            .InnerJoin(produto.TableAttribute.Name).On(DBField.Field(() => produto.Id, produto.TableAttribute.Name), Compare.Equal, DBField.Field(() => produtoEmbalagem.Produto.Id, produtoEmbalagem.TableAttribute.Name))
            .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
            .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));
            // The joins qualify each field with its table name, so the rendered SQL names the
            // table of every column.
            String str = select.ToSQLString(em.DatabaseSqlBuilder());
            Decimal result = DataUtils.ExecuteScalar<Decimal>(em, str);
            return result;
        }
    }
}
