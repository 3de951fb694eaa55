using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// IsDebito and IsCredito are nullable, so null is a third state distinct from false.
    /// </summary>
    public class BandeiraCartao : Entity
    {
        [Column("cBandeiraCartao")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Bandeira { get; set; }
        public bool? IsDebito { get; set; }
        public bool? IsCredito { get; set; }
        [Column("cRedeCartao")]
        public double? RedeCartaoId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
