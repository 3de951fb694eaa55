using Veltatec.Business.Cadastros.Seguranca;
using PelnoDex.PDV.Web.Utils;
using System.Web.Services.Protocols;

namespace PelnoDex.PDV.Web.Protocols
{
    /// <summary>
    /// Implementa as credenciais do usuário na comunicação com o serviço de integração.
    /// </summary>
    public class UserCredentials : SoapHeader
    {
        // Atributos constantes.

        /// <summary>
        /// Login padrão Veltatec.
        /// </summary>
        internal const string VELTATEC_USER_LOGIN = "veltatec";

        /// <summary>
        /// Retorna a versão do WEB SERVICE.
        /// </summary>
        internal static string GetVersaoWebService()
        {
            // The version reported to clients comes from the running assembly, not from a fixed
            // value.
            return AssemblyUtils.GetAppVersion();
        }

        /// <summary>
        /// Usuário de acesso ao WEB SERVICE.
        /// </summary>
        public string Usuario { get; set; }

        /// <summary>
        /// Senha de acesso ao WEB SERVICE.
        /// </summary>
        public string Senha { get; set; }

        /// <summary>
        /// Versão do WEB SERVICE.
        /// </summary>
        public string Versao { get; set; }

        /// <summary>
        /// CNPJ da conta de integração.
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        /// Identificador da empresa.
        /// </summary>
        public int Empresa { get; set; }

        /// <summary>
        /// Retorna a senha padrão do usuário do WEB SERVICE (Veltatec).
        /// </summary>
        internal static string GetVeltatecPassword() => UsuarioBusiness.GetVeltatecPassword();

    }
}
