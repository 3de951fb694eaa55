/*
 * Creates EntityManager instances from a Configuration with no connection, a DbConnectionInfo or a
 * connection string, passing the arguments straight to the matching EntityManager constructor.
 */
namespace Veltatec.Data.Framework.Manager
{
    using Veltatec.Data.Framework.Cfg;

    public class EntityManagerFactory : IEntityManagerFactory
    {
        public EntityManagerFactory()
        {
        }

        #region IEntityManagerFactory Members

        public IEntityManager CreateEntityManager(Configuration configuration)
        {
            // The cast selects the DbConnectionInfo constructor; a bare null would be ambiguous
            // between it and the string overload.
            return new EntityManager(configuration, (DbConnectionInfo)null);
        }

        public IEntityManager CreateEntityManager(Configuration configuration, DbConnectionInfo connectionInfo)
        {
            return new EntityManager(configuration, connectionInfo);
        }

        public IEntityManager CreateEntityManager(Configuration configuration, string connectionString)
        {
            return new EntityManager(configuration, connectionString);
        }

        #endregion
    }
}
