using System;
using System.Configuration;
using System.Threading;
using System.Web;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Web;
using Google.Apis.Services;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Web.Util.Google
{
    /// <summary>
    /// Google access for one user of the system: the user's token is kept by GoogleDbDataStore under
    /// the user's Google account. Without a token, AuthorizeService returns false and leaves in
    /// AuthorizeScript the script that opens Google's consent page; Google then sends the user to
    /// FrmGoogleAuthRetorno, whose state names the integrator type, and the code it brings is
    /// exchanged for the token there. The client id and secret are the app settings GoogleClientId
    /// and GoogleClientSecret.
    /// </summary>
    public abstract class GoogleIntegrator
    {
        public const string RETORNO_URL = "/Recursos/Google/FrmGoogleAuthRetorno.aspx";

        protected string ApplicationName { get; } = "PelnoDex";

        public string AuthorizeScript { get; private set; }

        private readonly string[] scopes;

        protected GoogleIntegrator(string[] scopes, UsuarioVO usuario)
        {
            this.scopes = scopes;
        }

        protected abstract BaseClientService GetService(AuthorizationCodeWebApp.AuthResult authorization, UsuarioVO usuario);

        public bool AuthorizeService(UsuarioVO usuario, string serverUrl, HttpRequest request)
        {
            var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = ConfigurationManager.AppSettings["GoogleClientId"],
                    ClientSecret = ConfigurationManager.AppSettings["GoogleClientSecret"]
                },
                Scopes = scopes,
                DataStore = new GoogleDbDataStore(usuario)
            });

            string redirectUri = serverUrl + RETORNO_URL;
            string code = request?["code"];

            if (!string.IsNullOrEmpty(code))
                flow.ExchangeCodeForTokenAsync(usuario.ContaGoogle, code, redirectUri, CancellationToken.None).Wait();

            string state = string.Format("google_{0}_{1}_", usuario.Id, GetType().AssemblyQualifiedName);
            var authorization = new AuthorizationCodeWebApp(flow, redirectUri, state).AuthorizeAsync(usuario.ContaGoogle, CancellationToken.None).Result;

            if (authorization.Credential == null)
            {
                AuthorizeScript = string.Format("window.open('{0}', 'GoogleAuth', 'width=600,height=700');", HttpUtility.JavaScriptStringEncode(authorization.RedirectUri));
                return false;
            }

            GetService(authorization, usuario);
            return true;
        }
    }
}
