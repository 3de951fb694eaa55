/*
 * Builds and checks the single named "Integrator" database configuration used by the entity
 * manager layer. The entity assembly comes from the configured management system and the provider
 * factory from the configured database type. The two-argument ConfigureDatabase clears earlier
 * configurations, registers decrypted credentials, then opens and closes a test connection,
 * clearing everything again if any step fails. The parameterless overload registers a server-level
 * configuration only when none exists, and ConnectDatabase later tests a chosen database against
 * it. MakeConnectionInfo reads back whatever configuration is current, so one of these must have
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.NFe.Monitor.Config;
using MySql.Data.MySqlClient;
using PelnoDex.Domain.Contracts;
using Safe.Data.Utils;
using Safe.Domain.Contracts;

namespace Veltatec.NFe.Monitor.Helpers
{
    internal static class DatabaseHelper
    {
        private const string INTEGRATOR_DB = "Integrator";

        /// <summary>
        /// Missing settings raise XmlException. Once registration starts, any failure is wrapped in
        /// InvalidOperationException with the original as its inner exception, and that includes an
        /// XmlException raised by TestConnection.
        /// </summary>
        public static void ConfigureDatabase(string serverName, string databaseName)
        {
            // Because clearing happens before validation, a validation throw below still leaves no
            // configuration registered, rather than the previous one.
            EntityManagerHelper.ClearAllConfigurations();

            Type entityType;

            switch (Preferences.SistemaGestor)
            {
                case ApplicationType.PelnoDex:
                    entityType = typeof(PelnoDexEntity);
                    break;
                case ApplicationType.Safe:
                    entityType = typeof(SafeEntity);
                    break;
                default:
                    throw new XmlException("Sistema Gestor não informado.");
            }

            if (string.IsNullOrEmpty(serverName))
                throw new XmlException("Servidor de banco de dados não informado.");

            if (string.IsNullOrEmpty(databaseName))
                throw new XmlException("Banco de dados não informado.");

            try
            {
                var username = EncryptUtils.Decrypt(Preferences.UsuarioBancoDados);
                var password = EncryptUtils.Decrypt(Preferences.SenhaBancoDados);

                AddConfiguration(entityType.Assembly, serverName, databaseName, username, password);

                TestConnection(entityType, databaseName);
            }
            catch (Exception ex)
            {
                // Removes the configuration that was just added, so a failed attempt does not stay
                // registered for later HasConfiguration or MakeConnectionInfo calls.
                EntityManagerHelper.ClearAllConfigurations();

                throw new InvalidOperationException("Falha ao conectar no banco de dados: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Unlike the other overload, this one neither clears nor tests. An existing configuration
        /// is kept as is, even if it names another server. The database name is registered empty,
        /// so callers supply the database per connection through MakeConnectionInfo or
        /// ConnectDatabase.
        /// </summary>
        public static void ConfigureDatabase()
        {
            var serverName = Preferences.ServidorBancoDados;

            if (string.IsNullOrEmpty(serverName))
                throw new XmlException("Servidor de banco de dados não informado.");

            var entityType = GetEntityType();

            var hasConfiguration = EntityManagerHelper.HasConfiguration();
            if (!hasConfiguration)
            {
                var username = EncryptUtils.Decrypt(Preferences.UsuarioBancoDados);
                var password = EncryptUtils.Decrypt(Preferences.SenhaBancoDados);

                AddConfiguration(entityType.Assembly, serverName, "", username, password);
            }
        }

        /// <summary>
        /// Reports failure as (false, exception) instead of throwing. It captures the XmlException
        /// from GetEntityType and any exception from TestConnection, and returns (true, null) when
        /// the test connection opens and closes.
        /// </summary>
        public static (bool success, Exception error) ConnectDatabase(string databaseName)
        {
            Type entityType;
            try
            {
                entityType = GetEntityType();
            }
            catch (XmlException ex)
            {
                return (false, ex);
            }

            try
            {
                TestConnection(entityType, databaseName);
            }
            catch (Exception ex)
            {
                return (false, ex);
            }

            return (true, null);
        }

        private static Type GetEntityType()
        {
            switch (Preferences.SistemaGestor)
            {
                case ApplicationType.PelnoDex:
                    return typeof(PelnoDexEntity);
                case ApplicationType.Safe:
                    return typeof(SafeEntity);
                default:
                    throw new XmlException("Sistema Gestor não informado.");
            }
        }

        /// <summary>
        /// The database argument replaces the configured one, so one server configuration can reach
        /// several databases. The provider template receives server, database, user and password as
        /// arguments 0 to 3; for example, S, D, U and P fill {0}, {1}, {2} and {3}.
        /// </summary>
        public static DbConnectionInfo MakeConnectionInfo(string database)
        {
            var config = EntityManagerHelper.GetCurrentConfiguration();

            var user = config.User;
            var password = config.Password;
            var server = config.Server;

            var connectionString = string.Format(Preferences.TipoBancoDados.ConnectionString(), server, database, user, password);

            var dbProviderFactory = config.DbProviderFactory;
            var databaseCommandTimeout = config.GetProperty("database.command_timeout");

            return new DbConnectionInfo
            {
                DatabaseConnectionString = connectionString,
                DbProviderFactory = dbProviderFactory,
                DatabaseCommandTimeout = databaseCommandTimeout
            };
        }

        /// <summary>
        /// Opens and then closes a connection only to prove that the server is reachable and the
        /// credentials work. The using block disposes the entity manager whether or not this
        /// succeeds.
        /// </summary>
        private static void TestConnection(Type type, string database)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(type, MakeConnectionInfo(database)))
            {
                try
                {
                    entityManager.OpenConnection();
                    entityManager.CloseConnection();
                }
                catch (SqlException ex)
                {
                    //login failed
                    if (ex.Number == 18456)
                    {
                        // Keeps the SQL text and the inner exception. Every other SqlException
                        // number is rethrown unchanged, and MySQL errors are not SqlException, so
                        // they pass through without this translation.
                        throw new XmlException("Usuário ou senha do servidor de banco de dados inválidos. " + ex.Message, ex);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Switches the global configuration to the SafeEntity assembly whatever
        /// Preferences.SistemaGestor says; the credentials arrive encrypted. It returns one Empresa
        /// per SafeEntityUtils database whose key is in empresasMarcadas. For example, databases
        /// keyed 1, 2 and 3 with empresasMarcadas {2} give a single Empresa with EmpresaId 2. On
        /// success the configuration stays registered.
        /// </summary>
        public static IList<Empresa> GetEmpresasSafe(string serverName, string databaseName, string username, string password, IList<int> empresasMarcadas)
        {
            EntityManagerHelper.ClearAllConfigurations();

            var entityType = typeof(SafeEntity);

            AddConfiguration(entityType.Assembly, serverName, databaseName, EncryptUtils.Decrypt(username), EncryptUtils.Decrypt(password));

            try
            {
                TestConnection(entityType, databaseName);

                // Runs after the connection test, so an unreachable server fails with the
                // connection error before the Databases list read below is filled.
                SafeEntityUtils.Configure(serverName, databaseName, isUsarEmpresasInter: true);

                var empresas = new List<Empresa>();

                foreach (var safeEntityDatabase in SafeEntityUtils.Databases)
                {
                    var empresa = safeEntityDatabase.Value;

                    if (!empresasMarcadas.Contains(safeEntityDatabase.Key))
                        continue;

                    empresas.Add(new Empresa
                    {
                        EmpresaId = safeEntityDatabase.Key,
                        BancoDados = empresa.DatabaseName
                    });
                }

                return empresas;
            }
            catch
            {
                // Clears the global configuration and rethrows the original exception unchanged,
                // unlike ConfigureDatabase, which wraps it.
                EntityManagerHelper.ClearAllConfigurations();
                throw;
            }
        }

        /// <summary>
        /// Registers under the fixed INTEGRATOR_DB name with the isolation level name
        /// "ReadUncommitted". MySql selects MySqlClientFactory; every other TipoBancoDados value
        /// falls back to SqlClientFactory.
        /// </summary>
        private static void AddConfiguration(Assembly assembly, string serverName, string databaseName, string username, string password)
        {
            var dbProviderFactory = Preferences.TipoBancoDados == DatabaseTypeEnum.MySql ? (DbProviderFactory)MySqlClientFactory.Instance : SqlClientFactory.Instance;

            EntityManagerHelper.AddConfiguration(
                INTEGRATOR_DB,
                assembly,
                serverName,
                databaseName,
                Preferences.TipoBancoDados,
                dbProviderFactory,
                username,
                password,
                "ReadUncommitted");
        }
    }
}
