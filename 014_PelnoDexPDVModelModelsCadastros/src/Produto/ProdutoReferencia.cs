using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// Id maps to cProduto, so this row is keyed by the product, and ToString shows the reference
    /// text.
    /// </summary>
    public class ProdutoReferencia : Entity
    {
        [Column("cProduto")]
        public double Id { get; set; }
        public string Referencia { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Referencia ?? base.ToString();
    }
}
