using System;
using System.Text;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using PelnoDex.PDV.Web.Utils;
using Tests.Shared;
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The Basic authentication of the Web API routes: the PDV sends user "veltatec" with the
    /// installation's support password, encrypted (PdvRestExtension.SetHttpBasicAuthenticator).
    /// </summary>
    [Collection("Site")]
    public class AuthorizationTests
    {

        private static string Basic(string user, string password) =>
            "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));

        [Fact]
        public void BasicAuth_RefusesAnythingButThePdvCredential()
        {
            // The support password is derived from the configured database password (the site
            // fixture's configuration), as the site's is.
            var senha = EncryptUtils.Encrypt(UsuarioBusiness.GetVeltatecPassword());

            Assert.False(AuthorizationUtils.IsAuthenticated((string)null));
            Assert.False(AuthorizationUtils.IsAuthenticated("Bearer " + senha));
            Assert.False(AuthorizationUtils.IsAuthenticated(Basic("admin", senha)));
            Assert.False(AuthorizationUtils.IsAuthenticated(Basic("veltatec", EncryptUtils.Encrypt(UsuarioBusiness.GetVeltatecPassword() + "0"))));
            Assert.True(AuthorizationUtils.IsAuthenticated(Basic("veltatec", senha)));
        }
    }
}
