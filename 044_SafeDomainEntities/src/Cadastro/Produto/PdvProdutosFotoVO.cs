using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Entidade Produto Foto
    /// </summary>
    [Table(Name = "ProdutosFoto")]
    public class PdvProdutosFotoVO : ProdutosFotoVO
    {
        /// <summary>
        /// Checksum da imagem
        /// </summary>
        [Column(Name = "Checksum")]
        public string Checksum { get; set; }
    }
}
