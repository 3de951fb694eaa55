/*
 * Registers named database configurations in the shared ConfigurationEnvironment, picks the
 * current one, and hands out entity managers. Every entity manager comes from one factory that is
 * built lazily from the configuration current at first use and then reused. The configuration for
 * a manager is chosen in one of four ways: the entity's own configuration, a lookup by the
 * assembly name of a type, an explicit configuration, or the current configuration. A
 * configuration must therefore be registered and made current before any manager is created.
 */
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using System;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using Veltatec.Domain.Contracts.Contracts;

namespace Veltatec.Data
{
    public static class EntityManagerHelper
    {
        public const string MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED = "The data environment is not configured.";
        /// <summary>
        /// Set on first read of EntityManagerFactory and reused by every later call, even after
        /// SetCurrentConfiguration selects another configuration.
        /// </summary>
        private static IEntityManagerFactory _entityManagerFactory;

        public static Configuration AddConfiguration(string configName, Assembly assembly,
                                                     string server, string database,
                                                     DatabaseTypeEnum databaseType, DbProviderFactory dbProviderFactory,
                                                     string user, string password, string isolationLevel = null)
        {
            // The ten-argument call resolves to the overload below, with no additional parameter.
            return AddConfiguration(configName, assembly, server, database, databaseType,
                                    dbProviderFactory, user, password, null, isolationLevel);
        }

        public static Configuration AddConfiguration(string configName, Assembly assembly,
                                                     string server, string database, DatabaseTypeEnum databaseType, DbProviderFactory dbProviderFactory,
                                                     string user, string password, string additionalParameter, string isolationLevel = null)
        {
            // The culture is fixed to en-US whatever the caller's culture is, and the provider is
            // derived from the database type.
            var configuration = new Configuration
                                {
                                    Name = configName,
                                    User = user,
                                    Password = password,
                                    Database = database,
                                    Server = server,
                                    AdditionalParameter = additionalParameter,
                                    CultureInfo = new CultureInfo("en-US"),
                                    DatabaseType = databaseType,
                                    DbProviderFactory = dbProviderFactory,
                                    Provider = databaseType.DatabaseProvider(),
                                };

            configuration.SetProperty("database.dialect", databaseType.Dialect());
            // A null isolation level is stored as null rather than skipped.
            configuration.SetProperty("database.isolation", isolationLevel);
            // The types of this assembly are mapped under this configuration.
            configuration.AddAssembly(assembly);

            return AddConfiguration(configuration);
        }

        /// <summary>
        /// Builds a mapping-only configuration with no server, database or credentials.
        /// </summary>
        public static Configuration AddConfiguration(string configName, Assembly assembly,
                                                     DatabaseTypeEnum databaseType)
        {
            var configuration = new Configuration
                                {
                                    Name = configName,
                                    IsMappingOnly = true,
                                    CultureInfo = new CultureInfo("en-US"),
                                    DatabaseType = databaseType,
                                    Provider = databaseType.DatabaseProvider(),
                                };

            configuration.SetProperty("database.dialect", databaseType.Dialect());
            // Mapping-only configurations never carry an isolation level.
            configuration.SetProperty("database.isolation", null);
            configuration.AddAssembly(assembly);

            return AddConfiguration(configuration);
        }

        /// <summary>
        /// Returns the same instance it registered, so callers can adjust it afterwards.
        /// </summary>
        private static Configuration AddConfiguration(Configuration configuration)
        {
            ConfigurationEnvironment.AddConfiguration(configuration);
            return configuration;
        }

        public static void SetCurrentConfiguration(string configName, bool createDatabaseSqlBuilder)
        {
            ConfigurationEnvironment.SetCurrentConfiguration(configName);
        }

        public static void SetCurrentConfiguration(string configName)
        {
            SetCurrentConfiguration(configName, true);
        }

        public static Configuration GetCurrentConfiguration()
        {
            return ConfigurationEnvironment.CurrentConfiguration;
        }

