using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Pessoa
{
    /// <summary>
    /// PessoaTipo together with PessoaId identifies whose fingerprint this is. ToString falls back
    /// to the base text when Descricao is null.
    /// </summary>
    public class Biometria : Entity
    {
        [Column("cBiometria")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Finger { get; set; }
        public int PessoaTipo { get; set; }
        [Column("cPessoa")]
        public double PessoaId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
