using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// This is a section lookup keyed by cProdutoSecao. ToString falls back to the base text when
    /// Descricao is null.
    /// </summary>
    public class ProdutoSecao : Entity
    {
        [Column("cProdutoSecao")]
        public double Id { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
