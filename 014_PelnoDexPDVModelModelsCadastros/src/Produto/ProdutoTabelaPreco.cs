using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// This row holds the price of one product in one price table for one company. ToString prints
    /// "table - product (price)".
    /// </summary>
    public class ProdutoTabelaPreco : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cTabelaPreco")]
        public double TabelaPrecoId { get; set; }
        [Column("cProduto")]
        public double ProdutoId { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal PrecoAtacado { get; set; }
        /// <summary>
        /// QuantidadeAtacado pairs with PrecoAtacado, as it does on Produto.
        /// </summary>
        public decimal QuantidadeAtacado { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.TabelaPrecoId} - {(object)this.ProdutoId} ({(object) this.PrecoVenda})";
    }
}
