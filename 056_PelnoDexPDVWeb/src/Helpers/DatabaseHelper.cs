using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Contracts;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Utils;
using Safe.Data.Utils;
using Safe.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Integrator.Lib.Enums;

namespace PelnoDex.PDV.Web.Helpers
{
    /// <summary>
    /// Registers the management system's database from config.json (server, database, user and
    /// password, read through Preferences) for the entity manager and the repositories.
    /// </summary>
    public static class DatabaseHelper
    {
        /// <summary>
        /// Runs at start and again from the static constructors of the API, SOAP and handler
        /// bases; once a configuration is registered the later calls do nothing.
        /// </summary>
        public static void ConfigureAllDatabases()
        {
            if (HasConfiguration())
            {
                return;
            }

            var applicationType = Preferences.ApplicationType;
            Type entityType;

            switch (applicationType)
            {
                case ApplicationType.PelnoDex:
                    entityType = typeof(PelnoDexEntity);
                    break;
                case ApplicationType.Safe:
                    entityType = typeof(SafeEntity);
                    break;
                default:
                    throw new InvalidOperationException("Sistema Gestor não configurado.");
            }

            EntityManagerHelper.AddConfiguration(applicationType.ToString(), entityType.Assembly, Preferences.ServerName, Preferences.DatabaseName,
                DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, Preferences.Username, Preferences.Password);

            // The PDV's entities arrive serialized in the points of sale's uploads: their mapping
            // is needed to read them, with no database of their own here.
            EntityManagerHelper.AddConfiguration("PDV", typeof(PdvEntity).Assembly, DatabaseTypeEnum.MySql);

            // The company and user parameters the business reads, cached as the ERP web loads them at
            // its start; a failure is logged and the site still starts.
            if (applicationType == ApplicationType.PelnoDex)
            {
                try
                {
                    PreferenciaBusiness.InitParametros();
                }
                catch (Exception ex)
                {
                    LoggerUtils.LogError(LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()), "Metodo: InitParametros", ex);
                }
            }

            // The Safe companies may each have their own server and database (DbContext reads them).
            if (applicationType == ApplicationType.Safe)
            {
                SafeEntityUtils.Configure(Preferences.ServerName, Preferences.DatabaseName, Preferences.IsUsarEmpresasInterSafe);
            }
        }

        public static bool HasConfiguration()
        {
            return EntityManagerHelper.HasConfiguration();
        }

        /// <summary>
        /// The CNPJ of the company as the management system stores it (null when it has none).
        /// </summary>
        public static string GetCnpj(int empresaId)
        {
            return Preferences.ApplicationType == ApplicationType.Safe
                ? SafeIntegratorBusiness.GetEmpresaCnpj(empresaId)
                : PelnoDexIntegratorBusiness.GetEmpresaCnpj(empresaId);
        }
    }
}
