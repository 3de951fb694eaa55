/*
 * Computes invoice-level totals for an own-issued invoice by running one aggregate SQL query per
 * total over that invoice's item rows: total weight, ICMS base, ICMS, ICMS ST base, ICMS ST, and
 * gross and net product values. Every method follows the same path: without an entity manager it
 * opens one, calls itself with it and disposes it; with one it builds the query through the
 * SqlBuilder fluent API, renders it to SQL text and reads a single decimal. Items are matched to
 * the invoice by number, series, model id and company id together, so all four must be set on the
 * argument. Modelo and Empresa must be non-null, because their Id is read while building the
 * filter.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    // Classe cs Business dos campos calculados da Nota Fiscal Própria, como base de calculo do ICMS, totais quantidade e peso, totais de icms etc
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Calcula o Peso Total da Nota
        /// </summary>
        public static decimal GetPesoTotal(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A missing manager is replaced by one that lives only for this call; a manager passed
            // in by the caller is used as is and is not disposed here, so the caller keeps
            // ownership of it.
            if (em == null)
            {
                // The using block disposes ownEm once the recursive call returns or throws; that
                // call receives a manager and so runs the query path below.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetPesoTotal(notaFiscalPropria, ownEm);
            }

            // These three instances are created empty and only name the tables and columns for the
            // builder's lambdas and joins; no stored data is loaded into them.
            var item = new NotaFiscalPropriaItemVO();
            var embalagem = new ProdutoEmbalagemVO();
            var produto = new ProdutoVO();

            // Weight is SUM(produto.Peso * embalagem.QtdeEmbalagem * item.Quantidade), e.g. a
            // product weighing 0.5 sold in a package of 12 with item quantity 3 adds 0.5 × 12 × 3
            // = 18. The inner joins drop any item whose package or product row is missing. In
            // standard SQL a null factor makes that row's product null, and SUM skips it.
            // COALESCE(…, 0) turns the NULL that SUM returns for an invoice with no items into 0.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Coalesce(
                            DBAggregate.Aggregate(
                                AggregateFunction.Sum,
                                DBCalc.Times(
                                        DBField.Field(() =>
                                            produto.Peso, produto),
                                        DBField.Field(() =>
                                            embalagem.QtdeEmbalagem, embalagem)
                                    )
                                    .Times(DBField.Field(() => item.Quantidade, item))
                            ),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .InnerJoin(embalagem).On(DBField.Field(() => embalagem.Id, embalagem), Compare.Equal, DBField.Field(() => item.ProdutoEmbalagem, item))
                .InnerJoin(produto).On(DBField.Field(() => produto.Id, produto), Compare.Equal, DBField.Field(() => embalagem.Produto, embalagem))
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The query object is turned into SQL text with the builder that the manager supplies,
            // so the statement matches that manager's database.
            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // The result is the single scalar of the one-row aggregate; the COALESCE keeps it from
            // being null, so it can be read as a non-nullable decimal.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total da base de calculo do icms
        /// </summary>
        public static decimal GetTotalBaseIcms(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // Same ownership rule as the weight total: a manager is opened and disposed here only
            // when the caller passes none.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalBaseIcms(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Sums the stored BaseCalculoIcms of every item of the invoice, e.g. bases 100.00 and
            // 250.50 give 350.50, and no items give 0. There are no joins, so every matching item
            // row counts. The field is named without a table argument, since FROM holds only the
            // item table.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.BaseCalculoIcms)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the coalesced sum as a decimal, exactly as in the weight total.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total de icms
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A manager is opened here only when none is passed in; a caller's manager is left
            // open.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalIcms(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Adds up the IcmsValor already stored on each item; the total is not recomputed from
            // bases and rates, so it reflects whatever the item rows hold at query time.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.IcmsValor)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total da base de calculo do icms st
        /// </summary>
        public static decimal GetTotalBaseIcmsSt(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A manager is opened here only when none is passed in, as in the other totals.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalBaseIcmsSt(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Sums BaseCalculoIcmsSt over the invoice's items, using the same four-field filter as
            // the other totals; an invoice with no items yields 0.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.BaseCalculoIcmsSt)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the coalesced sum, which is never null.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total do icms st
        /// </summary>
        public static decimal GetTotalIcmsSt(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A manager is opened here only when none is passed in, as in the other totals.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalIcmsSt(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Sums the stored IcmsStValor of the invoice's items; e.g. item values 12.00 and 0.00
            // give 12.00.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.IcmsStValor)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the coalesced sum, which is never null.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total dos produtos
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // Each call without a manager opens and disposes its own. A caller that needs several
            // of these totals can pass one manager to all of them, so they share it instead of
            // opening one per call.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalProdutos(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Sums ValorTotalBruto, the gross value stored on each item; e.g. items of 80.00 and
            // 20.00 give 100.00.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.ValorTotalBruto)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the coalesced sum, which is never null.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }

        /// <summary>
        /// Calcula o total dos produtos liquido
        /// </summary>
        public static decimal GetTotalProdutosLiquido(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A manager is opened here only when none is passed in; a caller's manager is left
            // open.
            if (em == null)
            {
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalProdutosLiquido(notaFiscalPropria, ownEm);
            }

            var item = new NotaFiscalPropriaItemVO();

            // Sums ValorTotalLiquido, the net value stored on each item. This query and the gross
            // total share the same filter and differ only in the summed column.
            var query = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Function.Coalesce,
                            DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => item.ValorTotalLiquido)),
                            DBConst.Decimal(0)
                        )
                )
                .From(item)
                .WhereField(item.TableAttribute.Name, () => item.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                .AndWhere(item.TableAttribute.Name, () => item.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the coalesced sum; like every total here, an invoice with no matching items
            // returns 0.
            var response = DataUtils.ExecuteScalar<decimal>(em, sql);

            return response;
        }
    }
}
