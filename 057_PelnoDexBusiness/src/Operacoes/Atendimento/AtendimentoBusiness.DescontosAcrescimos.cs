/*
 * Computes discount and surcharge totals and percentages for an atendimento by summing columns of
 * its service items and product items in the database. Each query method filters rows by the
 * atendimento's Id, its Empresa's Id and Estado equal to Valido, wraps SUM in COALESCE so that no
 * matching rows yields zero, renders the query to SQL with the entity manager's builder, and reads
 * one decimal. Most total methods come in pairs: one opens and disposes its own entity manager,
 * and the other takes the caller's so several sums can run on one manager. Percentage methods
 * scale a discount or surcharge total by 100 over a base and return zero when the base is zero.
 * Composite totals add item-level and final amounts.
 */
using PelnoDex.Business.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Linq;

using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums;
using System.Transactions;
using Newtonsoft.Json;
using Ext.Net;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        ///<summary>
        ///Pegar o valor total líquido sem desconto final dos serviços
        /// Sofre Acréscimo
        /// </summary>
        public static decimal GetValorTotalLiquidoSemDescontoFinalServico(AtendimentoVO atendimento)
        {
            // The entity manager lives only for this one query; the SQL is executed inside the
            // using, so the result is read before disposal.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
            // The fresh instance gives the lambdas and From a table and columns to refer to; the
            // filter values come from atendimento, not from this object.
            ServicoItemVO servicoItem = new ServicoItemVO();
           // Per row this is ValorTotalBruto - DescontoProdutoValor + AcrescimoProdutoValor +
           // OutrasDespesasProdutoValor, then summed. For example, gross 100, item discount 10,
           // surcharge 5 and other expenses 2 give 97; with a second row of 50 the sum is 147.
           // DescontoValor is not subtracted, which makes this the base the final percentages
           // divide by. In SQL a NULL in any of the four columns makes that row's expression NULL,
           // and SUM skips it.
           DBSelectQuery Query = DBQuery.Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(
                            DBCalc.Plus(
                                DBCalc.Plus(
                                    DBCalc.Minus(
                                        DBField.Field(() => servicoItem.ValorTotalBruto),
                                        DBField.Field(() => servicoItem.DescontoProdutoValor)),
                                    DBField.Field(() => servicoItem.AcrescimoProdutoValor)),
                                DBField.Field(() => servicoItem.OutrasDespesasProdutoValor))),
                    DBConst.Decimal(decimal.Zero)
                    )
                    )
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            // COALESCE turns the NULL that SUM returns over zero rows into 0, so
            // ExecuteScalar<decimal> gets a number for an atendimento without valid service items.
            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        ///<summary>
        ///Pegar o valor total líquido sem desconto final dos produtos
        /// Sofre Acréscimo
        /// </summary>
        public static decimal GetValorTotalLiquidoSemDescontoFinalProduto(AtendimentoVO atendimento)
        {
            // Same single-query lifetime as the service version: a new manager is opened and
            // disposed around this one sum.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
            // Product counterpart of the service base: same arithmetic, but over AtendimentoItemVO
            // rows and with AtendimentoItemEstadoEnum.Valido as the state filter.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            // For example, two valid items with (gross 200, discount 20, surcharge 0, other 0) and
            // (50, 0, 5, 0) give 180 + 55 = 235.
            DBSelectQuery Query = DBQuery.Select()
                 .Field(
                     DBFunction.Coalesce(
                        DBAggregate.Sum(
                            DBCalc.Plus(
                                DBCalc.Plus(
                                    DBCalc.Minus(
                                        DBField.Field(() => atendimentoItem.ValorTotalBruto),
                                        DBField.Field(() => atendimentoItem.DescontoProdutoValor)),
                                    DBField.Field(() => atendimentoItem.AcrescimoProdutoValor)),
                                DBField.Field(() => atendimentoItem.OutrasDespesasProdutoValor))),
                     DBConst.Decimal(decimal.Zero)
                     )
                     )
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            // The zero fallback from COALESCE applies here too, so an atendimento with no valid
            // product items returns 0.
            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
            }
        }

        /// <summary>
        /// Final service discount as a percentage of the service base from
        /// GetValorTotalLiquidoSemDescontoFinalServico. Each callee opens its own entity manager,
        /// so this runs two separate queries. Example: final discount 14.70 over a base of 147
        /// gives 10.
        /// </summary>
        public static decimal GetDescontoPercentualServicoFinal(AtendimentoVO atendimento)
        {
            decimal total_desconto = GetTotalDescontoServicoFinal(atendimento);
            decimal total_bruto = GetValorTotalLiquidoSemDescontoFinalServico(atendimento);
            // The guard avoids a DivideByZeroException when there are no valid items or their base
            // sums to zero; the percentage is then reported as 0.
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }
        /// <summary>
        /// Product mirror of the final service percentage, for example 23.50 final discount over a
        /// base of 235 gives 10.
        /// </summary>
        public static decimal GetDescontoPercentualProdutoFinal(AtendimentoVO atendimento)
        {
            decimal total_desconto = GetTotalDescontoProdutoFinal(atendimento);
            decimal total_bruto = GetValorTotalLiquidoSemDescontoFinalProduto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }

        /// <summary>
        /// Reads the discount amounts from the atendimento object's own properties rather than
        /// querying the items, so the result reflects whatever values that instance currently
        /// holds. Example: 20 + 10 over a gross total of 300 gives 10.
        /// </summary>
        public static decimal GetDescontoPercentualServico(AtendimentoVO atendimento)
        {
            decimal total_desconto = atendimento.DescontoServicoValor +atendimento.DescontoServicoValorFinal;
            decimal total_bruto = GetValorTotalBruto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }
        /// <summary>
        /// Uses the same GetValorTotalBruto(atendimento) denominator as the service version, with
        /// the product discount fields in the numerator.
        /// </summary>
        public static decimal GetDescontoPercentualProduto(AtendimentoVO atendimento)
        {
            decimal total_desconto = atendimento.DescontoProdutoValor + atendimento.DescontoProdutoValorFinal;
            decimal total_bruto = GetValorTotalBruto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }

        /// <summary>
        /// Pega o total de desconto final - servico final + produto final
        /// </summary>
        public static decimal GetTotalDescontoFinal(AtendimentoVO atendimento)
        {
            // Convenience overload that opens a manager and passes it on, so both final sums run
            // on the same manager.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoFinal(em, atendimento);
            }
        }
        /// <summary>
        /// Final product discount plus final service discount, each a SUM of DescontoValor on its
        /// own item table.
        /// </summary>
        public static decimal GetTotalDescontoFinal(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalDescontoProdutoFinal(em, atendimento) + GetTotalDescontoServicoFinal(em, atendimento);
        }

        /// <summary>
        /// Pega o total de desconto simples do atendimento - produto + serviço
        /// </summary>
        public static decimal GetTotalDesconto(AtendimentoVO atendimento)
        {
            // Each callee adds item and final amounts, so the result is service item + service
            // final + product item + product final, which is four queries on one manager.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoServico(em, atendimento) + GetTotalDescontoProduto(em, atendimento);
            }
        }
       
        /// <summary>
        /// Same four-part sum as the overload above, but on the caller's manager, which stays open
        /// after the call.
        /// </summary>
        public static decimal GetTotalDesconto(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalDescontoServico(em, atendimento) + GetTotalDescontoProduto(em, atendimento);
        }

        public static decimal GetTotalDescontoServico(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // Service discount = SUM(DescontoProdutoValor) + SUM(DescontoValor) over valid
                // service items. For example, 10 and 14.70 give 24.70.
                return GetTotalDescontoServicoItem(em, atendimento) + GetTotalDescontoServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Same two sums on the caller's manager.
        /// </summary>
        public static decimal GetTotalDescontoServico(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalDescontoServicoItem(em, atendimento) + GetTotalDescontoServicoFinal(em, atendimento);
        }

        /// <summary>
        /// Pega o total de desconto final do serviço 
        /// </summary>
        public static decimal GetTotalDescontoServicoFinal(AtendimentoVO atendimento)
        {
            // Opens a manager only for this one query and disposes it after the value is read.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Sums DescontoValor, the final discount column, which the base query at
        /// GetValorTotalLiquidoSemDescontoFinalServico leaves out.
        /// </summary>
        public static decimal GetTotalDescontoServicoFinal(IEntityManager em, AtendimentoVO atendimento)
        {
            ServicoItemVO servicoItem = new ServicoItemVO();
            DBSelectQuery Query = DBQuery.Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => servicoItem.DescontoValor))
                    , DBConst.Decimal(decimal.Zero))
                    )
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Self-contained overload for the item-level service discount.
        /// </summary>
        public static decimal GetTotalDescontoServicoItem(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoServicoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Sums DescontoProdutoValor, the same column the service base query subtracts per row.
        /// </summary>
        public static decimal GetTotalDescontoServicoItem(IEntityManager em, AtendimentoVO atendimento)
        {
            ServicoItemVO servicoItem = new ServicoItemVO();
            DBSelectQuery Query = DBQuery.Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => servicoItem.DescontoProdutoValor))
                    , DBConst.Decimal(decimal.Zero))
                    )
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Pega o total de desconto do produto - produto + produto final
        /// </summary>
        public static decimal GetTotalDescontoProduto(AtendimentoVO atendimento)
        {
            // Product discount = SUM(DescontoProdutoValor) + SUM(DescontoValor) over valid product
            // items, both on one manager.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoProdutoItem(em,atendimento) + GetTotalDescontoProdutoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Caller-managed variant; the caller keeps ownership of the manager.
        /// </summary>
        public static decimal GetTotalDescontoProduto(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalDescontoProdutoItem(em, atendimento) + GetTotalDescontoProdutoFinal(em, atendimento);
        }

        /// <summary>
        /// Pega o total de desconto final do produto 
        /// </summary>
        public static decimal GetTotalDescontoProdutoFinal(AtendimentoVO atendimento)
        {
            // Opens and disposes a manager around the final product discount query.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoProdutoFinal(em,atendimento);
            }
        }

        /// <summary>
        /// Product counterpart of the final service discount: sums DescontoValor over valid
        /// AtendimentoItemVO rows and falls back to 0 when there are none.
        /// </summary>
        public static decimal GetTotalDescontoProdutoFinal(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            DBSelectQuery Query = DBQuery.Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => atendimentoItem.DescontoValor))
                    , DBConst.Decimal(decimal.Zero))
                    )
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Self-contained overload for the item-level product discount.
        /// </summary>
        public static decimal GetTotalDescontoProdutoItem(AtendimentoVO atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalDescontoProdutoItem(em, atendimento);
            }
        }

        /// <summary>
        /// Sums DescontoProdutoValor over valid product items; this is the column the product base
        /// query subtracts per row.
        /// </summary>
        public static decimal GetTotalDescontoProdutoItem(IEntityManager em, AtendimentoVO atendimento)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            DBSelectQuery Query = DBQuery.Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => atendimentoItem.DescontoProdutoValor))
                    , DBConst.Decimal(decimal.Zero))
                    )
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            string sql = Query.ToSQLString(em.DatabaseSqlBuilder(), false);
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Final service surcharge as a percentage of the same service base used for the discount
        /// percentage. Example: surcharge 7.35 over 147 gives 5. A zero base returns 0.
        /// </summary>
        public static decimal GetAcrescimoPercentualServicoFinal(AtendimentoVO atendimento)
        {
            decimal total_acrescimo = GetTotalAcrescimoServicoFinal(atendimento);
            decimal total_bruto = GetValorTotalLiquidoSemDescontoFinalServico(atendimento);
            return (total_bruto != decimal.Zero ? ((total_acrescimo * 100) / total_bruto) : decimal.Zero);
        }
        /// <summary>
        /// Product mirror: final product surcharge over the product base, which also returns 0 when
        /// the base is zero.
        /// </summary>
        public static decimal GetAcrescimoPercentualProdutoFinal(AtendimentoVO atendimento)
        {
            decimal total_acrescimo = GetTotalAcrescimoProdutoFinal(atendimento);
            decimal total_bruto = GetValorTotalLiquidoSemDescontoFinalProduto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_acrescimo * 100) / total_bruto) : decimal.Zero);
        }

        /// <summary>
        /// total_desconto here holds the surcharge sum, AcrescimoServicoValor plus
        /// AcrescimoServicoValorFinal, which is read from the in-memory object. Example: 9 + 6 over
        /// 300 gives 5.
        /// </summary>
        public static decimal GetAcrescimoPercentualServico(AtendimentoVO atendimento)
        {
            decimal total_desconto = atendimento.AcrescimoServicoValor + atendimento.AcrescimoServicoValorFinal;
            decimal total_bruto = GetValorTotalBruto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }
        /// <summary>
        /// The same pattern for product surcharges, sharing the GetValorTotalBruto denominator with
        /// the service version.
        /// </summary>
        public static decimal GetAcrescimoPercentualProduto(AtendimentoVO atendimento)
        {
            decimal total_desconto = atendimento.AcrescimoProdutoValor + atendimento.AcrescimoProdutoValorFinal;
            decimal total_bruto = GetValorTotalBruto(atendimento);
            return (total_bruto != decimal.Zero ? ((total_desconto * 100) / total_bruto) : decimal.Zero);
        }

        /// <summary>
        /// Pega o total de acréscimo simples do atendimento - produto + serviço
        /// </summary>
        public static decimal GetTotalAcrescimo(AtendimentoVO atendimento)
        {
            // The service part and the product part are summed on one manager that this overload
            // opens and disposes.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalAcrescimoServico(em, atendimento) + GetTotalAcrescimoProduto(em, atendimento);
            }
        }

        /// <summary>
        /// The same sum, on the caller's manager.
        /// </summary>
        public static decimal GetTotalAcrescimo(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalAcrescimoServico(em, atendimento) + GetTotalAcrescimoProduto(em, atendimento);
        }

        /// <summary>
        /// Pega o total de acréscimo final - servico final + produto final
        /// </summary>
        public static decimal GetTotalAcrescimoFinal(AtendimentoVO atendimento)
        {
            // Opens a manager so that the final product and final service surcharge sums share it.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalAcrescimoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Final product surcharge plus final service surcharge on the given manager.
        /// </summary>
        public static decimal GetTotalAcrescimoFinal(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalAcrescimoProdutoFinal(em, atendimento) + GetTotalAcrescimoServicoFinal(em, atendimento);
        }

        /// <summary>
        /// Pega o total de acréscimo do serviço - serviço + serviço final
        /// </summary>
        public static decimal GetTotalAcrescimoServico(AtendimentoVO atendimento)
        {
            // Service surcharge = item-level part + final part, both computed on the manager
            // opened here.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetTotalAcrescimoServicoItem(em, atendimento) + GetTotalAcrescimoServicoFinal(em, atendimento);
            }
        }

        /// <summary>
        /// Caller-managed variant of the service surcharge total; the caller disposes the manager.
        /// </summary>
        public static decimal GetTotalAcrescimoServico(IEntityManager em, AtendimentoVO atendimento)
        {
            return GetTotalAcrescimoServicoItem(em, atendimento) + GetTotalAcrescimoServicoFinal(em, atendimento);
        }
    }
}
