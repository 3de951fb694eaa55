using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    /// <summary>
    /// This is a link row giving a product's normal price and its promotional price inside one
    /// promotion. ToString shows "promotion - product".
    /// </summary>
    public class PromocaoProduto : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPromocao")]
        public double PromocaoId { get; set; }
        [Column("cProduto")]
        public double ProdutoId { get; set; }
        /// <summary>
        /// PrecoVenda is stored on the row itself and is not read from Produto.
        /// </summary>
        public decimal PrecoVenda { get; set; }
        public decimal PrecoPromocao { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.PromocaoId} - {(object)this.ProdutoId}";
    }
}
