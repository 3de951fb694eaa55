using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Produto
{
    /// <summary>
    /// IsGourmet and ImagemChecksum repeat fields of the same names on Produto. ToString falls back
    /// to the base text when Descricao is null.
    /// </summary>
    public class ProdutoGrupo : Entity
    {
        [Column("cProdutoGrupo")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public bool IsGourmet { get; set; }
        public string ImagemChecksum { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
