using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Veltatec.Base.Logger;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Xunit;

// The updater reads its entity assembly from the static UpdaterConfig: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoDex.Update.Database.Tests
{
    /// <summary>
    /// Keeps the errors the updater logs.
    /// </summary>
    public class ErrorLogWriter : ILogWriter
    {
        public List<ILogItem> Errors { get; } = new List<ILogItem>();

        public void WriteLog(ILogItem log)
        {
        }

        public void WriteWarning(ILogItem log)
        {
        }

        public void WriteError(ILogItem log)
        {
            Errors.Add(log);
        }

        public void WriteError(string log)
        {
            Errors.Add(new LogItem { LogMessage = log });
        }

        public void Clear()
        {
            Errors.Clear();
        }
    }

    public static class Updater
    {
        /// <summary>
        /// A new, empty database for the entities of the assembly, registered in the data framework.
        /// </summary>
        public static Configuration NewDatabase(string database, Assembly assembly, params string[] statements)
        {
            MariaDb.Recreate(database, statements);
            UpdaterConfig.Assembly = assembly;
            var name = assembly.GetName().Name;
            return ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(name)
                ? ConfigurationEnvironment.ConfigurationsByAssembly[name]
                : EntityManagerHelper.AddConfiguration(name, assembly, MariaDb.Server, database, DatabaseTypeEnum.MySql,
                    MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }

        /// <summary>
        /// A whole update of the database of UpdaterConfig.Assembly; gives the scripts that failed
        /// (the catalogue steps log the ERP's catalogue, which test entities don't map).
        /// </summary>
        public static List<string> Run()
        {
            var logWriter = new ErrorLogWriter();
            new DatabaseUpdater(logWriter).Update().Wait();
            return logWriter.Errors.Where(x => x.Command != null).Select(x => x.LogMessage + ": " + x.Command).ToList();
        }

        public static HashSet<string> Query(Configuration configuration, string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(configuration))
            {
                return new HashSet<string>(em.GetDataTable(sql).Rows.Cast<DataRow>().Select(x => string.Join("|", x.ItemArray)));
            }
        }
    }
}
