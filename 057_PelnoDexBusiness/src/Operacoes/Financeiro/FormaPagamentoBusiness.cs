/*
 * Looks up the payment form tied to the Dinheiro, Credito, Vale and Pix flags of its
 * MeioPagamento. It also splits a billing's paid amount between services and products, first at
 * billing level and then across its installments. Each lookup has an overload that opens and
 * disposes its own entity manager and one that uses the caller's. SerValorRateioParcela reads the
 * service and product totals that SetValorRateio writes, so the billing has to be split first.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Financeiro
{
    public static class FormaPagamentoBusiness
    {
        public static FinanceiroFormaPagamentoVO GetFormaAvista()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetFormaAvista(em);
            }
        }

        public static FinanceiroFormaPagamentoVO GetFormaAvista(IEntityManager em)
        {
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            // Returns the first form whose MeioPagamento has Dinheiro set, or null when none
            // matches; the other lookups follow the same pattern with their own flag.
            return em.GetAllList(formaPagamento, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Dinheiro == true), 1).FirstOrDefault();
        }

        public static FinanceiroFormaPagamentoVO GetFormaCredito()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetFormaCredito(em);
            }
        }

        public static FinanceiroFormaPagamentoVO GetFormaCredito(IEntityManager em)
        {
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return em.GetAllList(formaPagamento, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Credito == true), 1).FirstOrDefault();
        }

        public static FinanceiroFormaPagamentoVO GetFormaVale()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetFormaVale(em);
            }
        }

        public static FinanceiroFormaPagamentoVO GetFormaVale(IEntityManager em)
        {
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return em.GetAllList(formaPagamento, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Vale == true), 1).FirstOrDefault();
        }

        public static FinanceiroFormaPagamentoVO GetFormaPix()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetFormaPix(em);
            }
        }

        public static FinanceiroFormaPagamentoVO GetFormaPix(IEntityManager em)
        {
            FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
            return em.GetAllList(formaPagamento, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Pix == true), 1).FirstOrDefault();
        }

        /// <summary>
        /// Splits ValorPago by the service share of the attendance's net total. Example: paid 100,
        /// net total 300 and net services 100 give 33.333…, which rounds to 33.33 for services.
        /// Products take the remaining 66.67, so both add back to 100 exactly.
        /// </summary>
        public static void SetValorRateio(IEntityManager em, AtendimentoFaturamentoVO atendimentoFaturamento)
        {
            decimal valorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(em, atendimentoFaturamento.Atendimento);
            decimal valorTotalLiquidoServico = AtendimentoBusiness.GetValorTotalLiquidoServico(em, atendimentoFaturamento.Atendimento);
            decimal valorPago = atendimentoFaturamento.ValorPago;

            // A zero payment returns early, which also avoids dividing by a zero net total; a
            // nonzero payment with a zero net total throws DivideByZeroException.
            if (valorPago == 0)
            {
                atendimentoFaturamento.ValorPagoProduto = 0;
                atendimentoFaturamento.ValorPagoServico = 0;
                return;
            }

            decimal valorPagoServicoTemp = (valorPago * valorTotalLiquidoServico) / valorTotalLiquido;
            atendimentoFaturamento.ValorPagoServico = MathUtils.Round(valorPagoServicoTemp, 2);
            atendimentoFaturamento.ValorPagoProduto = valorPago - atendimentoFaturamento.ValorPagoServico;
        }

        public static void SerValorRateioParcela(IEntityManager em, IList<AtendimentoFaturamentoParcelaVO> atendimentoFaturamentoParcelaList, AtendimentoFaturamentoVO atendimentoFaturamento = null)
        {
            // Falls back to the billing of the first installment; an empty list makes First()
            // throw.
            atendimentoFaturamento = atendimentoFaturamento ?? atendimentoFaturamentoParcelaList.First().AtendimentoFaturamento;

            if (atendimentoFaturamento == null)
                throw new Exception("Faturamento de Atendimento não vinculada à parcela.");

            decimal valorPagoServico = atendimentoFaturamento.ValorPagoServico;
            decimal valorPago = atendimentoFaturamento.ValorPago;

            foreach (var atendimentoFaturamentoParcela in atendimentoFaturamentoParcelaList)
            {
                // Each installment gets a service part proportional to its Valor, rounded to two
                // places, and the product part is the rest; a zero ValorPago throws
                // DivideByZeroException.
                atendimentoFaturamentoParcela.ValorServico = MathUtils.Round((atendimentoFaturamentoParcela.Valor * valorPagoServico) / valorPago, 2);
                atendimentoFaturamentoParcela.ValorProduto = MathUtils.Round(atendimentoFaturamentoParcela.Valor - atendimentoFaturamentoParcela.ValorServico, 2);
            }

            // Rounding drift against the billing totals is pushed onto the last installment.
            // Example: paid 3, service 1, product 2, three installments of 1. Each gets 0.33
            // service and 0.67 product, summing to 0.99 and 2.01, so the last becomes 0.34 and
            // 0.66, still totaling 1.
            decimal erroValorServico = atendimentoFaturamentoParcelaList.Sum(x => x.ValorServico) - atendimentoFaturamento.ValorPagoServico;
            decimal erroValorProduto = atendimentoFaturamentoParcelaList.Sum(x => x.ValorProduto) - atendimentoFaturamento.ValorPagoProduto;

            if (erroValorServico != 0)
                atendimentoFaturamentoParcelaList.Last().ValorServico -= erroValorServico;

            if (erroValorProduto != 0)
                atendimentoFaturamentoParcelaList.Last().ValorProduto -= erroValorProduto;
        }
    }
}
