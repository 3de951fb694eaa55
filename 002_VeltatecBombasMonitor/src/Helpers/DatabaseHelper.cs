/*
 * Registers the single database configuration the monitor uses, named "Integrator": MySQL for the
 * PDV integrator and SQL Server for the SAFE and PelnoDex integrators. It also checks that such a
 * configuration exists. ConfigureDatabase must run before the integrators create entity managers,
 * because they look the configuration up by their entity type. It always clears every existing
 * configuration first, so at most one is registered at a time. CheckIntegratorDb reads only
 * Preferences and the configuration list, and it reports every problem as an XmlException.
 */
using System;
using System.Xml;
using Veltatec.Integrator.Lib.Enums;
using Safe.Domain.Contracts;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Integrator.AplicacaoIntegrator;
using MySql.Data.MySqlClient;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using System.Data.SqlClient;
using PelnoDex.PDV.Domain.Contracts;

namespace Veltatec.Bombas.Monitor.Helpers
{
    public static class DatabaseHelper
    {
        private const string INTEGRATOR_DB = "Integrator";

        /// <summary>
        /// The entity type chosen here decides which assembly is registered, and that is what lets
        /// calls such as CreateEntityManager(typeof(PdvEntity)) find it later. An unknown
        /// integrator throws after the clear, leaving no configuration at all.
        /// </summary>
        public static void ConfigureDatabase(IAplicacao aplicacao, string serverName, string databaseName)
        {
            Veltatec.Data.Framework.Cfg.ConfigurationEnvironment.ClearAllConfigurations();

            Type entity;
            if (aplicacao is SafeIntegrator)
            {
                entity = typeof(SafeEntity);
            }
            else if (aplicacao is PelnoDexIntegrator)
            {
                entity = typeof(PelnoDexEntity);
            }
            else if (aplicacao is PdvIntegrator)
            {
                entity = typeof(PdvEntity);
            }
            else
            {
                throw new XmlException("ApplicationType não definido.");
            }

            try
            {
                if (string.IsNullOrEmpty(serverName))
                {
                    throw new XmlException("Servidor de banco de dados não informado.");
                }

                if (string.IsNullOrEmpty(databaseName))
                {
                    throw new XmlException("Banco de dados não informado.");
                }

                if (entity == typeof(PdvEntity))
                {
                    // User and password come from Preferences, with fixed fallbacks used only when
                    // those values are null; an empty string is passed through as is.
                    Veltatec.Data.EntityManagerHelper.AddConfiguration(INTEGRATOR_DB, entity.Assembly, serverName, databaseName, DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, Preferences.DataBaseUser ?? "root", Preferences.DataBasePassword ?? "<mysql-password>", null);
                }
                else
                {
                    Veltatec.Data.EntityManagerHelper.AddConfiguration(INTEGRATOR_DB, entity.Assembly, serverName, databaseName, DatabaseTypeEnum.MssqlServer, SqlClientFactory.Instance, Preferences.DataBaseUser ?? "sa", Preferences.DataBasePassword ?? "<sqlserver-password>", null);
                }
            }
            catch
            {
                // Clearing again on any failure means a half-registered configuration never
                // survives the exception.
                Veltatec.Data.Framework.Cfg.ConfigurationEnvironment.ClearAllConfigurations();
                throw;
            }
        }

        public static void CheckIntegratorDb()
        {
            try
            {
                // Only the three known application types pass; the empty branch is the success
                // path, and the catch below rewraps any error as an XmlException with the same
                // message.
                if (Preferences.Aplicacao == ApplicationType.Safe ||
                    Preferences.Aplicacao == ApplicationType.PelnoDex ||
                    Preferences.Aplicacao == ApplicationType.Pdv)
                {
                }
                else
                {
                    throw new XmlException("Parâmetro ApplicationType não definido.");
                }
            }
            catch (Exception ex)
            {
                throw new XmlException(ex.Message);
            }

            // Passes whenever any configuration is registered, without comparing it with
            // Preferences.Aplicacao.
            if (Veltatec.Data.Framework.Cfg.ConfigurationEnvironment.Configurations.Count == 0)
            {
                throw new XmlException("Bando de dados do Sistema Gestor não configurado.");
            }
        }
    }
}
