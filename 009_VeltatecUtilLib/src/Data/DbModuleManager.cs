/*
 * Serves as the base for the file- and server-specific modules: it owns one DbModule, forwards a
 * subset of its query and command methods, and exposes its connection settings. Subclasses call
 * CreateConnection from their constructors with a connection string and provider name, after which
 * the forwarding methods work. The full DbModule stays reachable to subclasses through dbModule.
 * Dispose disposes the connection and drops the module; after that the getters return null and the
 * setters do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Veltatec.Util.Lib.Data
{
    public class DbModuleManager : IDisposable
    {
        protected DbModule dbModule;

        public string ConnectionString
        {
            get
            {
                return dbModule?.ConnectionString;
            }
            set
            {
                SetConnectionString(value);
            }
        }

        public string ProviderName
        {
            get
            {
                return dbModule?.ProviderName;
            }
            set
            {
                SetProviderName(value);
            }
        }

        /// <summary>
        /// Internal, so only types in this assembly can derive from or create it; the module exists
        /// before any subclass constructor body runs.
        /// </summary>
        internal DbModuleManager()
        {
            dbModule = new DbModule();
        }

        /// <summary>
        /// Order matters: ProviderName must reach dbModule before dbModule.CreateConnection
        /// resolves the provider factory from it.
        /// </summary>
        protected void CreateConnection(string connectionString, string providerName)
        {
            ConnectionString = connectionString;
            ProviderName = providerName;

            dbModule.CreateConnection();
        }

        public DbParameter CreateParameter(string parameterName, DbType parameterType, object parameterValue)
        {
            return dbModule.CreateParameter(parameterName, parameterType, parameterValue);
        }

        public DataTable GetDataTable(string sql)
        {
            return dbModule.GetDataTable(sql);
        }

        public bool ExecuteCommandWithoutTransaction(string sql)
        {
            return dbModule.ExecuteCommandWithoutTransaction(sql);
        }

        public bool ExecuteCommandWithoutTransaction(string sql, CommandType tipo, List<DbParameter> listParameter)
        {
            return dbModule.ExecuteCommandWithoutTransaction(sql, tipo, listParameter);
        }

        private void SetConnectionString(string connectionString)
        {
            if (dbModule == null)
            {
                return;
            }

            dbModule.ConnectionString = connectionString;
        }

        private void SetProviderName(string providerName)
        {
            if (dbModule == null)
            {
                return;
            }

            dbModule.ProviderName = providerName;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                dbModule?.Connection?.Dispose();
                dbModule = null;
            }
        }
    }
}
