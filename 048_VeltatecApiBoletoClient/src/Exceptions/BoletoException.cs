using System;

namespace Veltatec.Api.Boleto.Client.Exceptions
{
    /// <summary>
    /// Boleto exceptions.
    /// </summary>
    public class BoletoException : Exception
    {
        /// <summary>
        /// Inicia uma nova instância da classe<see cref="BoletoException"/> padrão.
        /// </summary>
        public BoletoException()
        {
        }

        /// <summary>
        /// Inicia uma nova instância da classe<see cref="BoletoException"/> class with a specified error message.
        /// </summary>
        /// <param name="message"> A mensagem que descreve o erro.</param>
        public BoletoException(string message) : base(message)
        {
        }

        /// <summary>
        /// Inicia uma nova instância da classe<see cref="BoletoException"/> com a mensagem de erro especificada e uma referência
        /// para a exceção interna que é a causa dessa exceção.
        /// </summary>
        /// <param name="message">A mensagem que descreve o erro.</param>
        /// <param name="innerException">A exceção que é a causa da exceção atual.</param>
        public BoletoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
