/*
 * Maps a category of product add-ons to table TbCad_ProdutoAdicionalCategoria. Each category has a
 * double Id as its key and a required description of up to 60 characters, which also serves as its
 * display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{

    [Table(Name = "TbCad_ProdutoAdicionalCategoria", Description = "Categoria de Adicionais de Produtos/Mercadorias")]
    public class ProdutoAdicionalCategoriaVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Id da Categoria de Adicionais
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cProdutoAdicionalCategoria", Header = "Código")]
        public double Id { get; set; }

        /// <summary>
        /// Descrição da Categoria de Adicionais
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Only a null Descricao falls back to the base DefaultText; an empty string is returned as
        /// it is.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

        #endregion
    }
}
