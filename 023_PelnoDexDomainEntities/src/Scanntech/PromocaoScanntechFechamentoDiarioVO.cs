/*
 * Records one daily closing of Scanntech promotion sales for a company and a Scanntech cash
 * register. It holds the day's value and quantity totals for sales and cancellations, when the
 * closing was sent, and its state. Register, date and state are indexed columns.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Scanntech;
using System;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Opr_PromocaoScanntechFechamentoDiario", Description = "Promoções ScannTech - Fechamento Diário")]
    public class PromocaoScanntechFechamentoDiarioVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Filled through the incremental key; the protected setter keeps code outside the class
        /// hierarchy from assigning it, and a new instance holds null.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cFechamentoDiario", Header = "Código", Description = "Código do Fechamento Diário")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [Index]
        [Column(Name = "IdCaixaScanntech", Header = "Caixa Scanntech", Description = "Código que representa o Caixa na Scanntech", IsNullable = false)]
        public double? IdCaixaScanntech { get; set; }

        /// <summary>
        /// Stored as a date only, so any time part of the value is not kept.
        /// </summary>
        [Index]
        [Column(Name = "Data", Header = "Data", Description = "Data do Fechamento", IsOnlyDatePart = true, IsNullable = false)]
        public DateTime Data { get; set; }

        [Column(Name = "DataHoraEnvio", Header = "Data/Hora Envio", Description = "Data e Hora do Envio", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEnvio { get; set; }

        /// <summary>
        /// All four totals default to 0 in their column definitions, so a closing with no sales or
        /// cancellations holds zeros rather than nulls.
        /// </summary>
        [Column(Name = "ValorVendaTotal", Header = "Valor Total Vendas", Default = 0)]
        public decimal ValorVendaTotal { get; set; }

        [Column(Name = "QuantidadeVendaTotal", Header = "Quantidade Total Vendas", Default = 0)]
        public decimal QuantidadeVendaTotal { get; set; }

        [Column(Name = "ValorCancelamentoTotal", Header = "Valor Total Cancelamentos", Default = 0)]
        public decimal ValorCancelamentoTotal { get; set; }

        [Column(Name = "QuantidadeCancelamentoTotal", Header = "Quantidade Total Cancelamentos", Default = 0)]
        public decimal QuantidadeCancelamentoTotal { get; set; }

        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Fechamento", IsNullable = false)]
        public ScanntechFechamentoDiarioEstadoEnum Estado { get; set; }

        public override string DefaultText
        {
            // A register of 12 gives the date as year, month and day joined by the current
            // culture's date separator, then " - 12". Only a register equal to 0 uses the base
            // text; a null register is not equal to 0, so it takes the formatted branch with
            // nothing after the dash.
            get => IdCaixaScanntech != 0 ? $"{Data.ToString("yyyy/MM/dd")} - {IdCaixaScanntech}" : base.DefaultText;
        }
        #endregion

    }
}
