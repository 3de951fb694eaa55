using PelnoDex.PDV.Model.Attributes;

namespace PelnoDex.PDV.Model.Models.Cadastros.Arquivo
{
    /// <summary>
    /// A product's image file, found by the product it shows.
    /// </summary>
    public class ArquivoImageProduto : ArquivoImage
    {
        [Column("cProduto")]
        public double ProdutoId { get; set; }
    }
}
