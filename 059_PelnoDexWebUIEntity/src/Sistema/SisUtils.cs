using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Enum;
using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Sistema
{
    public static class SisUtils
    {
        public const string INTERVENSAO_QUERY_STRING = "Inv";
        public const string EMPRESA_QUERY_STRING = "hb";
        public const string PAGEID_QUERY_STRING = "PageId";
        public const string VERSION_COOKIE = "version";
        public const string VERSION_LOGIN_COOKIE = "versionLogin";

        /// <summary>
        /// Grava um cookie.
        /// </summary>
        /// <param name="name">Chave para gravar o sonteúdo do cookie.</param>
        /// <param name="value">Valor a gravar no cookie.</param>
        public static void SetCookie(string name, string value, Page page)
        {
            page.Response.Cookies[name].Value = value;
        }

        /// <summary>
        /// Retorna cookie.
        /// </summary>
        /// <param name="name">Chave para buscar o sonteúdo do cookie.</param>
        public static string GetCookie(string name, Page page)
        {
            string retorno = null;
            // A missing cookie returns null rather than an empty string.
            if (page.Request.Cookies[name] != null)
            {
                retorno = page.Request.Cookies[name].Value;
            }
            return retorno;
        }

        /// <summary>
        /// Resgata uma informação do Session para trabalhar com dados na Sessão.
        /// </summary>
        /// <param name="name">Chave do sessão</param>
        public static string GetSession(object name, Page page)
        {
            // A missing key returns "" rather than null.
            string value = "";

            if (page.Session[name.ToString()] != null)
                value = page.Session[name.ToString()].ToString();

            return value;
        }

        /// <summary>
        /// Salva uma informação no Session para trabalhar com dados na Sessão.
        /// </summary>
        /// <param name="name">Chave onde irá ficar salvo o valor.</param>
        /// <param name="value">Valor a ser salvo na sessão.</param>
        public static void SetSession(object name, string value, Page page)
        {
            // Session.Add replaces any value already stored under the same key.
            page.Session.Add(name.ToString(), value);
        }


        /// <summary>
        /// Salva uma informação no Session para trabalhar com dados na Sessão.
        /// </summary>
        /// <param name="name">Chave onde irá ficar salvo o valor.</param>
        /// <param name="value">Valor a ser salvo na sessão.</param>
        public static void SetSession(object name, string value, HttpSessionState session)
        {
            session.Add(name.ToString(), value);
        }

        /// <summary>
        /// Salva as variáveis da sessão da empresa
        /// </summary>
        /// <param name="empresa"></param>
        /// <param name="page"></param>
        public static void SetSessionEmpresa(EmpresaVO empresa, Page page)
        {
            SetSession(SessionNameEnum.EmpresaCodigo, empresa.Id.ToString(), page);
            SetSession(SessionNameEnum.EmpresaNome, empresa.PessoaJuridica.Pessoa.ApelidoFantasia, page);
        }
        
        /// <summary>
        /// Salva as variáveis da sessão da empresa e do usuário
        /// </summary>
        /// <param name="empresa"></param>
        /// <param name="usuario"></param>
        /// <param name="page"></param>
        public static void SetSessionEmpresaUsuario(EmpresaVO empresa, UsuarioVO usuario, Page page)
        {
            SetSession(SessionNameEnum.UsuarioCodigo, usuario.Id.ToString(), page);
            SetSession(SessionNameEnum.UsuarioLogin, usuario.Login, page);
            SetSession(SessionNameEnum.UsuarioNome, usuario.Nome, page);
            SetSession(SessionNameEnum.EmpresaCodigo, empresa.Id.ToString(), page);
            SetSession(SessionNameEnum.EmpresaNome, empresa.PessoaJuridica.Pessoa.ApelidoFantasia, page);
        }


        /// <summary>
        /// Salva as variáveis da sessão da empresa e do usuário
        /// </summary>
        /// <param name="empresa"></param>
        /// <param name="usuario"></param>
        /// <param name="session"></param>
        public static void SetSessionEmpresaUsuario(EmpresaVO empresa, UsuarioVO usuario, HttpSessionState session)
        {
            SetSession(SessionNameEnum.UsuarioCodigo, usuario.Id.ToString(), session);
            SetSession(SessionNameEnum.UsuarioLogin, usuario.Login, session);
            SetSession(SessionNameEnum.UsuarioNome, usuario.Nome, session);
            SetSession(SessionNameEnum.EmpresaCodigo, empresa.Id.ToString(), session);
            SetSession(SessionNameEnum.EmpresaNome, empresa.PessoaJuridica.Pessoa.ApelidoFantasia, session);
        }

        /// <summary>
        /// Verifica a versão da DLL pelo cookie de login.
        /// </summary>
        public static bool CheckVersionLogin(Assembly assembly, Page page)
        {
            return CheckVersion(assembly, page, VERSION_LOGIN_COOKIE);
        }

        /// <summary>
        /// Verifica a versão da DLL pelo cookie principal.
        /// </summary>
        public static bool CheckVersionPrincipal(Assembly assembly, Page page)
        {
            return CheckVersion(assembly, page, VERSION_COOKIE);
        }

        /// <summary>
        /// Função de verificação de version do site de acordo com o cookie informado.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="page"></param>
        /// <param name="cookieName"></param>
        /// <returns></returns>
        public static bool CheckVersion(Assembly assembly, Page page, string cookieName)
        {
            // Obtém a versão do assembly informado
            Version version = assembly.GetName().Version;

            string cookie = GetCookie(cookieName, page);

            string nVersion = $"{version.Minor}.{version.Build}.{version.Revision}";
            // When there is no cookie or the version differs, the new version is stored for one
            // year and the page is reloaded, so the browser picks up the new scripts. Returning
            // false tells the caller to stop handling the request.
            if (StringUtils.IsEmpty(cookie) || cookie != nVersion)
            {
                SetCookie(cookieName, nVersion, page);
                page.Response.Cookies[cookieName].Expires = DateTime.Now.AddYears(1);
                ControlUtils.Call("window.location.reload(true);");
                return false;
            }
            return true;
        }

        public static void ClearCookies(Page page)
        {
        }
    }
}
