/*
 * Listing shape of a pre-sale item, with the same properties and types as PreVendaItem but without
 * Column attributes. Values are kept as received, and no price is derived here.
 */
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.PreVenda
{
    /// <summary>
    /// A pre-sale item as listed with its pre-sale.
    /// </summary>
    public class PreVendaItemDto : Entity
    {
        public int Id { get; set; }
        public double AtendimentoId { get; set; }
        public double ProdutoId { get; set; }
        public string Ean { get; set; }
        public string Descricao { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoUnitarioBruto { get; set; }
        public decimal PrecoUnitarioLiquido { get; set; }
        public decimal DescontoValor { get; set; }
        public decimal AcrescimoValor { get; set; }
        public decimal FreteValor { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoTotalBruto { get; set; }
        public decimal PrecoTotalLiquido { get; set; }
        public double? VendedorId { get; set; }
        public int Tipo { get; set; }
    }
}
