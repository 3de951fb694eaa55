using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// Id has no Column attribute, so it maps by its property name. ToString returns only the id.
    /// </summary>
    public class ProdutoEstoque : Entity
    {
        public double Id { get; set; }
        public decimal EstoqueAtual { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => Convert.ToString(this.Id);
    }
}
