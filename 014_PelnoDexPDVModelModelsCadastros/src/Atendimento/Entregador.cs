using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A delivery person.
    /// </summary>
    public class Entregador : Entity
    {
        [Column("cEntregador")]
        public double Id { get; set; }
        public string Nome { get; set; }

        public override string ToString() => this.Nome ?? base.ToString();
    }
}
