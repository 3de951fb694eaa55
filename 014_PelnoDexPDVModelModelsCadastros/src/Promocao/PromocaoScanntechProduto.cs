using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    /// <summary>
    /// This row links a product to one item of a promotion. ToString leaves PromocaoItemId out, so
    /// two rows for different items can print the same text.
    /// </summary>
    public class PromocaoScanntechProduto : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPromocao")]
        public double PromocaoId { get; set; }
        [Column("cPromocaoItem")]
        public double PromocaoItemId { get; set; }
        [Column("cProduto")]
        public double ProdutoId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => $"{(object)this.PromocaoId} - {(object)this.ProdutoId}";
    }
}
