using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// Each boolean marks one kind of payment means, and nothing here keeps them mutually
    /// exclusive.
    /// </summary>
    public class MeioPagamento : Entity
    {
        [Column("cMeioPagamento")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public bool Dinheiro { get; set; }
        public bool Prazo { get; set; }
        public bool Cartao { get; set; }
        public bool TEF { get; set; }
        public bool Cheque { get; set; }
        public bool Vale { get; set; }
        public bool Credito { get; set; }
        public bool Boleto { get; set; }
        public bool Pix { get; set; }
        public bool Deposito { get; set; }
        public bool Troca { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
