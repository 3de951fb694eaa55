/*
 * Carries the caller's credentials as a SOAP header. GenericServices compares Usuario and Senha,
 * and it rejects a zero Empresa or Vendedor by throwing. UsuarioLogado is not read by those
 * checks.
 */
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Security.Principal;

namespace Veltatec.Mobile.Web.Protocols
{
    public class UserCredentials : SoapHeader
    {
        public int Empresa
        {
            get;
            set;
        }
        public string Usuario
        {
            get;
            set;
        }
        public string Senha
        {
            get;
            set;
        }
        public int Vendedor
        {
            get;
            set;
        }
        public int UsuarioLogado
        {
            get;
            set;
        }
    }
}
