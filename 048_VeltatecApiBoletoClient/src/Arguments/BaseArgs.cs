using Newtonsoft.Json;

namespace Veltatec.Api.Boleto.Client.Arguments
{
    /// <summary>
    /// Argumentos base.
    /// </summary>
    public class BaseArgs
    {
        /// <summary>
        /// CPF ou CNPJ da pessoa cedente do boleto.
        /// </summary>
        [JsonIgnore]
        public string Cnpj { get; }

        /// <summary>
        /// The parameterless constructor leaves Cnpj null, because the property has no setter and
        /// deserialization cannot fill it.
        /// </summary>
        internal BaseArgs()
        {
            // Para json deserialize.
        }

        /// <summary>
        /// Inicia a classe <see cref="BaseArgs"/>.
        /// </summary>
        /// <param name="cnpj">CPF ou CNPJ da pessoa cedente do boleto.</param>
        public BaseArgs(string cnpj)
        {
            // Cnpj can be set only here, and it is never serialized into the encoded body.
            Cnpj = cnpj;
        }
    }
}
