/*
 * Computes monetary totals for a supplier invoice by summing one item column in the database for
 * the invoice's items. Each total method builds a SELECT ISNULL(SUM(column), 0.00) query over the
 * item table and renders it to SQL text with the dialect builder from the entity manager. It then
 * runs the query as a scalar and returns the result as a decimal. Every query uses the same
 * five-part filter on the parent invoice key: Numero, Serie, Modelo.Id, Pessoa.Id and Empresa.Id.
 * The overloads that take only the invoice open their own entity manager, delegate to the
 * two-argument overload and dispose the manager afterwards. No state is kept between calls.
 */
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Serialization;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Fiscal;
using System;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        #region Métodos públicos

        #region GetTotalizador

        #region GetTotalIcmsDesonerado

        /// <summary>
        /// Returns the summed IcmsDesoneradoValor of the invoice's items, or 0.00 when no item row
        /// matches. For example, two items holding 10.00 and 5.50 yield 15.50. The caller's entity
        /// manager is used as is and is not disposed here.
        /// </summary>
        public static decimal GetTotalIcmsDesonerado(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // This empty item instance is only a template: the lambdas below read its property
            // paths to name columns, and TableAttribute supplies the table name. Its property
            // values are never sent to the database.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // SUM yields NULL when no row passes the filter, so the ISNULL wrapper with the 0.00
            // constant is what lets an invoice with no items return zero. The five equality
            // conditions together identify one invoice. Dropping any one of them could mix in
            // items from another invoice with the same number under a different series, model,
            // supplier or company. Modelo, Pessoa and Empresa on the invoice must be non-null, or
            // reading their Id throws before any SQL is built.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.IcmsDesoneradoValor)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // The invoice key values are embedded as DBConst literals, so the SQL text is complete
            // here and carries no separate parameters. The dialect comes from the manager that
            // will run it.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // The single scalar cell is converted to decimal. Because of the ISNULL wrapper, the
            // cell holds a number even for an empty item set.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalFcp

        /// <summary>
        /// Sums FcpValor over the invoice's items with the same filter and zero fallback as the
        /// other totals. Items with FcpValor 1.50 and 2.25 give 3.75. An invoice without items
        /// gives 0.00.
        /// </summary>
        public static decimal GetTotalFcp(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Template instance used only for column and table names in the query.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // Only the aggregated column differs from the other totals. The key columns and the
            // comparison types must stay aligned with the invoice values: Numero, Pessoa.Id and
            // Empresa.Id are compared as Int32, while Serie and Modelo.Id are compared as strings.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.FcpValor)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // The SQL is rendered in the dialect of the supplied manager.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // Runs on the caller's manager, so it takes part in whatever connection state that
            // manager holds.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalFcpSt

        /// <summary>
        /// Sums FcpStValor over the invoice's items, returning 0.00 for no matches. For example, a
        /// single item with 4.00 returns 4.00.
        /// </summary>
        public static decimal GetTotalFcpSt(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Template instance that supplies the table name and the column expressions.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // This is the same invoice filter used by every total here. If the invoice key gains a
            // column, each query in this file needs the extra condition.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.FcpStValor)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // Builds the SQL text for the current database dialect.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // Returns the aggregated value as a decimal.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalProdutos

        /// <summary>
        /// Convenience overload for callers without an entity manager. It creates one for
        /// PelnoDexEntity, so each call opens and closes its own manager instead of sharing the
        /// caller's.
        /// </summary>
        public static decimal GetTotalProdutos(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // The using block disposes the manager even when the query throws.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The result is computed entirely by the two-argument overload before the manager
                // is disposed.
                return GetTotalProdutos(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums ValorTotalBruto, the gross item value, over the invoice's items. Items of 100.00
        /// and 250.00 give 350.00.
        /// </summary>
        public static decimal GetTotalProdutos(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Used only to derive the item table and column names.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // The ISNULL fallback makes an invoice without items report a product total of 0.00
            // instead of failing on NULL.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.ValorTotalBruto)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // Renders the query using the manager's SQL builder.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // Executes on the supplied manager and returns the decimal sum.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalFrete

        /// <summary>
        /// Opens a dedicated entity manager and returns the freight total computed by the
        /// two-argument overload.
        /// </summary>
        public static decimal GetTotalFrete(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Disposed at the end of the using block, whether the call succeeds or throws.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Delegation keeps the query defined in one place.
                return GetTotalFrete(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums FreteValor over the invoice's items. With item freights of 3.00, 0.00 and 7.00 the
        /// result is 10.00.
        /// </summary>
        public static decimal GetTotalFrete(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Template instance used only as a naming source.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // Filters on all five invoice key columns and replaces a NULL sum with 0.00.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.FreteValor)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // Produces SQL text in the dialect of the given manager.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // Returns the freight sum as a decimal.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalDesconto

        /// <summary>
        /// Manager-owning overload for the discount total. It follows the same open, delegate and
        /// dispose pattern as the other single-argument overloads.
        /// </summary>
        public static decimal GetTotalDesconto(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Creates a manager scoped to this one call.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Returns the discount sum computed by the two-argument overload.
                return GetTotalDesconto(entityManager, notaFiscalFornecedor);
            }
        }

        /// <summary>
        /// Sums DescontoValor over the invoice's items. Discounts of 2.00 and 0.50 give 2.50, and
        /// no items give 0.00.
        /// </summary>
        public static decimal GetTotalDesconto(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Template instance for table and column names only.
            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();

            // Same key filter and zero fallback as the other totals. Only the summed column
            // changes.
            DBSelectQuery dbq = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(
                            AggregateFunction.SUM,
                            DBField.Field(() => notaFiscalFornecedorItem.DescontoValor)
                        ),
                        DBConst.Decimal(0.00M)
                    )
                )
                .From(notaFiscalFornecedorItem)
                .WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Numero))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Serie))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.EQUAL, DBConst.String(notaFiscalFornecedor.Modelo.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
                .AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.EQUAL, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

            // Converts the query to SQL for the manager's database.
            string sql = dbq.ToSQLString(entityManager.DatabaseSqlBuilder());
            // Returns the discount total as a decimal.
            return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
        }

        #endregion

        #region GetTotalOutrasDespesas

        /// <summary>
        /// Opens its own entity manager and returns the other-expenses total from the overload that
        /// takes a manager.
        /// </summary>
        public static decimal GetTotalOutrasDespesas(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // The manager lives only for this call and is disposed by the using block.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The two-argument overload does the summing, on the manager created above.
                return GetTotalOutrasDespesas(entityManager, notaFiscalFornecedor);
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
