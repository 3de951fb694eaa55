/*
 * Reads discount and surcharge amounts per sale from the VwOpr_VendaDesctoAcrescimo mapping, keyed
 * by sale code alone, along with the register opening and the sale total. Besides the plain and
 * total discount and surcharge values, it splits discounts into three named sources. The class
 * only holds these numbers and computes none of them from another.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaDesctoAcrescimo", Description = "Descontos e Acréscimos das Vendas")]
    public class VendaDescontoAcrescimoVW : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double VendaId { get; set; }

        /// <summary>
        /// Nullable, unlike the amounts below, which are decimals that start at 0.
        /// </summary>
        [Column(Name = "cRegistradoraAbertura", Header = "Registradora Abertura Id", IsNullable = true)]
        public double? RegistradoraAberturaId { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto Valor")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acrescimo Valor")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "DescontoTotalValor", Header = "Desconto Total Valor")]
        public decimal DescontoTotalValor { get; set; }

        [Column(Name = "AcrescimoTotalValor", Header = "Acrescimo Total Valor")]
        public decimal AcrescimoTotalValor { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "DescontoScanntechValor", Header = "Desconto Scanntech Valor")]
        public decimal DescontoScanntechValor { get; set; }

        [Column(Name = "DescontoAtacadoValor", Header = "Desconto Atacado Valor")]
        public decimal DescontoAtacadoValor { get; set; }

        [Column(Name = "DescontoConvenioValor", Header = "Desconto Convenio Valor")]
        public decimal DescontoConvenioValor { get; set; }
    }
}
