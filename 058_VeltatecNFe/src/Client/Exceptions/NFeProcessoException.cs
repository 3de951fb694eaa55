using System;

namespace Veltatec.NFe.Client.Exceptions
{
    /// <summary>
    /// An NF-e/NFC-e that the tax authority did not authorize and that may not go to contingency.
    /// </summary>
    public class NFeProcessoException : Exception
    {
        public NFeProcessoException(string message) : base(message)
        {
        }
    }
}
