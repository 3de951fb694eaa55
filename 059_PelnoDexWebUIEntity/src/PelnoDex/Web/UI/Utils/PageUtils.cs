/*
 * Resolves the logged-in company and user from the ASP.NET session. It reads a code stored under a
 * session key, converts it to a number and looks it up in the shared Core.Repository dictionaries,
 * which must already be loaded. Get* methods throw SessionInvalidException when the code is
 * absent, the repository is null or the lookup fails in any other way. TryGet* wrappers turn any
 * exception into null, and the Id helpers turn that null into 0. The file also builds a
 * pipe-separated connection identity string from the current request and session, even when
 * HttpContext.Current is absent.
 */
using System;
using System.Web;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Error;
using Veltatec.Base.Utils;
using Newtonsoft.Json;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Business;
using PelnoDex.Web.UI.Enum;
using HttpSession = System.Web.SessionState.HttpSessionState;

namespace PelnoDex.Web.UI.Utils
{
    public static class PageUtils
    {
        #region Métodos

        #region Empresa

        public static double TryGetEmpresaLogadaId(this Page page)
        {
            // A missing company and a company whose Id is 0 both give 0, so callers cannot tell
            // them apart.
            return page.TryGetEmpresaLogada()?.Id ?? 0D;
        }

        public static EmpresaVO TryGetEmpresaLogada(this Page page)
        {
            return TryGetEmpresaLogada(page.Session);
        }

        public static EmpresaVO TryGetEmpresaLogada(this HttpSession session)
        {
            try
            {
                // Every exception is swallowed here, including SessionInvalidException, so the
                // reason for a failure is lost.
                return session.GetEmpresaLogada();
            }
            catch
            {
                return null;
            }
        }

        private static EmpresaVO GetEmpresaLogada(string empresaCodigo)
        {
            try
            {
                if (empresaCodigo != null)
                {
                    // This entity is built from the code only so that its PrimaryKey can be used
                    // as the repository key.
                    var empresa = new EmpresaVO();
                    empresa.SetEntityId(empresaCodigo.ToDouble());
                    empresa.MakeLoaded();

                    if (Core.Repository.Empresas == null)
                    {
                        throw new SessionInvalidException("Repositório de empreass não carregados.");
                    }

                    // When the key is not in the repository, the entity built above is returned
                    // with only its id set and marked loaded, so a stale code still yields a
                    // non-null result.
                    if (Core.Repository.Empresas.ContainsKey(empresa.PrimaryKey))
                    {
                        empresa = Core.Repository.Empresas[empresa.PrimaryKey];
                    }

                    return empresa;
                }

                throw new SessionInvalidException("Empresa inválida, a sessão expirou.");
            }
            catch (SessionInvalidException)
            {
                // Rethrown unchanged so the repository-not-loaded message is kept and not replaced
                // by the generic one below.
                throw;
            }
            catch
            {
                // Any other exception raised in the block, such as one from the numeric
                // conversion, is reported as an expired session.
                throw new SessionInvalidException("Empresa inválida, a sessão expirou.");
            }
        }

        public static EmpresaVO GetEmpresaLogada(this HttpSession session)
        {
            // This overload and the HttpSessionStateBase one read the same key, so WebForms and
            // wrapped sessions resolve the same company.
            return GetEmpresaLogada(session[SessionNameEnum.EmpresaCodigo.ToString()].FormatString());
        }

        public static EmpresaVO GetEmpresaLogada(this HttpSessionStateBase session)
        {
            return GetEmpresaLogada(session[SessionNameEnum.EmpresaCodigo.ToString()].FormatString());
        }

        public static EmpresaVO GetEmpresaLogada(this Page page)
        {
            return page.Session.GetEmpresaLogada();
        }

        public static EmpresaVW GetEmpresaVWLogada(this Page page)
        {
            try
            {
                var empresaCodigo = page.Session[SessionNameEnum.EmpresaCodigo.ToString()];

                if (empresaCodigo != null)
                {
                    var empresa = new EmpresaVW();
                    empresa.SetEntityId(empresaCodigo.ToDouble());
                    empresa.MakeLoaded();

                    if (Core.Repository.Empresas == null)
                    {
                        throw new SessionInvalidException("Repositório de empreass não carregados.");
                    }

                    if (Core.Repository.Empresas.ContainsKey(empresa.PrimaryKey))
                    {
                        empresa = Core.Repository.Empresas[empresa.PrimaryKey];
                    }

                    return empresa;
                }

                throw new SessionInvalidException("Empresa inválida, a sessão expirou.");
            }
            catch (SessionInvalidException)
            {
                throw;
            }
            catch
            {
                throw new SessionInvalidException("Empresa inválida, a sessão expirou.");
            }
        }

        #endregion  

        #region Usuario

        public static double TryGetUsuarioLogadoId(this Page page)
        {
            // Gives 0 when no user resolves, mirroring TryGetEmpresaLogadaId.
            return page.TryGetUsuarioLogado()?.Id ?? 0D;
        }

        public static UsuarioVO TryGetUsuarioLogado(this Page page)
        {
            return TryGetUsuarioLogado(page.Session);
        }

