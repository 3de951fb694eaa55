/*
 * Base class for web services that checks the credentials sent in a SOAP header. The checks are
 * layered: IsAuthenticated calls IsAuthenticatedSemVendedor, which calls
 * IsAuthenticatedSemEmpresa, and each level adds one requirement. Wrong credentials only make the
 * result false, while a zero company or seller throws. The header property must be set before any
 * check runs, or reading its fields throws a NullReferenceException.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.Security.Principal;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Mobile.Web.Protocols;

namespace Veltatec.Mobile.Web.Generic
{
    public class GenericServices : WebService
    {
        /// <summary>
        /// SOAP_HEADER_MEMBER_NAME equals the name of the UserCredentialsSoapHeader property below.
        /// </summary>
        public const string
            SOAP_HEADER_MEMBER_NAME = "UserCredentialsSoapHeader",
            AUTHENTICATION_FAILED = "Houve falha na autenticação do uso do serviço web",
            DEFAULT_NAME_SPACE_GOURMET = "http://gourmet.services.example/",
            DEFAULT_NAME_SPACE_COLETOR = "http://coletor.services.example/",
            DEFAULT_NAME_SPACE_BUSCAPRECO = "http://buscapreco.services.example/";

        public UserCredentials UserCredentialsSoapHeader
        {
            get;
            set;
        }
        public bool IsAuthenticatedSemEmpresa()
        {
            return UserCredentialsSoapHeader.Usuario == "veltatec" && UserCredentialsSoapHeader.Senha == UsuarioBusiness.GetVeltatecPassword();
        }
        public bool IsAuthenticatedSemVendedor()
        {
            bool result = this.IsAuthenticatedSemEmpresa();
            // This runs even when the credentials failed, so Empresa 0 always throws, whatever
            // result holds.
            if (UserCredentialsSoapHeader.Empresa == 0)
            {
                throw new InvalidOperationException("Empresa inválida.");
            }
            if (HttpContext.Current != null)
            {
                // Keeps only the first company stored in this request; calling Add again with the
                // same key would throw.
                if (HttpContext.Current.Items["Empresa"] == null)
                {
                    HttpContext.Current.Items.Add("Empresa", UserCredentialsSoapHeader.Empresa);
                }
            }
            return result;
        }
        public bool IsAuthenticated()
        {
            bool result = this.IsAuthenticatedSemVendedor();
            if (UserCredentialsSoapHeader.Vendedor == 0)
            {
                throw new InvalidOperationException("Vendedor inválido.");
            }
            return result;
        }
    }
}
