/*
 * One order line as the hub sends it. Every numeric value is nullable, so missing JSON values stay
 * null instead of zero. Produto is a double, while quantities and amounts are decimals.
 */
namespace Veltatec.Api.eCommerce.Client.Results
{
    public class PedidoItem
    {
        public double? Produto { get; set; }

        public string Descricao { get; set; }

        public string EAN { get; set; }

        public string Referencia { get; set; }

        public decimal? Qtd { get; set; }

        public decimal? Preco { get; set; }

        public decimal? TotalBruto { get; set; }

        public decimal? DescontoVlr { get; set; }

        public decimal? FreteVlr { get; set; }

        public decimal? Taxa1Vlr { get; set; }

        public decimal? Taxa2Vlr { get; set; }

        public decimal? Taxa3Vlr { get; set; }

        public decimal? TotalLiquido { get; set; }
    }
}
