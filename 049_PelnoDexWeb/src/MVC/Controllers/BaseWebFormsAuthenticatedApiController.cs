/*
 * Base for Web API controllers that copies the logged-in company, user, user code and user name
 * out of the ASP.NET session in its constructor. Unlike BaseAuthenticatedApiController, it keeps
 * no HttpContext for later restoring. Any exception is swallowed, so the properties after the
 * failing step stay 0 or null.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.MVC.Filters;
using PelnoDex.Web.UI.Utils;
using System.Web;
using System.Web.SessionState;

namespace PelnoDex.Web.MVC.Controllers
{
    [AuthenticationApiFilter]
    public abstract class BaseWebFormsAuthenticatedApiController : BaseApiController
    {
        protected HttpSessionState SessionState;
        protected Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa { get; set; }
        protected Domain.Entities.Cadastro.Seguranca.UsuarioVO Usuario { get; set; }
        protected int UsuarioCodigo { get; private set; }
        protected string UsuarioNome { get; }
        public BaseWebFormsAuthenticatedApiController() : base()
        {
            try
            {
                SessionState = HttpContext.Current.Session;
                Empresa = PageUtils.GetEmpresaLogada(HttpContext.Current.Session);
                Usuario = PageUtils.GetUsuarioLogado(HttpContext.Current.Session);
                UsuarioCodigo = HttpContext.Current.Session[SessionNameEnum.UsuarioCodigo.ToString()].ToInteger();
                UsuarioNome = HttpContext.Current.Session[SessionNameEnum.UsuarioNome.ToString()].FormatString();
            }
            catch { /*NAO FARA NADA*/ }
        }
    }
}
