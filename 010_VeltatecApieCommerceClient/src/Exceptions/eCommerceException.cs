/*
 * Exception type for this client, with the three standard Exception constructors passing message
 * and inner exception to the base class.
 */
using System;

namespace Veltatec.Api.eCommerce.Client.Exceptions
{
    public class eCommerceException : Exception
    {
        public eCommerceException()
        {
        }

        public eCommerceException(string message) : base(message)
        {
        }

        public eCommerceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
