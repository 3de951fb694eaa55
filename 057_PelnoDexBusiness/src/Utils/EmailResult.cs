namespace PelnoDex.Business.Utils
{
    /// <summary>
    /// Resultado do envio de e-mail.
    /// </summary>
    public class EmailResult
    {
        /// <summary>
        /// E-mail enviado com sucesso (true/false).
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Resposta (Mensagem do Servidor ou Erro).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Origem do erro.
        /// </summary>
        public string Origin { get; set; }
    }
}
