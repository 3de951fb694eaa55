/*
 * Provides shared helpers for SOAP web services: a static constructor that configures all
 * databases and ignores any error, a credential check for the request's SOAP header, factories for
 * the exporter and importer, and conversion of exceptions into error results.
 * ValidarUserCredentials runs its checks in a fixed order and throws at the first failure, so
 * returning normally means every check passed. The exporter and importer are both chosen by the
 * same configured application type.
 */
using System;
using System.Linq;
using System.Security.Authentication;
using System.Web;
using System.Web.Services;
using Veltatec.Base.Utils;
using Veltatec.Data;
using PelnoDex.PDV.Web.Exporter;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.Importer;
using PelnoDex.PDV.Web.Protocols;
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Services
{
    public class GenericService : WebService
    {
        protected const string SOAP_HEADER_MEMBER_NAME = "UserCredentialsSoapHeader";
        protected const string AUTHENTICATION_FAILED = "Houve falha na autenticação do uso do webservice.\nVerifique o calendário de todos os computadores que fazem uso do mesmo.";
        protected const string DEFAULT_NAME_SPACE = "http://www.vendor.example/";

        public UserCredentials UserCredentialsSoapHeader { get; set; }

        /// <summary>
        /// Runs once before the type is first used; the empty catch keeps a database configuration
        /// failure from surfacing as a type initialization error.
        /// </summary>
        static GenericService()
        {
            try
            {
                DatabaseHelper.ConfigureAllDatabases();
            }
            catch { }
        }

        protected void ValidarUserCredentials()
        {
            if (UserCredentialsSoapHeader == null)
            {
                throw new AuthenticationException(AUTHENTICATION_FAILED);
            }

            
            var versaoWebservice = UserCredentials.GetVersaoWebService();
            // An exact version mismatch rejects the call even when the user and password are
            // correct.
            if (versaoWebservice != UserCredentialsSoapHeader.Versao)
            {
                throw new AuthenticationException($"Webservice incompátivel com o VELTATEC PDV.{NewLine(2)}Versão webservice: {versaoWebservice}{NewLine(1)}Versão VELTATEC PDV: {UserCredentialsSoapHeader.Versao}");

            }

            if (!EntityManagerHelper.HasConfiguration())
            {
                throw new InvalidOperationException($"Sistema Gestor não configurado.");
            }

            // Items lives only for the current request, so the company stored here is per request;
            // an existing non-null entry is not replaced by a later call.
            if (HttpContext.Current != null)
            {
                if (!HttpContext.Current.Items.Contains("Empresa") || HttpContext.Current.Items["Empresa"] == null)
                {
                    HttpContext.Current.Items.Add("Empresa", UserCredentialsSoapHeader.Empresa);
                }
            }            

            // Three cases: stored CNPJ empty and header CNPJ present gives "CNPJ inválido"; both
            // present but different gives an authentication error; an empty header CNPJ skips both
            // checks.
            var cnpj = DatabaseHelper.GetCnpj(UserCredentialsSoapHeader.Empresa);
            if (string.IsNullOrEmpty(cnpj) && !string.IsNullOrEmpty(UserCredentialsSoapHeader.Cnpj))
            {
                throw new InvalidOperationException("CNPJ inválido.");
            }

            if (!string.IsNullOrEmpty(cnpj) && !string.IsNullOrEmpty(UserCredentialsSoapHeader.Cnpj) && cnpj != UserCredentialsSoapHeader.Cnpj)
            {
                throw new AuthenticationException($"Seu VELTATEC PDV está tentando sincronizar dados com o webservice de outra empresa.{NewLine(2)}CNPJ webservice: {FormaterUtils.FormatCnpj(cnpj)}{NewLine(1)}CNPJ VELTATEC PDV: {FormaterUtils.FormatCnpj(UserCredentialsSoapHeader.Cnpj)}");
            }

            // Only the fixed user "veltatec" with the password from GetVeltatecPassword passes.
            var result = UserCredentialsSoapHeader.Usuario == "veltatec" && UserCredentialsSoapHeader.Senha == UserCredentials.GetVeltatecPassword();
            if (!result)
            {
                throw new AuthenticationException(AUTHENTICATION_FAILED);
            }
        }

        protected static IExporter GetExporter()
        {
            return ExporterFactory.CreateExporter(Config.Preferences.ApplicationType);
        }

        protected static IImporter GetImporter()
        {
            return ImporterFactory.CreateImporter(Config.Preferences.ApplicationType);
        }

        /// <summary>
        /// Example: methodName "Sync" with an InvalidOperationException whose message is "X" gives
        /// Erro "WS (Sync)." plus one newline and "X", ErroTipo "System.InvalidOperationException",
        /// and an empty Result.
        /// </summary>
        protected WsResult ResultComErro(string methodName, Exception ex)
        {
            var erro = $"WS ({methodName}).{NewLine(1)}{ex.Message}";
            return new WsResult { Erro = erro, Result = string.Empty, ErroTipo = ex.GetType().FullName };
        }

        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
