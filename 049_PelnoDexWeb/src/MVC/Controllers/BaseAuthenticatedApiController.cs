/*
 * Base for Web API controllers that copies the logged-in company, user, user code and user name
 * out of the ASP.NET session when the controller is constructed. It also keeps the
 * construction-time HttpContext, so that HttpContextProviderAttribute can put it back into
 * HttpContext.Current if that is null when an action runs.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.MVC.Filters;
using PelnoDex.Web.UI.Utils;
using System.Web;
using System.Web.Http;
using System.Web.SessionState;

namespace PelnoDex.Web.MVC.Controllers
{
    [HttpContextProvider]
    [AuthenticationApiFilter]
        public abstract class BaseAuthenticatedApiController : BaseApiController
    {
        public HttpContext HttpContextCurrent { get; private set; }
        protected HttpSessionState SessionState { get; private set; }
        protected Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa { get; set; }
        protected Domain.Entities.Cadastro.Seguranca.UsuarioVO Usuario { get; set; }
        protected int UsuarioCodigo { get; private set; }
        protected string UsuarioNome { get; }
        public BaseAuthenticatedApiController() : base()
        {
            try
            {
                SessionState = HttpContext.Current.Session;
                HttpContextCurrent = HttpContext.Current;
                Empresa = PageUtils.GetEmpresaLogada(HttpContext.Current.Session);
                Usuario = PageUtils.GetUsuarioLogado(HttpContext.Current.Session);
                // If any step throws, the empty catch leaves this property and the ones after it
                // at their defaults (0 and null).
                UsuarioCodigo = HttpContext.Current.Session[SessionNameEnum.UsuarioCodigo.ToString()].ToInteger();
                UsuarioNome = HttpContext.Current.Session[SessionNameEnum.UsuarioNome.ToString()].FormatString();
            }
            catch { /*NAO FARA NADA*/ }
        }
    }
}
