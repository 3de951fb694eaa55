using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Veltatec.Data.Framework.Extension
{
    /// <summary>
    /// Static helpers that build entity managers from the configured environment and wrap work in a
    /// transaction that is committed on success and rolled back on any exception.
    /// </summary>
    public static class EntityManagerExtensions
    {
        public const string MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED = "The data environment is not configured.";
        private static IEntityManagerFactory _emFactory;

        public static Configuration GetCurrentConfiguration() {
            return ConfigurationEnvironment.CurrentConfiguration;
        }

        /// <summary>
        /// Gets exiting entity manager factory
        /// </summary>
        private static IEntityManagerFactory EntityManagerFactory {
            get {
                // Checked on every access, so a cleared configuration throws here even after the
                // factory was cached.
                if (ConfigurationEnvironment.CurrentConfiguration == null) {
                    throw new Exception(MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED);
                }
                // The factory is built once from the configuration current at first use and then
                // cached for the process; a later change of CurrentConfiguration does not rebuild
                // it. The null check and the assignment are not locked, so two threads racing on
                // first use may each build a factory.
                return _emFactory ?? (_emFactory = ConfigurationEnvironment.CurrentConfiguration.BuildEntityManagerFactory());
            }
        }

        /// <summary>
        /// Creates a new instance of entity manager by entity type assembly
        /// </summary>
        /// <param name="type">Any type from assembly where <see cref="IManagedEntity"/> is declared</param>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager(Type type) {
            // The lookup key is the simple assembly name of the type, so the type must come from
            // an assembly whose configuration was registered; an unregistered name throws
            // KeyNotFoundException from the dictionary.
            Configuration config = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name];
            return EntityManagerFactory.CreateEntityManager(config);
        }

        /// <summary>
        /// Creates a new instance of entity manager by entity type assembly
        /// </summary>
        /// <param name="type">Target entity class type</param>
        /// <param name="connectionInfo">Connection informations</param>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager(Type type, DbConnectionInfo connectionInfo) {
            Configuration config = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name];
            return EntityManagerFactory.CreateEntityManager(config, connectionInfo);
        }

        /// <summary>
        /// Creates a new instance of entity manager by configuration
        /// </summary>
        /// <param name="configuration">Configuration options</param>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager(Configuration configuration) {
            return EntityManagerFactory.CreateEntityManager(configuration);
        }

        /// <summary>
        /// Creates a new instance of entity manager by configuration
        /// </summary>
        /// <param name="configuration">Configuration options</param>
        /// <param name="connectionInfo">Connection informations</param>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager(Configuration configuration, DbConnectionInfo connectionInfo) {
            return EntityManagerFactory.CreateEntityManager(configuration, connectionInfo);
        }

        /// <summary>
        /// Creates a new instance of entity manager by one configuration
        /// </summary>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager() {
            // Takes whichever configuration the dictionary enumerates first, which is only
            // meaningful when a single assembly is registered; with none registered First throws
            // InvalidOperationException.
            Configuration configuration = ConfigurationEnvironment.ConfigurationsByAssembly.First().Value;
            return EntityManagerFactory.CreateEntityManager(configuration);
        }

        /// <summary>
        /// Creates a new instance of entity manager by entity type
        /// </summary>
        /// <typeparam name="T">Any entity class inside assembly where <see cref="IManagedEntity"/> is declared</typeparam>
        /// <returns>A instance of <see cref="IEntityManager"/> implementation</returns>
        public static IEntityManager CreateEntityManager<T>() {
            return CreateEntityManager(typeof(T));
        }

        /// <summary>
        /// Execute a database operation abstracting database transaction, you can use the entity manager passed in parameter
        /// </summary>
        /// <param name="entityInstance">Any instance of managed entity used to retrieve database configuration to create entity manager</param>
        /// <param name="action">Action with, or not, operations using a entity manager instance</param>
        public static void DoTransaction(this IManagedEntity entityInstance, Action<IEntityManager> action) {
            // The configuration is chosen by the runtime type of the instance, not by T, so a
            // derived entity from another assembly selects that assembly's configuration.
            using (IEntityManager em = CreateEntityManager(entityInstance.GetType())) {
                try {
                    // Begin sits inside the try, so a failure to begin also reaches the rollback
                    // before the exception is rethrown.
                    em.BeginTransaction();
                    action(em);
                    // A commit failure also goes to rollback; the bare throw keeps the original
                    // stack trace, and the using block disposes the manager after either path.
                    em.CommitTransaction();
                } catch (Exception) {
                    em.RollbackTransaction(); throw;
                }
            }
        }

        /// <summary>
        /// Execute a database operation abstracting database transaction, you can use the entity manager passed in parameter
        /// </summary>
        /// <param name="type">Any type TypeOf of class inside assembly where <see cref="IManagedEntity"/> is declared</param>
        /// <param name="action">Action with, or not, operations using a entity manager instance</param>
        public static void DoTransaction(this Type type, Action<IEntityManager> action) {
            using (IEntityManager em = CreateEntityManager(type)) {
                try {
                    em.BeginTransaction();
                    action(em);
                    em.CommitTransaction();
                } catch (Exception) {
                    em.RollbackTransaction(); throw;
                }
            }
        }

        /// <summary>
        /// Execute a database operation abstracting database transaction, you can use the entity manager passed in parameter
        /// </summary>
        /// <typeparam name="T">Type parameter for return type</typeparam>
        /// <param name="type">Any type TypeOf of class inside assembly where <see cref="IManagedEntity"/> is declared</param>
        /// <param name="action">Function with, or not, operations using a entity manager instance</param>
        /// <returns>A type T, the declared function</returns>
        public static T DoTransaction<T>(this Type type, Func<IEntityManager, T> action) {
            using (IEntityManager em = CreateEntityManager(type)) {
                try {
                    em.BeginTransaction();
                    // The result is captured before commit so it is only returned once the commit
                    // has succeeded; if commit throws, the caller gets the exception and no value.
                    var rt = action(em);
                    em.CommitTransaction();
                    return rt;
                } catch (Exception) {
                    em.RollbackTransaction(); throw;
                }
            }
        }

        /// <summary>
        /// Execute a database operation abstracting database transaction, you can use the entity manager passed in parameter
        /// </summary>
        /// <typeparam name="T">Type parameter for return type</typeparam>
        /// <param name="entityInstance">Any instance of managed entity used to retrieve database configuration to create entity manager</param>
        /// <param name="action">Function with, or not, operations using a entity manager instance</param>
        /// <returns>A type T, the declared function</returns>
        public static T DoTransaction<T>(this IManagedEntity entityInstance, Func<IEntityManager, T> action) {
            using (IEntityManager em = CreateEntityManager(entityInstance.GetType())) {
                try {
                    em.BeginTransaction();
                    var rt = action(em);
                    em.CommitTransaction();
                    return rt;
                } catch (Exception) {
                    em.RollbackTransaction(); throw;
                }
            }
        }

        /// <summary>
        /// Each GetAll overload opens its own manager and transaction just to read, so results come
        /// from a separate session and are not tied to any transaction the caller holds.
        /// </summary>
        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.GetAllList(entityInstance, expressionList);
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, int max) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                // The first row index is always 0, so max is a row limit from the start of the
                // result, never a page offset.
                return em.Query(entityInstance, expressionList, criteria, 0, max).ToList<T>();
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, int max) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.Query(entityInstance, expressionList, 0, max).ToList<T>();
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.GetAllList(entityInstance, expressionList, criteria);
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<string> accessPathList, DetachedCriteria criteria) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.GetAllList(entityInstance, accessPathList, criteria);
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, OrderBy orderBy, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.GetAllList(entityInstance, orderBy, expressionList, criteria);
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, OrderBy[] orderBy, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.GetAllList(entityInstance, orderBy, expressionList, criteria);
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, OrderBy orderBy, int max) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.Query(entityInstance, expressionList, criteria, orderBy, 0, max).ToList<T>();
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria, OrderBy[] orderBy, int max) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                return em.Query(entityInstance, expressionList, criteria, orderBy, 0, max).ToList<T>();
            });
        }

        public static IList<T> GetAll<T>(T entityInstance, IEnumerable<Expression<Func<object>>> expressionList, OrderBy[] orderBy, int max) where T : IManagedEntity {
            return DoTransaction(entityInstance, em => {
                // This Query overload takes no start index, unlike the other limited overloads.
                return em.Query(entityInstance, expressionList, orderBy, max).ToList<T>();
            });
        }

        /// <summary>
        /// Returns default(T) both when nothing matches and when more than one row matches, so
        /// callers cannot tell "none" from "ambiguous" by the result.
        /// </summary>
        public static T GetEntity<T>(this IEntityManager em, T entity, IEnumerable<Expression<Func<object>>> expressions, DetachedCriteria criteria) where T : IManagedEntity {
            IList<T> list = em.GetAllList(entity, expressions, criteria);
            if (list.Count > 1) {
                return default(T);
            }
            return list.FirstOrDefault();
        }
    }
}
