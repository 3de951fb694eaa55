/*
 * Maps the receivable title table TbOpr_FinanceiroContasReceber as flat columns. The client,
 * company, carrier and settlement appear only as numeric codes, not as related entities. It holds
 * principal, interest, penalty, totals and rates, plus the interest and penalty actually paid. It
 * has no payment date or days overdue; those columns appear in FinanceiroContasReceberVW and
 * FinanceiroContasReceberBaixaVW.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "TbOpr_FinanceiroContasReceber", Title = "Constas a Receber", Description = "Contas a Receber - Títulos")]
    public class FinanceiroContasReceberVO : PdvEntity
    {
        #region CAMPOS

        /// <summary>
        /// Id is the only property in this class marked CompositeKeyPart.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cContasReceber", Header = "Código", Description = "Código do Título")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa", Header = "Código da Empresa", Description = "Código da Empresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// A plain double marked IsNullable = false, so every title needs a client code. The views
        /// expose the same cCliente column as a ClienteVW relation.
        /// </summary>
        [Column(Name = "cCliente", Header = "Código do Cliente", IsNullable = false)]
        public double ClienteId { get; set; }

        [Column(Name = "cPortador", Header = "Código do Portador", IsNullable = true)]
        public double? PortadorId  { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Nr Documento", Length = 80)]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Nullable, so a title can hold no settlement code at all.
        /// </summary>
        [Column(Name = "cBaixa", Header = "Código Baixa", IsNullable = true)]
        public double? BaixaId { get; set; }

        [Column(Name = "Emissao", Description = "Data emissão", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Data vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorJuros", Description = "Valor juros do documento", Header = "Valor Juros")]
        public decimal ValorJuros { get; set; }

        [Column(Name = "ValorMulta", Description = "Valor multa do documento", Header = "Valor Multa")]
        public decimal ValorMulta { get; set; }

        /// <summary>
        /// Stored separately, and nothing in this class recomputes it when Valor, ValorJuros or
        /// ValorMulta change.
        /// </summary>
        [Column(Name = "ValorTotal", Description = "Valor total do documento", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "ValorPago", Description = "Valor pago do documento", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        [Column(Name = "TaxaJuros", Description = "Taxa juros do documento", Header = "Taxa Juros")]
        public decimal TaxaJuros { get; set; }

        [Column(Name = "TaxaMulta", Description = "Taxa multa do documento", Header = "Taxa Multa")]
        public decimal TaxaMulta { get; set; }

        /// <summary>
        /// Paid interest and penalty are tracked apart from ValorPago. This lets the charged
        /// amounts in ValorJuros and ValorMulta be compared with what was actually collected.
        /// </summary>
        [Column(Name = "ValorPagoJuros", Description = "Valor pago em juros", Header = "Valor Pago Juros")]
        public decimal ValorPagoJuros { get; set; }

        [Column(Name = "ValorPagoMulta", Description = "Valor pago em multa", Header = "Valor Pago Multa")]
        public decimal ValorPagoMulta { get; set; }

        [Column(Name = "IsLancamentoManual", Description = "É lançamento Manual?", Header = "Lançamento Manual?")]
        public bool IsLancamentoManual { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Capped at 60 characters and nullable here, while both views declare Comprador with no
        /// length.
        /// </summary>
        [Column(Name = "Comprador", Header = "Comprador", Length = 60, IsNullable = true)]
        public string Comprador { get; set; }

        [Column(Name = "Situacao", Description = "Situação")]
        public FinanceiroContasReceberSituacaoEnum Situacao { get; set; }

        #endregion
    }
}