        public static UsuarioVO TryGetUsuarioLogado(this HttpSession session)
        {
            try
            {
                return session.GetUsuarioLogado();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true whenever a numeric code is in the session, even if the repository lacks it,
        /// because the lookup then returns the placeholder and not null.
        /// </summary>
        public static bool IsUsuarioLogado(this HttpSession session)
        {
            try
            {
                return session.GetUsuarioLogado() != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as the company lookup, keyed by the user code and checked against
        /// Core.Repository.Usuarios.
        /// </summary>
        private static UsuarioVO GetUsuarioLogado(string usuarioCodigo)
        {
            try
            {
                if (usuarioCodigo != null)
                {
                    var usuario = new UsuarioVO();
                    usuario.SetEntityId(usuarioCodigo.ToDouble());
                    usuario.MakeLoaded();

                    if (Core.Repository.Usuarios == null)
                    {
                        throw new SessionInvalidException("Repositório de usuários não carregados.");
                    }

                    if (Core.Repository.Usuarios.ContainsKey(usuario.PrimaryKey))
                    {
                        usuario = Core.Repository.Usuarios[usuario.PrimaryKey];
                    }

                    return usuario;
                }

                throw new SessionInvalidException("Usuário inválido, a sessão expirou.");
            }
            catch (SessionInvalidException)
            {
                throw;
            }
            catch
            {
                throw new SessionInvalidException("Usuário inválido, a sessão expirou.");
            }
        }

        public static UsuarioVO GetUsuarioLogado(this HttpSession session)
        {
            return GetUsuarioLogado(session[SessionNameEnum.UsuarioCodigo.ToString()].FormatString());
        }

        public static UsuarioVO GetUsuarioLogado(this HttpSessionStateBase session)
        {
            return GetUsuarioLogado(session[SessionNameEnum.UsuarioCodigo.ToString()].FormatString());
        }

        public static UsuarioVO GetUsuarioLogado(this Page page)
        {
            return page.Session.GetUsuarioLogado();
        }

        public static UsuarioVO GetUsuarioLogado(this MasterPage masterPage)
        {
            return masterPage.Session.GetUsuarioLogado();
        }

        #endregion

        #region DbConnectionIdentity

        /// <summary>
        /// Collects the user and client host details for GetDbConnectionIdentityValue, and still
        /// works on threads where HttpContext.Current is null.
        /// </summary>
        public static string GetDbConnectionIdentity(System.Reflection.Assembly assembly)
        {
            System.Web.HttpApplication anonymousCallContext = null;

            if (HttpContext.Current == null && System.Threading.SynchronizationContext.Current != null)
            {
                // Without an HttpContext, the HttpApplication is read by reflection from the
                // non-public "_application" field of the current SynchronizationContext; if the
                // field does not exist, anonymousCallContext stays null.
                var anonymousCallContextFieldInfo = System.Threading.SynchronizationContext.Current.GetType().GetField("_application", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                anonymousCallContext = (HttpApplication)anonymousCallContextFieldInfo?.GetValue(System.Threading.SynchronizationContext.Current);
            }

            HttpRequest httpRequest;

            try
            {
                // Reading Request can throw when no request is available, so any failure leaves
                // httpRequest null.
                httpRequest = HttpContext.Current?.Request ?? anonymousCallContext?.Request;
            }
            catch
            {
                httpRequest = null;
            }

            HttpSession session;

            try
            {
                // Only HttpException is caught here; the session may be unavailable at this stage
                // of the pipeline.
                session = HttpContext.Current?.Session ?? anonymousCallContext?.Session;
            }
            catch (HttpException)
            {
                session = null;
            }

            // With no session or no code, Convert.ToInt32(null) gives 0. The null-conditional
            // chain on the next line leaves usuarioNome null rather than calling FormatString.
            var usuarioCodigo = Convert.ToInt32(session?[SessionNameEnum.UsuarioCodigo.ToString()]);
            var usuarioNome = session?[SessionNameEnum.UsuarioNome.ToString()].FormatString();

            var userHostAddress = httpRequest?.UserHostAddress;
            var userHostName = httpRequest?.UserHostName;

            return GetDbConnectionIdentityValue(assembly, usuarioCodigo, usuarioNome, userHostAddress, userHostName);
        }

        public static string GetDbConnectionIdentityValue(System.Reflection.Assembly assembly, int usuarioCodigo, string usuarioNome, string userHostAddress, string userHostName)
        {
            // The formatted assembly version is wrapped in a fixed application prefix.
            var applicationName = string.Format("ZenteBex({0})", AssemblyUtils.GetFormattedVersion(assembly));

            // User 5 named "ana" gives "5-ana"; with no session it gives "0-".
            var usuario = string.Format("{0}-{1}", usuarioCodigo, usuarioNome);

            var timestamp = DateTime.Now.FormatDateTime();

            // Five fields joined by '|' in a fixed order: application, user, local timestamp, host
            // address and host name. Null host values become empty segments, e.g. "…|0-|<time>||".
            return $"{applicationName}|{usuario}|{timestamp}|{userHostAddress}|{userHostName}";
        }

        #endregion

        #endregion
    }
}
