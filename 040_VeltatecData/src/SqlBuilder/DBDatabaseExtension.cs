/*
 * Builds the DBDatabase that query objects use to render SQL. It combines the entity manager's
 * configuration name, provider factory and provider name with its connection's connection string,
 * so the rendered SQL targets the same database the manager uses.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using System;

namespace PelnoDex.Business.Extensions
{
    public static class DBDatabaseExtension
    {
        public static DBDatabase DatabaseSqlBuilder(this IEntityManager entityManager)
        {
            if (entityManager == null)
            {
                throw new ArgumentNullException("entityManager");
            }

            string name = entityManager.Configuration.Name;
            var dbProvider = entityManager.Configuration.DbProviderFactory;
            var connString = entityManager.Connection.ConnectionString;
            var dbProviderFactoryName = entityManager.Configuration.Provider;

            return DBDatabase.Create(name, dbProvider, connString, dbProviderFactoryName);
        }
    }
}
