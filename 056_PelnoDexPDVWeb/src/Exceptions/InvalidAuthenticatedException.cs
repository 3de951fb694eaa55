/*
 * A distinct exception type that lets callers catch this case on its own; its three constructors
 * pass message and inner exception straight to System.Exception.
 */
namespace PelnoDex.PDV.Web.Exceptions
{
    using System;

    public class InvalidAuthenticatedException : Exception
    {
        public InvalidAuthenticatedException() : base()
        {
        }

        public InvalidAuthenticatedException(string message) : base(message)
        {
        }

        public InvalidAuthenticatedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
