namespace PelnoDex.Business.Utils
{
    using System;

    /// <summary>
    /// Utilitaria para erro no aplicativo.
    /// </summary>
    public static class ErroUtils
    {
        /// <summary>
        /// Evento de erro da aplicao
        /// </summary>
        public static Action<string> ApplicationError { get; set; }

        /// <summary>
        /// Exibe a mensagem de erro no cliente.
        /// </summary>
        /// <param name="ex">Exceo do erro.</param>
        public static void ShowApplicationError(Exception ex)
        {
            // Only the exception message is forwarded, so the stack trace and inner exceptions
            // never reach the handler. A null ex throws here before the handler is called.
            ShowApplicationError(ex.Message);
        }

        /// <summary>
        /// Exibe a mensagem de erro no cliente.
        /// </summary>
        /// <param name="message">Mensagem do erro.</param>
        public static void ShowApplicationError(string message)
        {
            // With no handler assigned the error is silently dropped. The handler is a single
            // static slot shared by the whole process, so assigning it replaces any earlier
            // subscriber.
            if (ApplicationError != null)
            {
                ApplicationError(message);
            }
        }
    }
}
