/*
 * A separate exception type for catching this condition on its own; each constructor forwards its
 * message and inner exception unchanged to System.Exception.
 */
namespace PelnoDex.PDV.Web.Exceptions
{
    using System;

    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException() : base()
        {
        }

        public InvalidConfigurationException(string message) : base(message)
        {
        }

        public InvalidConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
