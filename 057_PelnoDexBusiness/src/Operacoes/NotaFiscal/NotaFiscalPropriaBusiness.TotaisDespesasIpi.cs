/*
 * Computes per-invoice totals (freight, discount, other expenses, insurance, IPI base, IPI value
 * and PIS base) by summing one item column over the items of a given invoice. Each method builds a
 * SELECT with the SqlBuilder API, renders it to SQL with the entity manager's dialect builder, and
 * reads the single value with ExecuteScalar. Items belong to the invoice when all four key fields
 * match: Numero, Serie, Modelo.Id and Empresa.Id. Most methods take an optional manager and create
 * and dispose one when none is given; GetTotalOutrasDespesas uses two overloads for this, with the
 * manager first.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalPropriaBusiness
    {
        #region Métodos Públicos

        /// <summary>
        /// Recupera o valor total do frete da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalFrete(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // When no entity manager is passed, one is created here and disposed when the query
            // returns; a caller that passes its own manager keeps ownership of it and its
            // connection.
            if (em == null)
            {
                // The recursive call with the new manager skips this branch and runs the query
                // below, so the query is written only once.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalFrete(notaFiscalPropria, ownEm);
            }

            // This new item instance only names the table (From and TableAttribute.Name) and the
            // columns picked by the lambdas. Its own property values are never used as filters;
            // every filter value comes from notaFiscalPropria.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // SUM over no matching rows gives NULL in SQL, and COALESCE turns it into 0 so the
            // decimal scalar always has a value. For example, items with freight 10.50 and 4.50
            // give 15.00, and an invoice with no items gives 0. The four ANDed conditions keep
            // invoices apart that share Numero and Serie but differ in Modelo or Empresa.
            // notaFiscalPropria, its Modelo and its Empresa are dereferenced here, so a null in
            // any of them throws before any SQL is built.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.FreteValor)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The SQL text comes from the builder obtained from em, so the same manager must both
            // render and run the query.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the first column of the first row, which is the single COALESCE value
            // selected above.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera o valor total do desconto da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalDesconto(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // The manager works as in GetTotalFrete: a null em means this method creates and
            // disposes its own.
            if (em == null)
            {
                // Reruns the method with the created manager, so the query logic below exists only
                // once.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalDesconto(notaFiscalPropria, ownEm);
            }

            // The instance only supplies the item table and column names. Its values are not used
            // as filters.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Same shape as GetTotalFrete, but sums DescontoValor. With items discounted 2.00 and
            // 3.00 the result is 5.00, and with no items it is 0 through COALESCE.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.DescontoValor)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // Rendered with the dialect builder of the same manager that executes it below.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Reads the single summed value as a decimal.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera o valor total das despesas acessórias da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <returns></returns>
        public static decimal GetTotalOutrasDespesas(NotaFiscalPropriaVO notaFiscalPropria)
        {
            // This overload owns the manager. The using block disposes it after the query overload
            // returns, even if that overload throws.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Note the argument order: here the manager comes first, while the other total
                // methods take it as an optional last parameter.
                return GetTotalOutrasDespesas(em, notaFiscalPropria);
            }
        }

        /// <summary>
        /// Recupera o valor total das despesas acessórias da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <returns></returns>
        public static decimal GetTotalOutrasDespesas(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            // Unlike the other totals, this overload has no null check on em. It uses whatever
            // manager it is given.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Sums OutrasDespesas with the same four invoice-key filters. The int literal 0
            // becomes decimal 0, so an invoice with no items still returns 0.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.OutrasDespesas)),
                    DBConst.Decimal(0)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The SQL is rendered with the dialect of the manager passed in by the caller.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the summed other expenses. The caller keeps ownership of em.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera o valor total do seguro da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalSeguro(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A null manager leads to a locally created one that is disposed once the result is
            // read.
            if (em == null)
            {
                // Delegates to the same method with the created manager, so there is only one
                // query path.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalSeguro(notaFiscalPropria, ownEm);
            }

            // The instance serves only as the table and column source for the query.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Sums SeguroValor for the items matching all four key fields. For example, items
            // insured at 1.20 and 0.80 give 2.00, and no items give 0.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.SeguroValor)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The SQL text is produced by the builder of the same manager used to execute it.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the insurance total as a decimal.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera a base de calculo do ipi da Nota Fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalBaseIpi(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // The same ownership rule applies: a manager is created and disposed here only when em
            // is null.
            if (em == null)
            {
                // The recursive call passes a manager, so it goes straight to the query.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalBaseIpi(notaFiscalPropria, ownEm);
            }

            // The instance only names the item table and the summed column.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Adds up the stored BaseCalculoIpi of each matching item instead of recomputing a
            // base. Bases of 100.00 and 50.00 give 150.00, and no items give 0.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.BaseCalculoIpi)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // Rendered with the manager's dialect builder before execution.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the summed IPI base.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera o valor total do ipi da nota fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalIpi(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // A null manager is replaced by one created and disposed inside this call.
            if (em == null)
            {
                // Reruns with the created manager so the query is built in one place.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalIpi(notaFiscalPropria, ownEm);
            }

            // The instance only supplies the table and column names, never filter values.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Sums the stored IpiValor of the matching items. Values of 10.00 and 5.00 give 15.00,
            // and an invoice without items gives 0.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.IpiValor)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // The SQL text is built for the dialect of the executing manager.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the total IPI value.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Recupera a base de calculo do pis da Nota Fiscal.
        /// </summary>
        /// <param name="notaFiscalPropria">The nota fiscal propria.</param>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public static decimal GetTotalBasePis(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // As in the other totals, a manager is created here only when none is passed, and it
            // is disposed after use.
            if (em == null)
            {
                // Delegates to itself with the created manager.
                using (IEntityManager ownEm = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    return GetTotalBasePis(notaFiscalPropria, ownEm);
            }

            // The instance only names the item table and the summed column.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
            // Sums BaseCalculoPis over items that match all four key fields. Two items with bases
            // 80.00 and 20.00 give 100.00, and no items give 0 through COALESCE.
            DBSelectQuery dbSelectQuery = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.COALESCE,
                    DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => notaFiscalPropriaItem.BaseCalculoPis)),
                    DBConst.Decimal(0.0m)))
                    .From(notaFiscalPropriaItem)
                    .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            // Rendered with the same manager that executes the scalar query below.
            string sql = dbSelectQuery.ToSQLString(em.DatabaseSqlBuilder());
            // Returns the summed PIS base. A manager passed by the caller is left open.
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        #endregion Métodos Públicos
    }
}
