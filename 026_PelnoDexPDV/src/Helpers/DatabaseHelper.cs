/*
 * Picks one database dialect from configuration on first use and sends every database property and
 * operation to it. Start, version check, creation, update, repair, backup and stop all share that
 * single cached instance.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Enum;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Database;
using System;

namespace PelnoDex.PDV.Helpers
{
    public static class DatabaseHelper
    {
        private static IDatabaseDialect databaseDialect;

        /// <summary>
        /// Returns an empty string until some other member has created the dialect; this getter
        /// never triggers creation itself.
        /// </summary>
        public static String DatabaseTypeName => databaseDialect == null ? "" : GetDatabaseDialect().ToString();

        public static String ConnectionString => GetDatabaseDialect().ConnectionString;

        public static String DatabaseName => GetDatabaseDialect().DatabaseName;

        public static String ServerName => GetDatabaseDialect().ServerName;

        public static String DatabaseDirectory => GetDatabaseDialect().DatabaseDirectory;

        /// <summary>
        /// The dialect is built on first call and reused afterwards, so a configuration change made
        /// later is not picked up.
        /// </summary>
        private static IDatabaseDialect GetDatabaseDialect()
        {
            if (databaseDialect == null)
            {
                string databaseTypeName;

                try
                {
                    databaseTypeName = ConfigJson.GetInstance().DatabaseType;
                }
                catch
                {
                    // If the configuration cannot be read, the code falls back to the MySql
                    // dialect rather than failing.
                    databaseTypeName = DatabaseTypeEnum.MySql.ToString();
                }

                var databaseConfigTypeEnum = databaseTypeName.GetEnumByName<DatabaseTypeEnum>();
                databaseDialect = DatabaseDialectFactory.CreateDatabaseDialect(databaseConfigTypeEnum);
            }

            return databaseDialect;
        }

        public static void StopDatabase()
        {
            GetDatabaseDialect().StopDatabase();
        }

        public static void StartDatabase()
        {
            StartDatabase(null);
        }

        /// <summary>
        /// Order matters: the server is started first, then its version is checked, then the
        /// database is created, so a version check failure stops before creation.
        /// </summary>
        public static void StartDatabase(Action<String> onShowStatus)
        {
            GetDatabaseDialect().StartDatabase(onShowStatus);

            // VERIFICAR VERSÃO
            GetDatabaseDialect().CheckSgbdVersion();

            // CRIAR BANCO
            GetDatabaseDialect().CreateDatabase(onShowStatus);
        }

        public static void UpdateDatabase(Action<String> onShowStatus)
        {
            GetDatabaseDialect().UpdateDatabase(onShowStatus);
        }

        public static void RepairDatabase(Action<String> onShowStatus)
        {
            GetDatabaseDialect().RepairDatabase(onShowStatus);
        }

        public static void BackupDataBase(Action<String> onShowStatus, Boolean isBackupDiario)
        {
            GetDatabaseDialect().BackupDatabase(onShowStatus, isBackupDiario);
        }
    }
}
