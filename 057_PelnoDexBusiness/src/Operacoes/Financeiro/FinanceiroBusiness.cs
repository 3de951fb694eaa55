/*
 * Turns a payment form's settings into installment due dates and amounts, creates and attaches
 * financial records, and computes discount and surcharge percentages. Date calculation is handed
 * to ContaReceberDocumentoParcelaBusiness, and an explicit installment count takes precedence over
 * the form's own. Amounts are then spread across the dates so they add back to the total. Record
 * creation has two overloads: one runs inside a caller's entity manager, and the other wraps that
 * call in its own transaction.
 */
using Veltatec.Business.BusinessArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Operacoes.Financeiro
{
    public static class FinanceiroBusiness
    {
        /// <summary>
        /// Filled on the first read of FormaPagamentoExpressionList and returned unchanged
        /// afterwards.
        /// </summary>
        private static Expression<Func<object>>[] formaPagamentoExpressionList;
        public static Expression<Func<object>>[] FormaPagamentoExpressionList
        {
            get
            {
                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                // The lambdas only name property paths on a throwaway instance, including the
                // nested MeioPagamento.Id. On later reads the new instance goes unused because the
                // cached array is kept.
                formaPagamentoExpressionList = formaPagamentoExpressionList ?? Veltatec.Data.Framework.Criteria.ExpressionList.NewArray(() => formaPagamento.Id, () => formaPagamento.Descricao, () => formaPagamento.Formula, () => formaPagamento.DiasEntreParcelas, () => formaPagamento.QuantidadeParcelas, () => formaPagamento.Mensal, () => formaPagamento.UsaMaxParcelas, () => formaPagamento.Carencia, () => formaPagamento.MeioPagamento.Id, () => formaPagamento.ValorMinimoParcela, () => formaPagamento.IsPedirSenhaSupervisor);
                return formaPagamentoExpressionList;
            }
        }

        /// <summary>
        /// Returns the due dates alone; carencia comes from the caller here, while
        /// GetParcelasGeneric reads it from the form.
        /// </summary>
        public static List<DateTime> GetDatas(FinanceiroFormaPagamentoVO formaPagamento, DateTime dataEmissao, int? quantidadeParcelas, DateTime? dataPrimeiroVencimento, int? diaVencimento, int carencia)
        {
            FinanceiroFormaPagamentoArgs args = new FinanceiroFormaPagamentoArgs()
            {
                Formula = formaPagamento.Formula,
                DiasEntreParcelas = formaPagamento.DiasEntreParcelas,
                QuantidadeParcelas = quantidadeParcelas ?? formaPagamento.QuantidadeParcelas,
                Mensal = formaPagamento.Mensal,
                UsaMaxParcelas = formaPagamento.UsaMaxParcelas
            };
            var parcelaDatas = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetDatas(args, dataEmissao, dataPrimeiroVencimento, diaVencimento, carencia);
            return parcelaDatas;
        }

        public static List<ParcelaGeneric> GetParcelasGeneric(FinanceiroFormaPagamentoVO formaPagamento, decimal valor, DateTime dataEmissao, int? quantidadeParcelas = null, DateTime? dataPrimeiroVencimento = null, int? diaVencimento = null)
        {
            FinanceiroFormaPagamentoArgs args = new FinanceiroFormaPagamentoArgs()
            {
                Formula = formaPagamento.Formula,
                DiasEntreParcelas = formaPagamento.DiasEntreParcelas,
                QuantidadeParcelas = quantidadeParcelas ?? formaPagamento.QuantidadeParcelas,
                Mensal = formaPagamento.Mensal,
                UsaMaxParcelas = formaPagamento.UsaMaxParcelas
            };
            decimal valorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(valor, args.QuantidadeParcelas);

            decimal somaValorParcelaCalc = 0;
            List<ParcelaGeneric> parcelasCalc = new List<ParcelaGeneric>();
            // The number of installments built follows the dates returned, not
            // args.QuantidadeParcelas directly.
            var parcelaDatas = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetDatas(args, dataEmissao, dataPrimeiroVencimento, diaVencimento, Convert.ToInt32(formaPagamento.Carencia));
            foreach (var parcela in parcelaDatas)
            {
                parcelasCalc.Add(new ParcelaGeneric() { Vencimento = parcela, Valor = valorParcela });
                somaValorParcelaCalc += valorParcela;
            }
            // The rounded difference between the total and the summed per-installment values goes
            // to the last installment, so amounts add back to valor. For example, if 100 came back
            // as three values of 33.33, dif is 0.01 and the last becomes 33.34. An empty date list
            // makes Last() throw.
            decimal dif = valor - somaValorParcelaCalc;
            ParcelaGeneric lastParcelaGeneric = parcelasCalc.Last();
            lastParcelaGeneric.Valor += MathUtils.Round(dif, 2);
            return parcelasCalc;
        }

        public static RegistroFinanceiroVO AtribuirRegistroFinanceiro(EmpresaVO empresa, IRegistroFinanceiro registroGenerico)
        {
            RegistroFinanceiroVO registroFinanceiro;

            // Owns its entity manager: it commits only if the inner overload succeeds, and
            // otherwise rolls back and rethrows the original exception.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    registroFinanceiro = AtribuirRegistroFinanceiro(em, empresa, registroGenerico);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return registroFinanceiro;
        }

        /// <summary>
        /// Saves a new record stamped with the local current time through the caller's manager, so
        /// it joins that transaction, then links it to registroGenerico.
        /// </summary>
        public static RegistroFinanceiroVO AtribuirRegistroFinanceiro(IEntityManager em, EmpresaVO empresa, IRegistroFinanceiro registroGenerico)
        {
            RegistroFinanceiroVO registroFinanceiro = new RegistroFinanceiroVO()
            {
                Empresa = empresa,
                DataHora = DateTime.Now
            };
            em.Save(registroFinanceiro);
            registroGenerico.RegistroFinanceiro = registroFinanceiro;
            return registroFinanceiro;
        }

        /// <summary>
        /// Returns the percentage unchanged.
        /// </summary>
        public static decimal GetFormaPagamentoDesconto(decimal descontoPercentual)
        {
            return descontoPercentual;
        }

        /// <summary>
        /// The first installment carries acrescimoPercentual, and each further one adds
        /// acrescimoPorParcelaPercentual; a count of zero or less counts as one. Example: 4
        /// installments with 2 and 1.5 give 2 + 1.5 × 3 = 6.5.
        /// </summary>
        public static decimal GetFormaPagamentoAcrescimo(int quantidadeParcelas, decimal acrescimoPercentual, decimal acrescimoPorParcelaPercentual)
        {
            if (!(quantidadeParcelas > 0))
                quantidadeParcelas = 1;

            decimal acrescimoTotal = acrescimoPercentual + (acrescimoPorParcelaPercentual * (quantidadeParcelas - 1));

            return acrescimoTotal;
        }
    }
}
