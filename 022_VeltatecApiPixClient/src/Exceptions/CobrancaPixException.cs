/*
 * Thrown when the status check reports the Pix service unreachable; every other PixHelper failure
 * throws InvalidOperationException.
 */
using System;

namespace Veltatec.Api.Pix.Client.Exceptions
{
    public class CobrancaPixException : Exception
    {
        public CobrancaPixException() : base() 
        {
        }

        public CobrancaPixException(string message) : base(message)
        {
        }

        public CobrancaPixException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
