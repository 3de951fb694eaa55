using System;

namespace PelnoDex.Web.Error
{
    /// <summary>
    /// A request the data refuses (a rule of the register), as opposed to a failure of the site.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
