using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A buyer name used before with a phone (the attendances' Comprador).
    /// </summary>
    public class ClienteComprador : Entity
    {
        public string Nome { get; set; }

        public override string ToString() => this.Nome ?? base.ToString();
    }
}
