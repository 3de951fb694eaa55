/*
 * Exception type with only the standard empty, message and message-plus-inner constructors, so
 * callers can catch these failures separately by type.
 */
using System;

namespace PelnoDex.PDV.Exceptions
{
    public class TefException : Exception
    {
        public TefException()
        {
        }

        public TefException(string message) : base(message)
        {
        }

        public TefException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
