/*
 * Computes receivables figures by building SQL with a fluent query builder, rendering it for the
 * entity manager's database through DatabaseSqlBuilder, and then executing it. The two balance
 * methods add up credit minus debit over credit rows, filtered either by client or by origin
 * control, and return 0 when no row matches. The card fee method picks the most specific fee row
 * that matches brand, network and payment plan. If no row matches, it falls back to the plan's
 * card interest, and then to zero.
 */
using System;
using System.Linq;
using System.Data;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business.Extensions;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Safe.Domain.Entities.Operacao.ContasReceber;

namespace Safe.Business.Operacoes.ContasReceber
{
    public static class ContasReceberBusiness
    {

        /// <summary>
        /// Returns the client's credit balance as SUM(Credito - Debito), wrapped in IsNull so a
        /// client with no rows gets 0 instead of null; for example, rows (100, 30) and (50, 0) give
        /// 120.
        /// </summary>
        public static decimal GetCrCreditoSaldo(Veltatec.Data.Framework.Manager.IEntityManager em, double clienteId)
        {
            CRCreditoVO crCredito = new CRCreditoVO();
            DBSelectQuery sql = DBQuery.Select()
                        .Field(DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBCalc.Minus(DBField.Field(() => crCredito.Credito, crCredito), DBField.Field(() => crCredito.Debito, crCredito))),
                                    DBConst.Decimal(0.0M)))
                        .From(crCredito)
                        .WhereField(() => crCredito.Cliente, crCredito, Compare.Equal, DBConst.Double(clienteId));
            // The SQL is rendered with the builder derived from em, so its syntax matches the
            // provider the manager is configured for.
            string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sqlString);
        }

        /// <summary>
        /// Works the same way as GetCrCreditoSaldo, but sums only the rows whose ControleOrigem
        /// equals controleId after it has been converted to a number.
        /// </summary>
        public static decimal GetCrCreditoValeSaldo(Veltatec.Data.Framework.Manager.IEntityManager em, string controleId)
        {
            CRCreditoVO crCredito = new CRCreditoVO();
            DBSelectQuery sql = DBQuery.Select()
                        .Field(DBFunction.Function(Function.IsNull,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBCalc.Minus(DBField.Field(() => crCredito.Credito, crCredito), DBField.Field(() => crCredito.Debito, crCredito))),
                                    DBConst.Decimal(0.0M)))
                        .From(crCredito)
                        .WhereField(() => crCredito.ControleOrigem, crCredito, Compare.Equal, DBConst.Double(ConvertibleUtils.ToDouble(controleId)));
            string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sqlString);
        }



        /// <summary>
        /// Any of the three lookup arguments may be null; a null argument is treated as id 0, which
        /// matches only wildcard rows in the query below.
        /// </summary>
        public static decimal GetTaxaCartao(IEntityManager em, FinanceiroRedeCartaoVO redeCartao, 
            FinanceiroBandeiraCartaoVO bandeira, FinanceiroPlanosPagamentosVO formaPagamento)
        {

            double bandeiraId = 0;
            if (bandeira != null)
            {
                bandeiraId = ConvertibleUtils.ToDouble(bandeira.Id);
            }

            double redeId = 0;
            if (redeCartao != null)
            {
                redeId = ConvertibleUtils.ToDouble(redeCartao.Id);
            }


            double formaPagamentoId = 0;
            if (formaPagamento != null)
            {
                formaPagamentoId = ConvertibleUtils.ToDouble(formaPagamento.Id);
            }

            FinanceiroTaxaCartaoVO taxaCartao = new FinanceiroTaxaCartaoVO();

            // For each of brand, network and plan, a row matches when its column equals the
            // requested id, is 0 or is null. A row can therefore pin some keys and leave others
            // open. Descending order on the three ids ranks rows with specific ids above rows
            // holding 0, and TopN(1) keeps the first one. For example, for brand 3 the rows
            // (3,0,0) and (0,0,0) both match, and (3,0,0) is chosen.
            DBSelectQuery sql = DBQuery.Select(
                    DBField.Field(() => taxaCartao.Id, taxaCartao),
                    DBField.Field(() => taxaCartao.Taxa, taxaCartao)
                )
                .TopN(1)
                .From(taxaCartao)
                .Where(
                   DBComparison.All(
                        DBComparison.Any(
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.BandeiraId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(bandeiraId)),
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.BandeiraId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(0)),
                            DBComparison.Compare(DBField.Field(() => taxaCartao.BandeiraId, taxaCartao), Compare.Is, DBConst.Null())
                        ),
                        DBComparison.Any(
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.RedeId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(redeId)),
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.RedeId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(0)),
                            DBComparison.Compare(DBField.Field(() => taxaCartao.RedeId, taxaCartao), Compare.Is, DBConst.Null())
                        ),
                        DBComparison.Any(
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.FormaPagamentoId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(formaPagamentoId)),
                            DBComparison.Equal(DBFunction.Coalesce(DBField.Field(() => taxaCartao.FormaPagamentoId, taxaCartao), DBConst.Int32(0)), DBConst.Int32(0)),
                            DBComparison.Compare(DBField.Field(() => taxaCartao.FormaPagamentoId, taxaCartao), Compare.Is, DBConst.Null())
                        )
                    )
                )
                .OrderBy(DBField.Field(() => taxaCartao.BandeiraId, taxaCartao), Order.Descending)
                .OrderBy(DBField.Field(() => taxaCartao.RedeId, taxaCartao), Order.Descending)
                .OrderBy(DBField.Field(() => taxaCartao.FormaPagamentoId, taxaCartao), Order.Descending)
            ;
            string sqlString = sql.ToSQLString(em.DatabaseSqlBuilder(), false);
            System.Data.DataTable dataTable = em.GetDataTable(sqlString);
            // When no fee row matches, the plan's JurosCartao is used if a plan was given;
            // otherwise the fee is 0.
            if (dataTable.Rows.Count > 0)
            {
                // The column is looked up by the name in the Taxa property's column attribute, so
                // the read follows the entity mapping instead of a fixed string.
                decimal taxa = ConvertibleUtils.ToDecimal(dataTable.Rows[0][ManagedEntityUtils.GetColumnAttribute(() => taxaCartao.Taxa).Name]);
                return taxa;
            }
            else if (formaPagamento != null)
            {
                return formaPagamento.JurosCartao;
            }
            return 0;
        }


    }

}
