using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A kind of customer address (home, work, delivery).
    /// </summary>
    public class ClienteEnderecoTipo : Entity
    {
        public string Tipo { get; set; }
    }
}
