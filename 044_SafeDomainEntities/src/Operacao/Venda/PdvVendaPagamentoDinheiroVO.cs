/*
 * Extends VendaPagamentoDinheiroVO with the PDV opening id and origin document columns, mapped
 * onto LancCaixaConta, the same table LancCaixaContaVO maps.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "LancCaixaConta", Description = "Tabela de Lançamentos - Dinheiro no Caixa")]
    public class PdvVendaPagamentoDinheiroVO : VendaPagamentoDinheiroVO
    {
        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public double? AberturaPdv { get; set; }

        [Column(Name = "IdOrigemPDV", Header = "Nr Doc", Length = 100, IsNullable = true)]
        public string IdOrigemPdv { get; set; }
    }
}
