using System.Web;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;
using static Google.Apis.Auth.OAuth2.Web.AuthorizationCodeWebApp;

namespace PelnoDex.Web.Util.Google
{
    /// <summary>
    /// Google Drive access for one user, with authorization handled by the base class using the
    /// scope of the files the site creates.
    /// </summary>
    public class GoogleDriveIntegrator : GoogleIntegrator
    {
        public DriveService DriveService { get; set; }

        public GoogleDriveIntegrator(UsuarioVO usuario)
            : base(new[] { DriveService.Scope.DriveFile }, usuario)
        {
        }

        protected override BaseClientService GetService(AuthResult authorization, UsuarioVO usuario)
        {
            DriveService = new DriveService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = authorization.Credential,
                ApplicationName = ApplicationName
            });

            return DriveService;
        }

        /// <summary>
        /// The user's Drive integrator, authorised. Without the user's authorisation: when
        /// isAbrirAutorizacao, the page opens Google's consent page; when isLancarExcecao, a
        /// GoogleAuthenticationException stops the caller, its message shown on the page; else null.
        /// </summary>
        public static GoogleDriveIntegrator GetIntegrator(UsuarioVO usuario, HttpRequest request, bool isAbrirAutorizacao, bool isLancarExcecao)
        {
            var integrator = new GoogleDriveIntegrator(usuario);
            string urlBase = request == null ? "" : request.Url.Scheme + "://" + request.Url.Authority;
            if (!StringUtils.IsEmpty(usuario.ContaGoogle) && integrator.AuthorizeService(usuario, urlBase, request))
                return integrator;

            if (isAbrirAutorizacao && integrator.AuthorizeScript != null)
                ControlUtils.Call(integrator.AuthorizeScript);
            if (!isLancarExcecao)
                return null;

            var excecao = new GoogleAuthenticationException("O usuário [" + usuario.Id + " - " + usuario.Nome + "] não autorizou o acesso ao Google Drive.");
            if (request != null)
                ControlUtils.ShowApplicationError(excecao.Message);
            throw excecao;
        }
    }
}
