/*
 * Reads product code and reference pairs from the VwProdutoReferenciaPDV view. The two values
 * together form the composite key.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Description names the TbCad_ProdutoReferencia table.
    /// </summary>
    [Table(Name = "VwProdutoReferenciaPDV", Description = "TbCad_ProdutoReferencia")]
    public class PdvProdutoReferenciaVW : SafeEntity
    {
        /// <summary>
        /// Codigo do Produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "cProduto")]
        public double ProdutoId { get; set; }
        /// <summary>
        /// Codigo da Referencia
        /// </summary>
        [CompositeKeyPart, Column(Name = "Referencia")]
        public string Referencia { get; set; }

        /// <summary>
        /// Falls back to the base text only when Referencia is null; an empty reference is returned
        /// as it is.
        /// </summary>
        public override string DefaultText => this.Referencia ?? base.DefaultText;
    }
}
