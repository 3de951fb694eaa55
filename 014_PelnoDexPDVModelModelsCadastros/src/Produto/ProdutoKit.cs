using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// A kit row links a main product to one component with its price and quantity. ToString prints
    /// something like "10 - 22 (5.90)".
    /// </summary>
    public class ProdutoKit : Entity
    {
        [Column("cProdutoPrincipal")]
        public double ProdutoPrincipalId { get; set; }
        [Column("cProduto")]
        public double ProdutoId { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.ProdutoPrincipalId} - {(object) this.ProdutoId} ({(object) this.PrecoVenda})";
    }
}
