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
using PelnoDex.Domain.Contracts;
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
        public const string ERP_DATABASE = "test_updater_erp";

        public const string ENTITIES_DATABASE = "test_updater_entities";

        /// <summary>
        /// Both entity assemblies are registered first: an ERP entity takes its configuration when
        /// it is made, as the catalogue's are whichever test runs the catalogue steps first.
        /// </summary>
        static Updater()
        {
            foreach (var database in new[] { new { Name = ERP_DATABASE, Assembly = typeof(PelnoDexEntity).Assembly }, new { Name = ENTITIES_DATABASE, Assembly = typeof(GrupoTeste).Assembly } })
            {
                EntityManagerHelper.AddConfiguration(database.Assembly.GetName().Name, database.Assembly, MariaDb.Server, database.Name,
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            }
        }

        /// <summary>
        /// A new database for the entities of the assembly, made of the given statements.
        /// </summary>
        public static Configuration NewDatabase(string database, Assembly assembly, params string[] statements)
        {
            MariaDb.Recreate(database, statements);
            UpdaterConfig.Assembly = assembly;
            return ConfigurationEnvironment.ConfigurationsByAssembly[assembly.GetName().Name];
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

        public static void DropDatabase(string database)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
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
