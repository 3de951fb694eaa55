/*
 * Exception that carries only a message, passed straight to Exception.
 */
using System;

namespace PelnoDex.Web.UI.Entity.Error
{
    public class SessionInvalidException : Exception
    {
        public SessionInvalidException(string message)
            :base(message)
        { }
    }
}
