/*
 * Holds the product data of one NF-e item, keeping commercial and taxable units side by side, with
 * optional fuel data at the end. The properties are plain values with no checks, and the class
 * does no validation of its own.
 */
namespace Veltatec.NFe.Business.BusinessArgs.InfNFeDetProduto
{
    /// <summary>
    /// Dados do produto de um item da NF-e (grupo prod), com os dados de combustível quando houver.
    /// </summary>
    public class InfNFeDetProdutoArgs
    {
        public string Produto { get; set; }
        public string Descricao { get; set; }
        public string Ean { get; set; }
        public string EanTributavel { get; set; }
        public string Ncm { get; set; }
        public string Cest { get; set; }
        public string cBenef { get; set; }
        public string ExTipi { get; set; }
        public string Cfop { get; set; }
        public string UnidadeComercial { get; set; }
        /// <summary>
        /// Commercial and taxable quantity, unit and unit price are kept separately, so they can
        /// differ for the same item.
        /// </summary>
        public decimal QuantidadeComercial { get; set; }
        public decimal ValorUnitarioComercial { get; set; }
        public decimal ValorProduto { get; set; }
        public string UnidadeTributavel { get; set; }
        public decimal QuantidadeTributavel { get; set; }
        public decimal ValorUnitarioTributavel { get; set; }
        public decimal? ValorFrete { get; set; }
        public decimal? ValorSeguro { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorOutrasDespesas { get; set; }
        /// <summary>
        /// IndicaTotal starts as "1" and keeps that value unless a caller assigns another.
        /// </summary>
        public string IndicaTotal { get; set; } = "1";
        public string Pedido { get; set; }
        public int? NumeroItemPedido { get; set; }

        /// <summary>
        /// The fuel fields below are nullable and stay unset unless assigned; the flag itself
        /// defaults to false.
        /// </summary>
        public bool ContemCombustivelSujeitoTributacaoMonofasica { get; set; }
        public string cProdANP { get; set; }
        public string descANP { get; set; }
        public decimal? pBio { get; set; }
        public int? EncerranteNumBico { get; set; }
        public int? EncerranteNumTanque { get; set; }
        public decimal? EncerranteValorEncFinal { get; set; }
    }
}
