/*
 * Holds product reference codes in TbCad_ProdutoReferencia. The key is the pair of product id and
 * reference text, so one product can hold several distinct references.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoReferencia", Description = "Referências de Produtos/Mercadorias")]
    public class ProdutoReferenciaVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [CompositeKeyPart]
        [Column(Name = "Referencia", Length = 60, IsNullable = false)]
        public string Referencia { get; set; }

        /// <summary>
        /// A null Referencia still falls back to the base text, even though the column is marked
        /// non-nullable.
        /// </summary>
        public override string DefaultText => Referencia ?? base.DefaultText;

        #endregion
    }
}
