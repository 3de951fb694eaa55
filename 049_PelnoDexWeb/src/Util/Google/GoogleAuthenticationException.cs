using System;

namespace PelnoDex.Web.Util.Google
{
    /// <summary>
    /// The user has not authorised the site at Google: the Google call stops here, its message
    /// already shown to the user by the integrator.
    /// </summary>
    public class GoogleAuthenticationException : Exception
    {
        public GoogleAuthenticationException(string message) : base(message)
        {
        }
    }
}
