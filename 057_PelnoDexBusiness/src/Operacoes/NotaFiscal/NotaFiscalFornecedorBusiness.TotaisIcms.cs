/*
 * Computes per-invoice aggregates over the item rows of a supplier invoice: how many distinct
 * items it has, their summed quantity, and the summed ICMS base, ICMS value, ICMS-ST base and
 * ICMS-ST value. Every query selects from the item table and filters by the same five-part key
 * taken from the invoice: number, series, model id, person id and company id. The result is one
 * scalar per query. Most totals come in pairs. One overload opens and disposes its own entity
 * manager, and the other runs on a manager the caller already holds, so several totals can be read
 * through one manager.
 */
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        /// <summary>
        /// Returns the number of distinct item ids whose parent invoice matches all five key fields
        /// of the given invoice. If Modelo, Pessoa or Empresa on the argument is null, reading its
        /// Id throws before any SQL is built.
        /// </summary>
        public static int GetProdutosCount(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // The using block disposes the manager when the count returns or when the query
            // throws.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // This empty item instance holds no data. It only serves as a template: the
                // lambdas and TableAttribute.Name read column and table names from it.
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

                // WhereField starts the filter and each AndWhere adds a condition joined by AND,
                // so a row must match number, series, model, person and company together. Each
                // condition is qualified with the item table name.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBAggregate.Aggregate(AggregateFunction.CountDistinct,
                    DBField.Field(() => notaFiscalFornecedorItem.Id))).
                    From(notaFiscalFornecedorItem).
                    WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

                // The query object is rendered to SQL text through the builder that the entity
                // manager supplies for its database, and only then executed.
                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());
                // COUNT DISTINCT returns a row even when nothing matches, so an invoice with no
                // items yields 0. Counting distinct ids means a repeated id is counted once.
                return DataUtils.ExecuteScalar<int>(entityManager, sql);
            }
        }

        /// <summary>
        /// Sums the Quantidade column over the invoice's items, using the same five-field filter as
        /// the count above. For example, items with quantities 2.5 and 4 give 6.5. This is a sum of
        /// quantities, not a count of rows.
        /// </summary>
        public static decimal GetQuantidadeItensCount(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

                // Here the SUM is taken bare, with no ISNULL around it, so when no item matches
                // the database returns NULL rather than 0.
                DBSelectQuery select = DBQuery.Select().
                    Field(DBAggregate.Aggregate(AggregateFunction.Sum,
                    DBField.Field(() => notaFiscalFornecedorItem.Quantidade))).
                    From(notaFiscalFornecedorItem).
                    WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                    AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

                string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());
                return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// Opens a manager only for the duration of this call and hands it to the overload that
        /// takes one.
        /// </summary>
        public static decimal GetTotalBaseIcms(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDexEntity)))
            {
                return GetTotalBaseIcms(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums BaseCalculoIcms over the invoice's items on the caller's manager. The caller keeps
        /// ownership of that manager, and nothing here disposes it.
        /// </summary>
        public static decimal GetTotalBaseIcms(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // This instance is used only as a template that names the table and columns for the
            // query.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // SUM over zero rows is NULL in SQL, so ISNULL(…, 0.00) makes an invoice with no
            // matching items return 0.00. With items at bases 100.00 and 50.50 the result is
            // 150.50.
            DBSelectQuery select = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.ISNULL,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoIcms)),
                        DBConst.Decimal(0.00M))).
                From(notaFiscalFornecedorItem).
                WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // The SQL dialect comes from the supplied manager, so the same query object renders
            // for whatever database that manager targets.
            string sql = select.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Convenience form that creates and disposes its own manager and delegates to the
        /// two-argument GetTotalIcms.
        /// </summary>
        public static decimal GetTotalIcms(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDexEntity)))
            {
                return GetTotalIcms(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums IcmsValor over the items matching the invoice's five key fields, on a manager the
        /// caller owns.
        /// </summary>
        public static decimal GetTotalIcms(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // The layout is the same as the base total above and differs only in the summed
            // column. The ISNULL default again turns an empty item set into 0.00 instead of NULL.
            DBSelectQuery select = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.ISNULL,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => notaFiscalFornecedorItem.IcmsValor)),
                        DBConst.Decimal(0.00M))).
                From(notaFiscalFornecedorItem).
                WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            string sql = select.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Opens a manager for the call and delegates to the overload that accepts one, which
        /// computes the ICMS-ST base total.
        /// </summary>
        public static decimal GetTotalBaseIcmsSt(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDexEntity)))
            {
                return GetTotalBaseIcmsSt(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums BaseCalculoIcmsSt over the invoice's items. The caller supplies the manager and
        /// remains responsible for disposing it.
        /// </summary>
        public static decimal GetTotalBaseIcmsSt(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // Any change to the five-field filter has to be repeated in every query in this file,
            // because each method builds its own copy of it.
            DBSelectQuery select = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.ISNULL,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => notaFiscalFornecedorItem.BaseCalculoIcmsSt)),
                        DBConst.Decimal(0.00M))).
                From(notaFiscalFornecedorItem).
                WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        /// <summary>
        /// Creates and disposes a manager around a call to the two-argument GetTotalIcmsSt.
        /// </summary>
        public static decimal GetTotalIcmsSt(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDexEntity)))
            {
                return GetTotalIcmsSt(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums IcmsStValor over the matching items, with 0.00 when none match. It uses the
        /// caller's manager and the same key filter as the other totals.
        /// </summary>
        public static decimal GetTotalIcmsSt(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // Only the summed column sets this query apart from the ICMS-ST base query. For
            // example, items with ST values 12.30 and 7.70 total 20.00.
            DBSelectQuery select = DBQuery.Select().
                Field(DBFunction.Function(Veltatec.Data.SqlBuilder.Function.ISNULL,
                    DBAggregate.Aggregate(AggregateFunction.Sum,
                        DBField.Field(() => notaFiscalFornecedorItem.IcmsStValor)),
                        DBConst.Decimal(0.00M))).
                From(notaFiscalFornecedorItem).
                WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)).
                AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            string sql = select.ToSQLString(entityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        /// <summary>
        /// Wraps the two-argument GetTotalIcmsDesonerado in its own short-lived manager, in the
        /// same way as the other single-argument totals.
        /// </summary>
        public static decimal GetTotalIcmsDesonerado(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDexEntity)))
            {
                // The result is returned inside the using block, so the manager stays open for the
                // whole inner call and is disposed only after it returns.
                return GetTotalIcmsDesonerado(entityManager, notaFiscalFornecedor);
            }
        }
    }
}
