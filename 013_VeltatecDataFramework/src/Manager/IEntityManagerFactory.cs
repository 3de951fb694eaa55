/*
 * Declares three ways to get an IEntityManager: from a Configuration alone, with a
 * DbConnectionInfo, or with a connection string.
 */
using Veltatec.Data.Framework.Cfg;

namespace Veltatec.Data.Framework.Manager
{
    public interface IEntityManagerFactory
    {
        IEntityManager CreateEntityManager(Configuration configuration);

        IEntityManager CreateEntityManager(Configuration configuration, DbConnectionInfo connectionInfo);

        IEntityManager CreateEntityManager(Configuration configuration, string connectionString);
    }
}
