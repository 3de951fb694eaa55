using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// This cost centre may be flagged credit, debit, both or neither.
    /// </summary>
    public class CentroCusto : Entity
    {
        [Column("cCentroCusto")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public bool IsCredito { get; set; }
        public bool IsDebito { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