        public static Configuration GetConfiguration(string configName)
        {
            return ConfigurationEnvironment.Configurations[configName];
        }

        public static void ClearAllConfigurations()
        {
            ConfigurationEnvironment.ClearAllConfigurations();
        }

        public static bool HasConfiguration()
        {
            // True as soon as at least one configuration has been registered, whether or not one
            // is current.
            return ConfigurationEnvironment.Configurations.Count > 0;
        }

        private static IEntityManagerFactory EntityManagerFactory
        {
            get
            {
                // The check runs on every read, so clearing the current configuration makes
                // creation fail here even when a factory is cached.
                if (ConfigurationEnvironment.CurrentConfiguration == null)
                    throw new Exception(MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED);

                // Built once from the configuration current at this moment.
                return _entityManagerFactory ?? (_entityManagerFactory = ConfigurationEnvironment.CurrentConfiguration.BuildEntityManagerFactory());
            }
        }

        public static IEntityManager CreateEntityManager(IManagedEntity entity,
                                                         DbConnectionInfo connectionInfo = null)
        {
            if (entity == null)
                throw new Exception("Impossible to create an EntityManager form a null entity.");

            // Uses the entity's own configuration rather than a lookup by assembly.
            return EntityManagerFactory.CreateEntityManager(entity.Configuration, connectionInfo);
        }

        public static IEntityManager CreateEntityManager(IEntity entity,
                                                         DbConnectionInfo connectionInfo = null)
        {
            // Dispatches on the runtime type, so a null entity fails at GetType with a
            // NullReferenceException.
            return CreateEntityManager(entity.GetType(), connectionInfo);
        }

        public static IEntityManager CreateEntityManager(Type type,
                                                         DbConnectionInfo connectionInfo = null)
        {
            // The key is the simple assembly name: a type from an assembly named Acme.Model is
            // looked up under "Acme.Model". Its configuration must have been registered before
            // this call.
            var configuration = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name];
            return EntityManagerFactory.CreateEntityManager(configuration, connectionInfo);
        }

        public static IEntityManager CreateEntityManager()
        {
            return NewEm();
        }

        public static IEntityManager CreateEntityManager<T>()
        {
            // Uses the same lookup by the assembly of T.
            return CreateEntityManager(typeof(T));
        }

        public static IEntityManager CreateEntityManager(Configuration configuration, DbConnectionInfo connectionInfo = null)
        {
            // The configuration is passed through as given. The shared factory still requires a
            // current configuration.
            return EntityManagerFactory.CreateEntityManager(configuration, connectionInfo);
        }

        /// <summary>
        /// The entity of the given id (its single key), or null when there is none.
        /// </summary>
        public static T GetById<T>(this IEntityManager em, object id)
            where T : IManagedEntity
            => id == null ? default(T) : Utils.EntityUtils.GetEntityByKeys(em, Utils.EntityUtils.InitializeEntity<T>(), Convert.ToString(id, CultureInfo.InvariantCulture), null);

        /// <summary>
        /// An entity manager of the current configuration.
        /// </summary>
        public static IEntityManager NewEm()
        {
            // If no configuration is current, null is passed on and the factory property throws
            // the not-configured message.
            return CreateEntityManager(ConfigurationEnvironment.CurrentConfiguration);
        }

        public static IEntityManager CreateEntityManager(IManagedEntity entity, string connectionString)
        {
            // Dispatches on the runtime type of the entity, unlike the overload that takes a
            // connection info, which uses entity.Configuration.
            return CreateEntityManager(entity.GetType(), connectionString);
        }

        public static IEntityManager CreateEntityManager(Type type, string connectionString)
        {
            var configuration = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name];
            // Same lookup by assembly as the overload above, but the connection comes from a
            // connection string instead of a DbConnectionInfo.
            return EntityManagerFactory.CreateEntityManager(configuration, connectionString);
        }
    }
}
