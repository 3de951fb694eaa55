/*
 * Checks HTTP Basic credentials taken from the Authorization header of classic ASP.NET or Web API
 * requests. Every overload reads the header and delegates to the string overload, which decodes
 * "user:password" and compares both parts with fixed expected values.
 */
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;

namespace PelnoDex.PDV.Web.Utils
{
    public static class AuthorizationUtils
    {
        public static bool IsAuthenticated(HttpContext context)
        {
            string authorizationHeader = context.Request.Headers["Authorization"];
            return IsAuthenticated(authorizationHeader);
        }

        public static bool IsAuthenticated(HttpRequestMessage request)
        {
            // A missing header returns false. When several values are present, only the first is
            // checked.
            if (!request.Headers.Contains("Authorization"))
            {
                return false;
            }

            return IsAuthenticated(request.Headers.GetValues("Authorization").First());
        }

        public static bool IsAuthenticated(HttpRequestBase httpRequest)
        {
            string authorizationHeader = httpRequest.Headers["Authorization"];
            return IsAuthenticated(authorizationHeader);
        }

        public static bool IsAuthenticated(string authHeader)
        {
            // StartsWith is case-sensitive, so a header beginning "basic" is rejected.
            if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Basic"))
            {
                return false;
            }

            string encodedCredentials = authHeader.Substring("Basic ".Length).Trim();
            // A malformed Base64 value makes Convert.FromBase64String throw FormatException
            // instead of returning false.
            string decodedCredentials = Encoding.UTF8.GetString(Convert.FromBase64String(encodedCredentials));
            // The split is at the first colon, so the password may contain colons, e.g. "u:a:b"
            // gives user "u" and password "a:b".
            int separatorIndex = decodedCredentials.IndexOf(':');

            if (separatorIndex < 0)
            {
                return false;
            }

            string username = decodedCredentials.Substring(0, separatorIndex);
            string password = decodedCredentials.Substring(separatorIndex + 1);

            // The sent password is decrypted with EncryptUtils.Decrypt and then compared with the
            // value from UsuarioBusiness.GetVeltatecPassword.
            return username == "veltatec" && EncryptUtils.Decrypt(password) == UsuarioBusiness.GetVeltatecPassword();
        }
    }
}
