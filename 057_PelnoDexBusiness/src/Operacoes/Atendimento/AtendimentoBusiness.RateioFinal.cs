/*
 * Spreads a final-level discount, surcharge, other-expenses or freight amount over the items of an
 * atendimento, with separate methods for service items and product items. Each method takes a
 * percentage or an amount and, when only one is given, derives the other from the items'
 * product-level net total. It gives every item a share by applying the percentage to that item's
 * own net value, then puts the rounding residue on a single item so the shares add up to the
 * target. Service-item methods recompute and save the item totals themselves, while product-item
 * methods hand each share to a SetAtendimentoItem… setter together with the open entity manager.
 * Every method runs its writes in one transaction that is rolled back and rethrown on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Spreads a final discount over service items: each item gets descontoPercentual of its
        /// product-level net, the remainder is corrected on one item, and each changed item is
        /// saved with its new DescontoValor, ValorTotalLiquido and ValorUnitarioLiquido.
        /// </summary>
        public static void ExecutarLogicaDescontoFinalAtendimentoServico(IList<ServicoItemVO> servicoItemList, decimal descontoPercentual, decimal descontoValor)
        {
            // Used only to choose between the two branches inside the loop, and both compute the
            // share in the same way.
            decimal valorServicoAtendimentoTemporarioTotal = servicoItemList.Sum(x => x.DescontoValorDisponivel);
            decimal descontoRestante = descontoValor;

            // The base is the product-level net only. Final-level discount, surcharge and other
            // expenses already on the items are left out, so running this again does not compound
            // earlier final values.
            decimal valorLiquidoServicoAtendimentoTemporario = servicoItemList.Sum(x => (x.ValorTotalBruto - x.DescontoProdutoValor + x.AcrescimoProdutoValor + x.OutrasDespesasProdutoValor));

            // When only the amount is given, the percentage is derived from it; when only the
            // percentage is given, the amount is derived. When both are positive, both are used as
            // given: the amount is the target and the percentage yields the shares.
            if (descontoPercentual == 0 && descontoValor > 0)
            {
                descontoPercentual = FinancialsUtils.GetPercentualValue(valorLiquidoServicoAtendimentoTemporario, descontoValor, 5);
            }
            else if (descontoValor == 0 && descontoPercentual > 0)
            {
                descontoValor = FinancialsUtils.GetRealValue(valorLiquidoServicoAtendimentoTemporario, descontoPercentual);
            }

            // Reset here because descontoValor may have been derived just above. The first
            // assignment still holds the value passed in.
            descontoRestante = descontoValor;

            // All saves, including the residue correction, share this transaction, so a failure on
            // any item undoes every item.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    // Checked before a share is added, so the last item that receives a share can
                    // push the total past the target. The residue step then takes the excess back
                    // as a negative remainder.
                    decimal acumuladoDescontoServicoItens = 0;

                    foreach (ServicoItemVO servicoItem in servicoItemList)
                    {
                        // Rebuilt from the product-level values before the share is computed, so a
                        // final discount saved by an earlier run is not part of the base.
                        servicoItem.ValorTotalLiquido = servicoItem.ValorTotalBruto - servicoItem.DescontoProdutoValor + servicoItem.AcrescimoProdutoValor + servicoItem.OutrasDespesasProdutoValor;

                        decimal descontoServicoItem = 0;

                        // A zero target clears the final discount on every item.
                        if (descontoValor == 0)
                        {
                            servicoItem.DescontoValor = 0;
                        }
                        else if (descontoValor > valorServicoAtendimentoTemporarioTotal)
                        {
                            // Once the shares handed out reach the target, later items get no
                            // discount but are still recalculated and saved.
                            if (acumuladoDescontoServicoItens < descontoValor)
                            {
                                descontoServicoItem = FinancialsUtils.GetRealValue(servicoItem.ValorTotalLiquido, descontoPercentual);
                            }

                            servicoItem.DescontoValor = descontoServicoItem;
                            acumuladoDescontoServicoItens += descontoServicoItem;
                        }
                        else
                        {
                            if (acumuladoDescontoServicoItens < descontoValor)
                            {
                                descontoServicoItem = FinancialsUtils.GetRealValue(servicoItem.ValorTotalLiquido, descontoPercentual);
                            }

                            servicoItem.DescontoValor = descontoServicoItem;
                            acumuladoDescontoServicoItens += descontoServicoItem;
                        }

                        // Tracks what is still to be placed. After the loop this is the rounding
                        // gap between the target and the sum of the shares.
                        descontoRestante = descontoRestante - descontoServicoItem;

                        // Any final surcharge and other expenses already on the item are added
                        // back, so only the discount part of the net changes.
                        servicoItem.ValorTotalLiquido = (servicoItem.ValorTotalLiquido - descontoServicoItem) + servicoItem.AcrescimoValor + servicoItem.OutrasDespesasValor;

                        // A Quantidade of zero throws DivideByZeroException on decimal, which
                        // rolls back the whole transaction.
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        // Only these three properties are written. The lambdas name the columns to
                        // update.
                        entityManager.Save(servicoItem, () => servicoItem.DescontoValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    // Example: with a target of 10.00 and shares of 3.33, 3.33 and 3.33, the
                    // remainder is 0.01. If the shares overshoot, the remainder is negative and is
                    // subtracted instead.
                    if (descontoRestante != 0)
                    {
                        // Prefers the last item in list order whose discount is at least the
                        // remainder. Otherwise it takes, among items whose net still exceeds the
                        // remainder, the one with the highest DescontoValorTotal.
                        ServicoItemVO servicoItem =
                                servicoItemList.LastOrDefault(x => x.DescontoValor >= descontoRestante) ??
                                servicoItemList
                                    .Where(x => x.ValorTotalLiquido > descontoRestante)
                                    .OrderByDescending(x => x.DescontoValorTotal)// Itens descendentemente por DescontoValorTotal
                                    .Take(1)
                                    .FirstOrDefault();

                        if (servicoItem == null)
                        {
                            // Reached only when no item qualifies. The exception is caught below,
                            // which rolls back all item saves.
                            throw new Exception("Arredondamento de desconto inválido.");
                        }

                        // The remainder is added to the discount and taken off the net, so
                        // DescontoValor and ValorTotalLiquido stay consistent. The unit price is
                        // then recomputed from the new net.
                        servicoItem.DescontoValor += descontoRestante;
                        servicoItem.ValorTotalLiquido -= descontoRestante;
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        entityManager.Save(servicoItem, () => servicoItem.DescontoValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Product-item version for the final surcharge. Shares come from
        /// GetValorTotalProdutoLiquido, which includes product-level freight, and are written
        /// through SetAtendimentoItemAcrescimo instead of direct saves.
        /// </summary>
        public static void ExecutarLogicaAcrescimoFinalAtendimentoProduto(IList<AtendimentoItemVO> atendimentoItemList, decimal acrescimoPercentual, decimal acrescimoValor)
        {
            // Set from the input and updated again only in the branch that derives the amount.
            // When the percentage is derived instead, the input amount is already the target.
            decimal acrescimoRestante = acrescimoValor;
            decimal valorLiquidoAtendimentoProduto = GetValorAtendimentoSemAcrescimoOuDescontoFinalFromItens(atendimentoItemList);

            if (acrescimoPercentual == 0 && acrescimoValor > 0)
            {
                acrescimoPercentual = FinancialsUtils.GetPercentualValue(valorLiquidoAtendimentoProduto, acrescimoValor, 5);
            }
            else if (acrescimoValor == 0 && acrescimoPercentual > 0)
            {
                acrescimoValor = FinancialsUtils.GetRealValue(valorLiquidoAtendimentoProduto, acrescimoPercentual);
                acrescimoRestante = acrescimoValor;
            }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    decimal acumuladoAcrescimoProdutos = 0;

                    foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
                    {
                        decimal acrescimoProduto = 0;

                        // Once the shares reach the value, later items get no surcharge but are
                        // still saved.
                        if (acrescimoValor != 0 && acumuladoAcrescimoProdutos < acrescimoValor)
                        {
                            acrescimoProduto = FinancialsUtils.GetRealValue(GetValorTotalProdutoLiquido(atendimentoItem), acrescimoPercentual);
                            acumuladoAcrescimoProdutos += acrescimoProduto;
                        }

                        // What is left after the loop is the rounding gap the fallback below
                        // corrects.
                        acrescimoRestante = acrescimoRestante - acrescimoProduto;


                        // The setter receives the open entity manager, so it works inside this
                        // method's transaction.
                        SetAtendimentoItemAcrescimo(entityManager, atendimentoItem, acrescimoProduto);
                    }

                    if (acrescimoRestante != 0)
                    {
                        // Picks the last item whose surcharge stays positive after the remainder
                        // is added, or otherwise the item with the highest AcrescimoValorTotal.
                        // The only case where no item is found is an empty list.
                        AtendimentoItemVO atendimentoItem =
                                atendimentoItemList.LastOrDefault(x => (x.AcrescimoValor + acrescimoRestante) > 0 && x.AcrescimoValor >= acrescimoRestante)
                                ??
                                atendimentoItemList
                                    .OrderByDescending(x => x.AcrescimoValorTotal)// Itens descendentemente por AcrescimoValorTotal
                                    .Take(1)
                                    .FirstOrDefault();

                        if (atendimentoItem == null)
                        {
                            throw new Exception("Arredondamento de acréscimo inválido.");
                        }

                        // The setter takes the item's full surcharge, not a delta. The remainder
                        // is therefore added to the current AcrescimoValor first; for example,
                        // 3.33 plus 0.01 passes 3.34.
                        acrescimoRestante += atendimentoItem.AcrescimoValor;

                        SetAtendimentoItemAcrescimo(entityManager, atendimentoItem, acrescimoRestante);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Service-item version for the final surcharge. It follows the discount method's flow but
        /// rebuilds and saves each item's totals directly.
        /// </summary>
        public static void ExecutarLogicaAcrescimoFinalAtendimentoServico(IList<ServicoItemVO> servicoItemList, decimal acrescimoPercentual, decimal acrescimoValor)
        {
            decimal acrescimoRestante = acrescimoValor;

            // Same product-level base as the service discount method, so final values from earlier
            // runs are ignored.
            decimal valorLiquidoServicoAtendimentoTemporario = servicoItemList.Sum(x => (x.ValorTotalBruto - x.DescontoProdutoValor + x.AcrescimoProdutoValor + x.OutrasDespesasProdutoValor));

            if (acrescimoPercentual == 0 && acrescimoValor > 0)
            {
                acrescimoPercentual = FinancialsUtils.GetPercentualValue(valorLiquidoServicoAtendimentoTemporario, acrescimoValor, 5);
            }
            else if (acrescimoValor == 0 && acrescimoPercentual > 0)
            {
                acrescimoValor = FinancialsUtils.GetRealValue(valorLiquidoServicoAtendimentoTemporario, acrescimoPercentual);
                acrescimoRestante = acrescimoValor;
            }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    decimal acumuladoAcrescimoItens = 0;

                    foreach (ServicoItemVO servicoItem in servicoItemList)
                    {

                        decimal acrescimo = 0;

                        // Reset to the product-level net before the share is computed. The same
                        // four terms as in the discount method are added in a different order.
                        servicoItem.ValorTotalLiquido = servicoItem.ValorTotalBruto + servicoItem.AcrescimoProdutoValor - servicoItem.DescontoProdutoValor + servicoItem.OutrasDespesasProdutoValor;


                        // A zero target clears the final surcharge on every item while still
                        // recomputing and saving its totals.
                        if (acrescimoValor == 0)
                        {
                            servicoItem.AcrescimoValor = 0;
                        }
                        else
                        {
                            // As in the discount method, the check comes before the share is
                            // added, so the last share can overshoot and leave a negative
                            // remainder.
                            if (acumuladoAcrescimoItens < acrescimoValor)
                            {
                                acrescimo = FinancialsUtils.GetRealValue(servicoItem.ValorTotalLiquido, acrescimoPercentual);
                            }

                            servicoItem.AcrescimoValor = acrescimo;
                            acumuladoAcrescimoItens += acrescimo;

                        }

                        acrescimoRestante = acrescimoRestante - acrescimo;

                        // Subtracts the item's existing final discount and adds its existing other
                        // expenses, so the saved net reflects all final-level adjustments.
                        servicoItem.ValorTotalLiquido = (servicoItem.ValorTotalLiquido + acrescimo) - servicoItem.DescontoValor + servicoItem.OutrasDespesasValor;
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        entityManager.Save(servicoItem, () => servicoItem.AcrescimoValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    if (acrescimoRestante != 0)
                    {
                        // Unlike the discount method, the fallback has no net-value filter, so any
                        // non-empty list yields an item.
                        ServicoItemVO servicoItem =
                                servicoItemList.LastOrDefault(x => x.AcrescimoValor >= acrescimoRestante) ??
                                servicoItemList
                                    .OrderByDescending(x => x.AcrescimoValorTotal)// Itens descendentemente por AcrescimoValorTotal
                                    .Take(1)
                                    .FirstOrDefault();

                        if (servicoItem == null)
                        {
                            throw new Exception("Arredondamento de acréscimo inválido.");
                        }

                        // Surcharge and net move together by the remainder, and the unit price is
                        // recomputed from the new net.
                        servicoItem.AcrescimoValor += acrescimoRestante;
                        servicoItem.ValorTotalLiquido += acrescimoRestante;
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        entityManager.Save(servicoItem, () => servicoItem.AcrescimoValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Product-item version for final other expenses. It mirrors the product surcharge method
        /// but writes through SetAtendimentoItemOutrasDespesas.
        /// </summary>
        public static void ExecutarLogicaOutrasDespesasFinalAtendimentoProduto(IList<AtendimentoItemVO> atendimentoItemList, decimal outrasDespesasPercentual, decimal outrasDespesasValor)
        {
            decimal outrasDespesasRestante = outrasDespesasValor;
            decimal valorLiquidoAtendimentoProduto = GetValorAtendimentoSemAcrescimoOuDescontoFinalFromItens(atendimentoItemList);

            if (outrasDespesasPercentual == 0 && outrasDespesasValor > 0)
            {
                outrasDespesasPercentual = FinancialsUtils.GetPercentualValue(valorLiquidoAtendimentoProduto, outrasDespesasValor, 5);
            }
            else if (outrasDespesasValor == 0 && outrasDespesasPercentual > 0)
            {
                outrasDespesasValor = FinancialsUtils.GetRealValue(valorLiquidoAtendimentoProduto, outrasDespesasPercentual);
            }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    decimal acumuladoAcrescimoProdutos = 0;

                    foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
                    {
                        decimal outrasDespesasProduto = 0;

                        // Once the accumulated shares reach the target, later items get a zero
                        // share, which the setter still writes.
                        if (outrasDespesasValor != 0 && acumuladoAcrescimoProdutos < outrasDespesasValor)
                        {
                            outrasDespesasProduto = FinancialsUtils.GetRealValue(GetValorTotalProdutoLiquido(atendimentoItem), outrasDespesasPercentual);
                            acumuladoAcrescimoProdutos += outrasDespesasProduto;
                        }

                        outrasDespesasRestante = outrasDespesasRestante - outrasDespesasProduto;


                        SetAtendimentoItemOutrasDespesas(entityManager, atendimentoItem, outrasDespesasProduto);
                    }

                    if (outrasDespesasRestante != 0)
                    {
                        // Same choice as for the surcharge: the last item whose other expenses
                        // stay positive after the remainder, or otherwise the one with the highest
                        // OutrasDespesasValorTotal.
                        AtendimentoItemVO atendimentoItem =
                                atendimentoItemList.LastOrDefault(x => x.OutrasDespesasValor + outrasDespesasRestante > 0 && x.OutrasDespesasValor >= outrasDespesasRestante)
                                ??
                                atendimentoItemList
                                    .OrderByDescending(x => x.OutrasDespesasValorTotal)// Itens descendentemente por OutrasDespesasValorTotal
                                    .Take(1)
                                    .FirstOrDefault();

                        if (atendimentoItem == null)
                        {
                            throw new Exception("Arredondamento de outras despesas inválido.");
                        }

                        // Turns the remainder into the item's full new amount, because the setter
                        // takes a total rather than a delta.
                        outrasDespesasRestante += atendimentoItem.OutrasDespesasValor;

                        SetAtendimentoItemOutrasDespesas(entityManager, atendimentoItem, outrasDespesasRestante);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Product-item version for final freight. It differs from the surcharge and other-expenses
        /// methods in how it stops once the target is reached.
        /// </summary>
        public static void ExecutarLogicaFreteFinalAtendimentoProduto(IList<AtendimentoItemVO> atendimentoItemList, decimal fretePercentual, decimal freteValor)
        {
            decimal freteRestante = freteValor;
            decimal valorLiquidoAtendimentoProduto = GetValorAtendimentoSemAcrescimoOuDescontoFinalFromItens(atendimentoItemList);

            if (fretePercentual == 0 && freteValor > 0)
            {
                fretePercentual = FinancialsUtils.GetPercentualValue(valorLiquidoAtendimentoProduto, freteValor, 5);
            }
            else if (freteValor == 0 && fretePercentual > 0)
            {
                freteValor = FinancialsUtils.GetRealValue(valorLiquidoAtendimentoProduto, fretePercentual);
            }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    decimal acumuladoAcrescimoProdutos = 0;

                    foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
                    {
                        decimal freteProduto = 0;

                        if (freteValor != 0)
                        {
                            // Leaves the loop instead of assigning zero, so items after this point
                            // are not passed to SetAtendimentoItemFrete and keep whatever freight
                            // they already had.
                            if (acumuladoAcrescimoProdutos >= freteValor)
                            {
                                break;
                            }

                            freteProduto = FinancialsUtils.GetRealValue(GetValorTotalProdutoLiquido(atendimentoItem), fretePercentual);
                            acumuladoAcrescimoProdutos += freteProduto;
                        }

                        // Items reached after the break add nothing here, so the remainder only
                        // reflects shares actually assigned.
                        freteRestante = freteRestante - freteProduto;


                        SetAtendimentoItemFrete(entityManager, atendimentoItem, freteProduto);
                    }

                    if (freteRestante != 0)
                    {
                        // The last item whose freight stays positive after adding the remainder,
                        // or otherwise the item with the highest FreteValorTotal.
                        AtendimentoItemVO atendimentoItem =
                                atendimentoItemList.LastOrDefault(x => x.FreteValor + freteRestante > 0 && x.FreteValor >= freteRestante)
                                ??
                                atendimentoItemList
                                    .OrderByDescending(x => x.FreteValorTotal)// Itens descendentemente por FreteValorTotal
                                    .Take(1)
                                    .FirstOrDefault();

                        if (atendimentoItem == null)
                        {
                            throw new Exception("Arredondamento de outras despesas inválido.");
                        }

                        // Converted to the item's full new freight before the setter call, as in
                        // the other product methods.
                        freteRestante += atendimentoItem.FreteValor;

                        SetAtendimentoItemFrete(entityManager, atendimentoItem, freteRestante);
                    }

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Product-level net of the whole list: gross minus product discount plus product
        /// surcharge, other expenses and freight. Final-level values are excluded. An empty list
        /// gives zero.
        /// </summary>
        private static decimal GetValorAtendimentoSemAcrescimoOuDescontoFinalFromItens(IList<AtendimentoItemVO> atendimentoItemList)
        {
            return atendimentoItemList.Sum(x => (x.ValorTotalBruto - x.DescontoProdutoValor + x.AcrescimoProdutoValor + x.OutrasDespesasProdutoValor + x.FreteProdutoValor));
        }

        /// <summary>
        /// Per-item form of the same sum. It is the base each product share is computed from, so
        /// the shares are proportional to the same values as the total.
        /// </summary>
        private static decimal GetValorTotalProdutoLiquido(AtendimentoItemVO pAtendimentoItem)
        {
            return pAtendimentoItem.ValorTotalBruto - pAtendimentoItem.DescontoProdutoValor + pAtendimentoItem.AcrescimoProdutoValor + pAtendimentoItem.OutrasDespesasProdutoValor + pAtendimentoItem.FreteProdutoValor;
        }

        /// <summary>
        /// Adds the final-level discount, surcharge, other expenses and freight to the
        /// product-level net of one item.
        /// </summary>
        private static decimal GetValorTotalFinalLiquido(AtendimentoItemVO pAtendimentoItem)
        {
            return GetValorTotalProdutoLiquido(pAtendimentoItem) - pAtendimentoItem.DescontoValor + pAtendimentoItem.AcrescimoValor + pAtendimentoItem.OutrasDespesasValor + pAtendimentoItem.FreteValor;
        }

        /// <summary>
        /// Gross value less both the product-level and the final-level discount. Surcharges, other
        /// expenses and freight play no part.
        /// </summary>
        private static decimal GetBaseCalculoIpi(AtendimentoItemVO pAtendimentoItem)
        {
            return pAtendimentoItem.ValorTotalBruto - pAtendimentoItem.DescontoProdutoValor - pAtendimentoItem.DescontoValor;
        }

        private static void ValidarAtendimentoItemDescontoAcrescimoOutrasDespesasFinal(AtendimentoItemVO atendimentoItem)
        {

        }
    }
}
