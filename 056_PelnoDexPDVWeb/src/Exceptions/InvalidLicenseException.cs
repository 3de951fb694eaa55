/*
 * A distinct exception type with the three usual constructors, each passing its message and inner
 * exception directly to System.Exception.
 */
namespace PelnoDex.PDV.Web.Exceptions
{
    using System;

    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException() : base()
        {
        }

        public InvalidLicenseException(string message) : base(message)
        {
        }

        public InvalidLicenseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
