/*
 * Holds one address type text; ToString shows Tipo, or the base text when Tipo is null.
 */
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// An address type description.
    /// </summary>
    public class ClienteEnderecoTipo : Entity
    {
        public string Tipo { get; set; }

        public override string ToString() => this.Tipo ?? base.ToString();
    }
}
