/*
 * Reads product references for the point of sale, keyed only by product id, so the key allows a
 * single reference per product.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoReferenciaPDV", Description = "TbCad_ProdutoReferencia", IsView = true)]
    public class ProdutoReferenciaPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "Referencia")]
        public string Referencia { get; set; }

        /// <summary>
        /// Falls back to the base DefaultText only when Referencia is null.
        /// </summary>
        public override string DefaultText => Referencia ?? base.DefaultText;
    }
}
