using System;

namespace PelnoDex.Business.Exceptions
{
    /// <summary>
    /// The supplier invoice being imported already exists and is not cancelled.
    /// </summary>
    public class NotaFiscalFornecedorJaImportadaException : Exception
    {
        public NotaFiscalFornecedorJaImportadaException(string message) : base(message)
        {
        }
    }
}
