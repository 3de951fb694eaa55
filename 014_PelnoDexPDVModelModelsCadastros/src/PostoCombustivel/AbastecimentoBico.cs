using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel
{
    /// <summary>
    /// A nozzle has a main code and an alternative code. ProdutoId is nullable, so a nozzle may
    /// have no product.
    /// </summary>
    public class AbastecimentoBico : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cAbastecimentoBico")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Bico { get; set; }
        public string BicoAlternativo { get; set; }
        [Column("cProduto")]
        public double? ProdutoId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
