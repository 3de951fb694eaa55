/*
 * SOAP header carrying the caller's user name and password, which are compared against a fixed
 * login and a password fetched through UsuarioBusiness on each check.
 */
using System.Web.Services.Protocols;
using Veltatec.Business.Cadastros.Seguranca;

namespace Veltatec.Web.Services.Lib.Protocols {
    public class UserCredentials : SoapHeader {
        public const string VELTATEC_USER_LOGIN = "veltatec";

        public string UserName { get; set; }

        public string Password { get; set; }

        public static string GetVeltatecPassword() {
            return UsuarioBusiness.GetVeltatecPassword();            
        }
    }
}
