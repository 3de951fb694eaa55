/*
 * Bundles what one non-fiscal register entry needs: the entity manager to work with, the register
 * opening, operation, cost center, debit and credit amounts, totalizer, entry type and state.
 * Estado defaults to Fechada, so a caller that never sets it passes a closed operation.
 * IsEncerramentoRegistradora flags entries made while closing the register.
 */
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class EcfLancamentoNaoFiscalBusinessArgs
    {
        #region declarations

        public EcfLancamentoNaoFiscalVO LancamentoNaoFiscal { get; set; }
        public IEntityManager EntityManager { get; set; }
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }
        public OperacaoVO Operacao { get; set; }
        public FinanceiroCentroCustoGestorVO CentroCustoGestor { get; set; }
        /// <summary>
        /// Nullable, so an entry can carry no treasury id at all.
        /// </summary>
        public double? TesourariaId { get; set; }
        public decimal ValorDebito { get; set; }
        public decimal ValorCredito { get; set; }
        public string Observacao { get; set; }
        public TotalizadorNaoFiscalEnum Totalizador { get; set; }
        public TipoLancamentoEnum TipoLancamento { get; set; }
        public OperacaoNaoFiscalEstadoEnum Estado { get; set; } = OperacaoNaoFiscalEstadoEnum.Fechada;
        public string NumeroSerie { get; set; }
        public bool IsEncerramentoRegistradora { get; set; }
        #endregion
    }
}
