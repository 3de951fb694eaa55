/*
 * Read model over the VwOpr_FinanceiroContasRecBaixa view that pairs a receivable title with its
 * settlement. It carries the dates, principal, interest, penalty, amounts paid and the cashier
 * payment total. Unlike FinanceiroContasReceberVO, it resolves the client as a ClienteVW and the
 * non-fiscal entry as an EcfLancamentoNaoFiscalVO, both nullable and loaded eagerly. It also adds
 * Pagamento, DiasAtraso and ValorPagamentoCaixa. Id is the only property marked CompositeKeyPart
 * here.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "VwOpr_FinanceiroContasRecBaixa", Description = "Tabela de Contas Receber - Títulos")]
    public class FinanceiroContasReceberBaixaVW : PdvEntity
    {
        #region CAMPOS

        [CompositeKeyPart]
        [Column(Name = "cContasReceber", Header = "Código", Description = "Código do Título")]
        public double Id { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true, Lazy = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// BaixaId is non-nullable here, while FinanceiroContasReceberVO and
        /// FinanceiroContasReceberVW declare it as double?. Code that copies between these types
        /// has to handle the null case itself.
        /// </summary>
        [Column(Name = "cBaixa", Header = "Código Baixa")]
        public double BaixaId { get; set; }

        [Column(Name = "cEmpresa", Header = "Código da Empresa", Description = "Código da Empresa")]
        public double EmpresaId { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = true, Lazy = false)]
        public ClienteVW Cliente { get; set; }

        [Column(Name = "cPortador", Header = "Código Portador")]
        public double? PortadorId { get; set; }

        /// <summary>
        /// Links back to the non-fiscal register entry through cLancamento, so each row exposes
        /// that entry's credit, debit and state.
        /// </summary>
        [BelongsTo(Name = "cLancamento", ForeignKey = "cLancamento", Description = "Código do Lançamento", IsNullable = true, Lazy = false)]
        public EcfLancamentoNaoFiscalVO LancamentoNaoFiscal { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissão")]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Emissao", Description = "Data emissão", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Data vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// A non-nullable DateTime here, whereas FinanceiroContasReceberVW declares Pagamento as
        /// DateTime?.
        /// </summary>
        [Column(Name = "Pagamento", Description = "Data pagamento", Header = "Pagamento")]
        public DateTime Pagamento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorJuros", Description = "Valor juros do documento", Header = "Valor Juros")]
        public decimal ValorJuros { get; set; }

        [Column(Name = "ValorMulta", Description = "Valor multa do documento", Header = "Valor Multa")]
        public decimal ValorMulta { get; set; }

        /// <summary>
        /// Read as the view supplies it; nothing in this class derives it from Vencimento or
        /// Pagamento.
        /// </summary>
        [Column(Name = "DiasAtraso", Description = "Quantidade de dias em atraso", Header = "Dias Atraso")]
        public int DiasAtraso { get; set; }

        /// <summary>
        /// Stored as its own column; the class does not add up Valor, ValorJuros and ValorMulta
        /// itself.
        /// </summary>
        [Column(Name = "ValorTotal", Description = "Valor total do documento", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "TaxaJuros", Description = "Taxa juros do documento", Header = "Taxa Juros")]
        public decimal TaxaJuros { get; set; }

        [Column(Name = "TaxaMulta", Description = "Taxa multa do documento", Header = "Taxa Multa")]
        public decimal TaxaMulta { get; set; }

        [Column(Name = "ValorPago", Description = "Valor pago do documento", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        [Column(Name = "IsLancamentoManual", Description = "É lançamento Manual?", Header = "Lançamento Manual?")]
        public bool IsLancamentoManual { get; set; }

        /// <summary>
        /// The property name differs from its column ValorPagamentoCx, so queries written by column
        /// name must use the shorter form.
        /// </summary>
        [Column(Name = "ValorPagamentoCx", Description = "Valor pagamento total no Caixa", Header = "Valor Pago")]
        public decimal ValorPagamentoCaixa { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        [Column(Name = "Comprador", Header = "Comprador")]
        public string Comprador { get; set; }
        
        [Column(Name = "Situacao", Description = "Situação")]
        public FinanceiroContasReceberSituacaoEnum Situacao { get; set; }

        #endregion
    }
}
