using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Cadastro de Produtos Embalagens Favoritos.
    /// </summary>
    [Table(Name = "TbCad_ProdutoEmbalagemFavorito", Description = "Tabela de Produtos Embalagens Favoritos")]
    public class ProdutoEmbalagemFavoritoVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// Id Produto Embalagem Favorito.
        /// </summary> 
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagemFavorito", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Código do Produto Embalagem.
        /// </summary> 
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", Lazy = false)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// Código da Empresa.
        /// </summary> 
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }
        #endregion
    }
}
