using PelnoDex.PDV.Model.Attributes;

namespace PelnoDex.PDV.Model.Models.Cadastros.Arquivo
{
    /// <summary>
    /// A product's image.
    /// </summary>
    public class ArquivoImageProduto : ArquivoImage
    {
        [Column("cProduto")]
        public double ProdutoId { get; set; }
    }
}
