/*
 * Stores a product's image as raw bytes with DbType.Binary in TbCad_ProdutoImagem, keyed by the
 * cProduto column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoImagem", Description = "Produtos/Mercadorias - Imagems")]
    public class ProdutoImagemVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cProduto", Header = "Grupo")]
        public double ProdutoId { get; set; }

        [Column(Name = "Imagem", Header = "Imagem", DbType = DbType.Binary)]
        public byte[] Imagem { get; set; }

        /// <summary>
        /// The text is the product id alone, e.g. ProdutoId 305 gives "305"; the image is not
        /// shown.
        /// </summary>
        public override string DefaultText => ProdutoId.ToString();

        #endregion
    }
}
