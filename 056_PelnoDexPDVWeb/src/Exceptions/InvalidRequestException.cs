/*
 * A separate exception type that callers can catch by itself; its constructors hand message and
 * inner exception unchanged to System.Exception.
 */
namespace PelnoDex.PDV.Web.Exceptions
{
    using System;

    public class InvalidRequestException : Exception
    {
        public InvalidRequestException() : base()
        {
        }

        public InvalidRequestException(string message) : base(message)
        {
        }

        public InvalidRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
