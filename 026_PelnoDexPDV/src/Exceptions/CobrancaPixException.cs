/*
 * Exception type with the three usual constructors, which pass an optional message and inner
 * exception on to Exception.
 */
using System;

namespace PelnoDex.PDV.Exceptions
{
    public class CobrancaPixException : Exception
    {
        public CobrancaPixException() { }
        public CobrancaPixException(string message) : base(message) { }
        public CobrancaPixException(string message, Exception innerException) : base(message, innerException) { }
    }
}
