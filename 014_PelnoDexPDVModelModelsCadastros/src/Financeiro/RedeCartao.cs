using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// This is a card network with its code and Cnpj, which BandeiraCartao references through
    /// cRedeCartao.
    /// </summary>
    public class RedeCartao : Entity
    {
        [Column("cRedeCartao")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Rede { get; set; }
        public string Cnpj { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
