using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// One of a customer's addresses, with the description of its type.
    /// </summary>
    public class ClienteEndereco : Entity
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Tipo { get; set; }

        public override string ToString() => this.Endereco ?? base.ToString();
    }
}
