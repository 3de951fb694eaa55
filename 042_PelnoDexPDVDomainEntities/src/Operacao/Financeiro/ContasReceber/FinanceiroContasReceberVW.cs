/*
 * Read model over the VwOpr_FinanceiroContasReceber view. It gives each receivable title with its
 * client as a required ClienteVW, its dates, and its charged, paid and refinanced amounts.
 * Compared with FinanceiroContasReceberVO, it adds an optional payment date, days overdue, a grace
 * period and ValorRefaturado, and it has no IsLancamentoManual column. No method shapes the
 * values; each one comes straight from a view column.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "VwOpr_FinanceiroContasReceber", Description = "Tabela de Contas Receber - Títulos")]
    public class FinanceiroContasReceberVW : PdvEntity
    {
        #region CAMPOS

        [CompositeKeyPart]
        [Column(Name = "cContasReceber", Header = "Código", Description = "Código do Título")]
        public double Id { get; set; }

        [Column(Name = "cEmpresa", Header = "Código da Empresa", Description = "Código da Empresa")]
        public double EmpresaId { get; set; }        

        /// <summary>
        /// Declared IsNullable = false, unlike the settlement view, where the client link is
        /// optional.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false, Lazy = false)]
        public ClienteVW Cliente { get; set; }

        [Column(Name = "cPortador", Header = "Código Portador")]
        public double? PortadorId { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Nullable, matching the table entity, so it can hold null for a title with no settlement
        /// code.
        /// </summary>
        [Column(Name = "cBaixa", Header = "Código Baixa")]
        public double? BaixaId { get; set; }

        [Column(Name = "Emissao", Description = "Data emissão", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Data vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// DateTime? lets a title with no payment leave the date empty, whereas the settlement view
        /// declares it non-nullable.
        /// </summary>
        [Column(Name = "Pagamento", Description = "Data pagamento", Header = "Pagamento")]
        public DateTime? Pagamento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorJuros", Description = "Valor juros do documento", Header = "Valor Juros")]
        public decimal ValorJuros { get; set; }

        [Column(Name = "ValorMulta", Description = "Valor multa do documento", Header = "Valor Multa")]
        public decimal ValorMulta { get; set; }

        [Column(Name = "ValorPagoJuros", Description = "Valor pago em juros", Header = "Valor Pago Juros")]
        public decimal ValorPagoJuros { get; set; }

        [Column(Name = "ValorPagoMulta", Description = "Valor pago em multa", Header = "Valor Pago Multa")]
        public decimal ValorPagoMulta { get; set; }

        [Column(Name = "ValorPago", Description = "Valor pago do documento", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// DiasAtraso and CarenciaAtraso are both plain integers read from the view. The class does
        /// not apply the grace period to the overdue count.
        /// </summary>
        [Column(Name = "DiasAtraso", Description = "Quantidade de dias em atraso", Header = "Dias Atraso")]
        public int DiasAtraso { get; set; }

        [Column(Name = "CarenciaAtraso", Description = "Carência de atraso", Header = "Carência")]
        public int CarenciaAtraso { get; set; }

        [Column(Name = "TaxaJuros", Description = "Taxa juros do documento", Header = "Taxa Juros")]
        public decimal TaxaJuros { get; set; }

        [Column(Name = "TaxaMulta", Description = "Taxa multa do documento", Header = "Taxa Multa")]
        public decimal TaxaMulta { get; set; }

        [Column(Name = "ValorTotal", Description = "Valor total do documento", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Only this view declares ValorRefaturado; neither the table entity nor the settlement
        /// view has it.
        /// </summary>
        [Column(Name = "ValorRefaturado", Description = "Valor Refaturado", Header = "Valor Refaturado")]
        public decimal ValorRefaturado { get; set; }

        /// <summary>
        /// No Length is given here, while the table entity caps Observacoes at 600 characters.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações")]
        public string Observacoes { get; set; }

        [Column(Name = "Comprador", Header = "Comprador")]
        public string Comprador { get; set; }
        
        /// <summary>
        /// Uses the same enum type as the table entity, so state values pass between the two
        /// without conversion.
        /// </summary>
        [Column(Name = "Situacao", Description = "Situação")]
        public FinanceiroContasReceberSituacaoEnum Situacao { get; set; }

        #endregion
    }
}
