namespace Veltatec.Api.Boleto.Client.Arguments
{
    /// <summary>
    /// Classe para request de criar client.
    /// </summary>
    public class CriaClientArgs : BaseArgs
    {
        /// <summary>
        /// When built with this constructor, Cnpj is null, and that null would be sent as cpfCnpj.
        /// </summary>
        internal CriaClientArgs()
        {
            // Para json deserialize.
        }

        /// <summary>
        /// Inicia a classe <see cref="CriaClientArgs"/>.
        /// </summary>
        /// <param name="cnpj">CPF ou CNPJ do client.</param>
        public CriaClientArgs(string cnpj) : base(cnpj)
        {
        }
    }
}
