/*
 * Recomputes final-level adjustments on a service order's lines and saves them. The other-expenses
 * routine spreads a charge over the service lines one by one. It adds up what it hands out and
 * puts any rounding remainder on a single line, all inside one transaction. The Zerar methods
 * reset discount, surcharge or other expenses by calling the service and product routines with
 * zero percentage and value, then may refresh the header totals. The internal Set methods change
 * one adjustment on a product line, rebuild its net with IPI added last, validate it and save it
 * through the caller's entity manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Either input may be zero. With only a value, the percentage is derived from the services
        /// total. With only a percentage, the value is derived from it. When both are given they
        /// are used as they are, and when both are zero every line's other expenses is set to 0.
        /// The services total and each line's share are both taken on the net before line-level
        /// discount and surcharge, so they agree. List items are changed in place and stay changed
        /// even if the transaction rolls back.
        /// </summary>
        public static void ExecutarLogicaOutrasDespesasFinalAtendimentoServico(IList<ServicoItemVO> servicoItemList, decimal outrasDespesasPercentual, decimal outrasDespesasValor)
        {
            decimal outrasDespesasRestante = outrasDespesasValor;

            decimal valorTotalServicos = servicoItemList.Sum(x => x.ValorTotalBruto - x.DescontoProdutoValor + x.AcrescimoProdutoValor + x.OutrasDespesasProdutoValor);
            if (outrasDespesasPercentual == 0 && outrasDespesasValor > 0)
            {
                outrasDespesasPercentual = FinancialsUtils.GetPercentualValue(valorTotalServicos, outrasDespesasValor, 5);
            }
            else if (outrasDespesasValor == 0 && outrasDespesasPercentual > 0)
            {
                outrasDespesasValor = FinancialsUtils.GetRealValue(valorTotalServicos, outrasDespesasPercentual);
                // The remainder must start from the derived value. If it stayed 0, every charged
                // amount would drive it negative and the correction step would pull the whole
                // charge back off one line.
                outrasDespesasRestante = outrasDespesasValor;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    decimal totalOutrasDespesasCalculado = 0;
                    foreach (ServicoItemVO servicoItem in servicoItemList)
                    {
                        // The net is rebuilt from gross and product-level adjustments on every
                        // run, so an earlier other-expenses charge or final discount or surcharge
                        // is not compounded.
                        servicoItem.ValorTotalLiquido = servicoItem.ValorTotalBruto + servicoItem.AcrescimoProdutoValor - servicoItem.DescontoProdutoValor + servicoItem.OutrasDespesasProdutoValor;

                        decimal outrasDespesasItem = 0;
                        if (outrasDespesasValor == 0)
                        {
                            servicoItem.OutrasDespesasValor = 0;
                        }
                        else
                        {
                            // Once the distributed amount reaches the requested value, later lines
                            // get no charge but are still recalculated and saved.
                            // Each line's share is the percentage of its own net total, so
                            // rounding per line can leave a few cents that the remainder step puts
                            // on one line.
                            if (totalOutrasDespesasCalculado < outrasDespesasValor)
                                outrasDespesasItem = FinancialsUtils.GetRealValue(servicoItem.ValorTotalLiquido, outrasDespesasPercentual);

                            servicoItem.OutrasDespesasValor = outrasDespesasItem;
                            totalOutrasDespesasCalculado += outrasDespesasItem;
                        }
                        // The remainder is tracked against the requested value, or the
                        // percentage-derived one when only a percentage was given.
                        outrasDespesasRestante -= outrasDespesasItem;

                        // Line-level final surcharge and discount are applied after the share is
                        // computed, so they never change the share.
                        servicoItem.ValorTotalLiquido += outrasDespesasItem + servicoItem.AcrescimoValor - servicoItem.DescontoValor;
                        // A zero Quantidade makes this decimal division throw, which rolls back
                        // every save in the batch.
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        // Only these three columns are written; other fields changed in memory are
                        // not saved here.
                        em.Save(servicoItem, () => servicoItem.OutrasDespesasValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    // Example: a value of 10.00 over three lines with a net of 30.00 each gives a
                    // percentage near 11.111. If each share rounds to 3.33, the sum is 9.99 and
                    // 0.01 remains, so the last line with a share of at least 0.01 becomes 3.34.
                    // The remainder can also be negative when the last charged line pushes the
                    // total past the requested value.
                    if (outrasDespesasRestante != 0)
                    {
                        // For a negative remainder every line with a non-negative share matches,
                        // so the last such line is taken. The fallback picks the line with the
                        // largest OutrasDespesasValorTotal and finds one whenever the list is
                        // non-empty. The exception below is therefore reached only for an empty
                        // list with a nonzero remainder.
                        ServicoItemVO servicoItem = servicoItemList.LastOrDefault(x => x.OutrasDespesasValor >= outrasDespesasRestante) ?? servicoItemList.OrderByDescending(x => x.OutrasDespesasValorTotal).Take(1).FirstOrDefault();

                        if (servicoItem == null)
                            throw new Exception("Arredondamento de outras despesas inválido.");

                        servicoItem.OutrasDespesasValor += outrasDespesasRestante;
                        servicoItem.ValorTotalLiquido += outrasDespesasRestante;
                        servicoItem.ValorUnitarioLiquido = servicoItem.ValorTotalLiquido / servicoItem.Quantidade;

                        em.Save(servicoItem, () => servicoItem.OutrasDespesasValor, () => servicoItem.ValorTotalLiquido, () => servicoItem.ValorUnitarioLiquido);
                    }

                    // The commit comes after the correction, so the loop's saves and the
                    // correction's save land together or not at all.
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
        /// The service and product routines are called with zero percentage and value. When
        /// atualizarTotaisAtendimento is false, the header totals are left as they were for the
        /// caller to refresh.
        /// </summary>
        public static void ZerarDescontoFinalAtendimento(AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            IList<ServicoItemVO> servicoItemList = GetAtendimentoServicoList(atendimento);
            ExecutarLogicaDescontoFinalAtendimentoServico(servicoItemList, 0, 0);

            IList<AtendimentoItemVO> atendimentoItemList = GetAtendimentoItemList(atendimento);
            ExecutarLogicaDescontoFinalAtendimentoProduto(atendimentoItemList, 0, 0);

            if (atualizarTotaisAtendimento)
            {
                AtualizarESalvarTotaisAtendimento(atendimento);
            }
        }

        /// <summary>
        /// Same sequence as the discount reset, applied to surcharges on services and then
        /// products.
        /// </summary>
        public static void ZerarAcrescimoFinalAtendimento(AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            IList<ServicoItemVO> servicoItemList = GetAtendimentoServicoList(atendimento);
            ExecutarLogicaAcrescimoFinalAtendimentoServico(servicoItemList, 0, 0);

            IList<AtendimentoItemVO> atendimentoItemList = GetAtendimentoItemList(atendimento);
            ExecutarLogicaAcrescimoFinalAtendimentoProduto(atendimentoItemList, 0, 0);

            if (atualizarTotaisAtendimento)
            {
                AtualizarESalvarTotaisAtendimento(atendimento);
            }
        }

        public static void ZerarOutrasDespesasFinalAtendimento(AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            // The service routine commits its own transaction before the product list is loaded. A
            // failure in the product step therefore leaves the services already reset.
            IList<ServicoItemVO> servicoItemList = GetAtendimentoServicoList(atendimento);
            ExecutarLogicaOutrasDespesasFinalAtendimentoServico(servicoItemList, 0, 0);

            IList<AtendimentoItemVO> atendimentoItemList = GetAtendimentoItemList(atendimento);
            ExecutarLogicaOutrasDespesasFinalAtendimentoProduto(atendimentoItemList, 0, 0);

            if (atualizarTotaisAtendimento)
            {
                AtualizarESalvarTotaisAtendimento(atendimento);
            }
        }

        /// <summary>
        /// The caller supplies the entity manager and so owns the transaction; nothing here begins
        /// or commits one. The field is set first because GetValorTotalFinalLiquido and
        /// GetBaseCalculoIpi both read it from the item. IPI is computed on the rebuilt base and
        /// added to the net last, and only then is the unit net derived.
        /// </summary>
        internal static void SetAtendimentoItemDesconto(IEntityManager pEm, AtendimentoItemVO pAtendimentoItem, decimal pDescontoValor)
        {
            pAtendimentoItem.DescontoValor = pDescontoValor;

            pAtendimentoItem.ValorTotalLiquido = GetValorTotalFinalLiquido(pAtendimentoItem);

            pAtendimentoItem.BaseCalculoIpi = GetBaseCalculoIpi(pAtendimentoItem);
            pAtendimentoItem.IpiValor = FinancialsUtils.GetRealValue(pAtendimentoItem.BaseCalculoIpi, pAtendimentoItem.IpiPercentual);
            pAtendimentoItem.ValorTotalLiquido += pAtendimentoItem.IpiValor;

            // A zero Quantidade throws here, before validation and save.
            pAtendimentoItem.ValorUnitarioLiquido = pAtendimentoItem.ValorTotalLiquido / pAtendimentoItem.Quantidade;

            // Validation runs before Save, so a rejected item is not written but keeps its changed
            // values in memory.
            ValidarAtendimentoItemDescontoAcrescimoOutrasDespesasFinal(pAtendimentoItem);

            pEm.Save(pAtendimentoItem, () => pAtendimentoItem.DescontoValor, () => pAtendimentoItem.ValorTotalLiquido, () => pAtendimentoItem.ValorUnitarioLiquido, () => pAtendimentoItem.BaseCalculoIpi, () => pAtendimentoItem.IpiValor);
        }

        /// <summary>
        /// Same sequence as the discount setter, for the surcharge; AcrescimoValor is saved along
        /// with the net and IPI fields.
        /// </summary>
        internal static void SetAtendimentoItemAcrescimo(IEntityManager pEm, AtendimentoItemVO pAtendimentoItem, decimal pAcrescimoValor)
        {
            pAtendimentoItem.AcrescimoValor = pAcrescimoValor;

            pAtendimentoItem.ValorTotalLiquido = GetValorTotalFinalLiquido(pAtendimentoItem);

            pAtendimentoItem.BaseCalculoIpi = GetBaseCalculoIpi(pAtendimentoItem);
            pAtendimentoItem.IpiValor = FinancialsUtils.GetRealValue(pAtendimentoItem.BaseCalculoIpi, pAtendimentoItem.IpiPercentual);
            pAtendimentoItem.ValorTotalLiquido += pAtendimentoItem.IpiValor;

            pAtendimentoItem.ValorUnitarioLiquido = pAtendimentoItem.ValorTotalLiquido / pAtendimentoItem.Quantidade;

            ValidarAtendimentoItemDescontoAcrescimoOutrasDespesasFinal(pAtendimentoItem);

            pEm.Save(pAtendimentoItem, () => pAtendimentoItem.AcrescimoValor, () => pAtendimentoItem.ValorTotalLiquido, () => pAtendimentoItem.ValorUnitarioLiquido, () => pAtendimentoItem.BaseCalculoIpi, () => pAtendimentoItem.IpiValor);
        }

        /// <summary>
        /// Same sequence as the discount setter, for other expenses; only OutrasDespesasValor, the
        /// net totals and the IPI fields are saved.
        /// </summary>
        internal static void SetAtendimentoItemOutrasDespesas(IEntityManager pEm, AtendimentoItemVO pAtendimentoItem, decimal pOutrasDespesas)
        {
            pAtendimentoItem.OutrasDespesasValor = pOutrasDespesas;

            pAtendimentoItem.ValorTotalLiquido = GetValorTotalFinalLiquido(pAtendimentoItem);

            pAtendimentoItem.BaseCalculoIpi = GetBaseCalculoIpi(pAtendimentoItem);
            pAtendimentoItem.IpiValor = FinancialsUtils.GetRealValue(pAtendimentoItem.BaseCalculoIpi, pAtendimentoItem.IpiPercentual);
            pAtendimentoItem.ValorTotalLiquido += pAtendimentoItem.IpiValor;

            pAtendimentoItem.ValorUnitarioLiquido = pAtendimentoItem.ValorTotalLiquido / pAtendimentoItem.Quantidade;

            ValidarAtendimentoItemDescontoAcrescimoOutrasDespesasFinal(pAtendimentoItem);

            pEm.Save(pAtendimentoItem, () => pAtendimentoItem.OutrasDespesasValor, () => pAtendimentoItem.ValorTotalLiquido, () => pAtendimentoItem.ValorUnitarioLiquido, () => pAtendimentoItem.BaseCalculoIpi, () => pAtendimentoItem.IpiValor);
        }

        /// <summary>
        /// Freight follows the same sequence. FreteValor is set before the net and the IPI base are
        /// rebuilt from the item, so the new freight reaches both.
        /// </summary>
        internal static void SetAtendimentoItemFrete(IEntityManager pEm, AtendimentoItemVO pAtendimentoItem, decimal pFreteValor)
        {
            pAtendimentoItem.FreteValor = pFreteValor;

            pAtendimentoItem.ValorTotalLiquido = GetValorTotalFinalLiquido(pAtendimentoItem);

            pAtendimentoItem.BaseCalculoIpi = GetBaseCalculoIpi(pAtendimentoItem);
            pAtendimentoItem.IpiValor = FinancialsUtils.GetRealValue(pAtendimentoItem.BaseCalculoIpi, pAtendimentoItem.IpiPercentual);
            pAtendimentoItem.ValorTotalLiquido += pAtendimentoItem.IpiValor;

            pAtendimentoItem.ValorUnitarioLiquido = pAtendimentoItem.ValorTotalLiquido / pAtendimentoItem.Quantidade;

            ValidarAtendimentoItemDescontoAcrescimoOutrasDespesasFinal(pAtendimentoItem);

            pEm.Save(pAtendimentoItem, () => pAtendimentoItem.FreteValor, () => pAtendimentoItem.ValorTotalLiquido, () => pAtendimentoItem.ValorUnitarioLiquido, () => pAtendimentoItem.BaseCalculoIpi, () => pAtendimentoItem.IpiValor);
        }
    }
}
