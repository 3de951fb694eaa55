/*
 * Exposes the settings of the cached ConfigJson as static read-only properties, so the first
 * access loads config.json or creates it. Each access goes back to that cached instance. An empty
 * database user or password falls back to an encrypted default, an empty database type means SQL
 * Server, and a missing Servico flag means false.
 */
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using Veltatec.Integrator.Lib.Enums;

namespace Veltatec.NFe.Monitor.Config
{
    public static class Preferences
    {
        public static string ServidorBancoDados => ConfigJson.GetInstance().ServidorBancoDados;
        public static string UsuarioBancoDados => GetUsuarioBancoDados();
        public static string SenhaBancoDados => GetSenhaBancoDados();
        public static ApplicationType SistemaGestor => ConfigJson.GetInstance().GetSistemaGestor();
        /// <summary>
        /// An empty value means SQL Server; any other value is parsed by member name, for example
        /// "MySql".
        /// </summary>
        public static DatabaseTypeEnum TipoBancoDados => string.IsNullOrEmpty(ConfigJson.GetInstance().TipoBancoDados)
            ? DatabaseTypeEnum.MssqlServer : EnumUtils.GetEnumByName<DatabaseTypeEnum>(ConfigJson.GetInstance().TipoBancoDados);
        
        public static IList<Empresa> Empresas => ConfigJson.GetInstance().Empresas;
        public static bool IsSafeErp => ConfigJson.GetInstance().IsSafeErp();
        public static bool IsZenteBex => ConfigJson.GetInstance().IsZenteBex();
        public static bool IsServico => ConfigJson.GetInstance().Servico ?? false;

        /// <summary>
        /// An empty stored user gives the encrypted default, so callers receive the encrypted form
        /// either way; GetSenhaBancoDados follows the same rule.
        /// </summary>
        private static string GetUsuarioBancoDados()
        {
            var usuarioBancoDados = ConfigJson.GetInstance().UsuarioBancoDados;
            if(string.IsNullOrEmpty(value: usuarioBancoDados))
            {
                return "sa".Encrypt();
            }
        
            return usuarioBancoDados;
        }
        private static string GetSenhaBancoDados()
        {
            var senhaBancoDados = ConfigJson.GetInstance().SenhaBancoDados;
            if(string.IsNullOrEmpty(value: senhaBancoDados))
            {
                return "<senha-padrao>".Encrypt();
            }
            
            return senhaBancoDados;
        }
    }
}
