/*
 * Reads fuelling volume and value totals from the VwOpr_VendaItemAbastecimentoPagamentoTotal
 * mapping. The register opening and seller codes together form the key, so each pair has one row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemAbastecimentoPagamentoTotal", Description = "Totais de Pagamento dos Abastecimentos")]
    public class VendaItemAbastecimentoPagamentoTotalVW : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cRegistradoraAbertura", Header = "Código")]
        public double RegistradoraAberturaId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "cVendedor", Header = "Código")]
        public double VendedorId { get; set; }

        /// <summary>
        /// Both totals are decimals and hold 0 on a new instance.
        /// </summary>
        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }
    }
}
