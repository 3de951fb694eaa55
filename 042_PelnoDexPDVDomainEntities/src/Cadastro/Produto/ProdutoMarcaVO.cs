/*
 * Maps a product brand to TbCad_ProdutoMarca. The key is a double Id, and a required Descricao of
 * at most 60 characters is used as the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoMarca", Description = "Marcas de Produtos/Mercadorias")]
    public class ProdutoMarcaVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Id da Marca de Produtos
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoMarca", Header = "Código")]
        public double Id { get; set; }

        /// <summary>
        /// Descrição da Marca de Produtos
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Falls back to the base class DefaultText only when Descricao is null.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

        #endregion
    }
}
