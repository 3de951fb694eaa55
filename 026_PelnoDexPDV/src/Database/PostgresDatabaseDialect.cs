/*
 * Runs a PostgreSQL server kept in C:\pgsql. StartDatabase initialises a missing data folder with
 * initdb and starts the server with pg_ctl. CreateDatabase creates the lowercased database and
 * then builds or upgrades its schema through the base dialect. Every connection goes to the
 * postgres database as the postgres user on localhost:5432, so it works before the PDV database
 * exists. Backup and repair do nothing, and no method here checks IsLoopback.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace PelnoDex.PDV.Database
{
    public class PostgresDatabaseDialect : DatabaseDialect
    {
        private const string SERVER_NAME = "Servidor PostgreSQL";
        private const string SERVER_PATH = @"C:\pgsql";

        /// <summary>
        /// The server data folder, passed to initdb and to pg_ctl's -D option.
        /// </summary>
        private static readonly string DATA_PATH = Path.Combine(SERVER_PATH, "data");

        private const string userName = "postgres";
        private const string password = "";

        public PostgresDatabaseDialect() : base()
        {
            AddConfiguration(
                ServerName,
                DatabaseName.ToLower(),
                userName,
                password);
        }

        public override string ToString()
        {
            return "PostgreSQL";
        }

        public override DbProviderFactory DbProviderFactory => Npgsql.NpgsqlFactory.Instance;

        public override DatabaseTypeEnum DatabaseType => DatabaseTypeEnum.Postgres;

        /// <summary>
        /// Acts only when pg_ctl status reports no running server. Both tools must exist; a missing
        /// data folder is created by initdb with UTF-8 and no locale; then pg_ctl start -w waits
        /// for startup. With -s, pg_ctl prints only errors, so any captured line is thrown as a
        /// failure. Every exception is rewrapped as a plain Exception naming SERVER_NAME.
        /// </summary>
        public override void StartDatabase(Action<string> onShowStatus)
        {
            try
            {
                if (!IsRunning())
                {
                    if (!File.Exists(Path.Combine(SERVER_PATH, "bin", "initdb.exe")))
                        throw new Exception("Servidor PostgreSQL não encontrado.");
                    if (!File.Exists(Path.Combine(SERVER_PATH, "bin", "pg_ctl.exe")))
                        throw new Exception("Servidor PostgreSQL não encontrado.");

                    if (!Directory.Exists(DATA_PATH))
                    {
                        using (var prc = new Process())
                        {
                            prc.StartInfo.FileName = Path.Combine(SERVER_PATH, "bin", "initdb.exe");
                            prc.StartInfo.Arguments = "-U postgres -E utf8 --no-locale -D " + DATA_PATH;
                            prc.StartInfo.CreateNoWindow = true;
                            // Runs through the shell with no output captured, so initdb's result
                            // is judged only by the pg_ctl start that follows.
                            prc.StartInfo.UseShellExecute = true;
                            prc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                            prc.Start();
                            prc.WaitForExit();
                        }
                    }
                    using (var prc = new Process())
                    {
                        prc.StartInfo.FileName = Path.Combine(SERVER_PATH, "bin", "pg_ctl");
                        prc.StartInfo.Arguments = string.Format(@"-D {0} -l {1} start -w -s", DATA_PATH, Path.Combine(GetLoPath(), "pgsql.log"));
                        prc.StartInfo.CreateNoWindow = true;
                        prc.StartInfo.UseShellExecute = false;
                        prc.StartInfo.RedirectStandardOutput = true;
                        prc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        var output = new StringBuilder();
                        // The handle is set when the output stream ends, which arrives as null
                        // Data. Each wait is capped at 2000 ms, so a slow start can return before
                        // all output has been read. The try/catch covers a Set that arrives after
                        // the handle has been disposed.
                        using (var outputWaitHandle = new AutoResetEvent(false))
                        {
                            prc.OutputDataReceived += (sender, e) =>
                            {
                                if (e.Data == null)
                                {
                                    try { outputWaitHandle.Set(); } catch (ObjectDisposedException) { }
                                }
                                else
                                {
                                    output.AppendLine(e.Data);
                                }
                            };
                            prc.Start();
                            prc.BeginOutputReadLine();
                            prc.WaitForExit(2000);
                            outputWaitHandle.WaitOne(2000);
                        }
                        // Because -s suppresses informational messages, any captured stdout text
                        // is taken as an error message.
                        if (output.Length > 0)
                        {
                            throw new Exception(output.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Falha ao tentar inicar o {SERVER_NAME}\n{ex.Message}");
            }
        }

        public override void CheckSgbdVersion()
        {
            CheckSgbdVersion(MakeDefaultDbConnectionInfo());
        }

        /// <summary>
        /// Existence is checked in pg_database using the lowercased name with single quotes
        /// doubled. Creation uses that same name as a quoted identifier, with double quotes
        /// doubled. A new database is then built by base.CreateDatabase; an existing one is
        /// upgraded only when CheckIfIsCurrentDatabaseVersion returns false. Check and creation
        /// errors become a plain Exception, while schema errors propagate unwrapped.
        /// </summary>
        public override void CreateDatabase(Action<string> onShowStatus)
        {
            bool dbExists;
            try
            {
                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), MakeDefaultDbConnectionInfo()))
                {
                    dbExists = Veltatec.Data.Utils.DataUtils.Any(entityManager, $"SELECT 1 FROM pg_database WHERE datname='{DatabaseName.ToLower().Replace("'", "''")}'");

                    if (!dbExists)
                    {
                        try
                        {
                            entityManager.OpenConnection();
                            // Created with a lowercased name, matching the existence check above.
                            entityManager.ExecuteStatement("CREATE DATABASE \"" + DatabaseName.ToLower().Replace("\"", "\"\"") + "\" WITH OWNER = postgres ENCODING = 'UTF8' TABLESPACE = pg_default;");
                            entityManager.CloseConnection();
                        }
                        catch
                        {
                            entityManager.CloseConnection();
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Falha ao criar banco de dados:\n" + ex.Message);
            }
            if (!dbExists)
            {
                base.CreateDatabase(onShowStatus); // Cria a versao de banco de dados corrente
            }
            else
            {
                if (!CheckIfIsCurrentDatabaseVersion())
                    UpdateDatabase(onShowStatus);
            }
        }

        public override void BackupDatabase(Action<string> onShowStatus, bool isBackupDiario = false)
        {
        }

        public override void RepairDatabase(Action<string> onShowStatus)
        {
        }

        /// <summary>
        /// Runs pg_ctl status and treats output containing "PID", in any letter case, as running.
        /// Output that is still empty after the 2000 ms waits means not running.
        /// </summary>
        private bool IsRunning()
        {
            using (var prc = new Process())
            {
                prc.StartInfo.FileName = Path.Combine(SERVER_PATH, "bin", "pg_ctl");
                prc.StartInfo.Arguments = string.Format(@"-D {0} status", DATA_PATH);
                prc.StartInfo.CreateNoWindow = true;
                prc.StartInfo.UseShellExecute = false;
                prc.StartInfo.RedirectStandardOutput = true;
                prc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                var output = new StringBuilder();
                using (var outputWaitHandle = new AutoResetEvent(false))
                {
                    prc.OutputDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            try { outputWaitHandle.Set(); } catch (ObjectDisposedException) { }
                        }
                        else
                        {
                            output.AppendLine(e.Data);
                        }
                    };
                    prc.Start();
                    prc.BeginOutputReadLine();
                    prc.WaitForExit(2000);
                    outputWaitHandle.WaitOne(2000);
                }
                if (output.Length == 0)
                {
                    return false;
                }

                return output.ToString().ToUpper().Contains("PID");
            }
        }

        /// <summary>
        /// Connects to the database named after the user, postgres, with pooling off. Isolation,
        /// provider and command timeout come from the current framework configuration.
        /// </summary>
        private DbConnectionInfo MakeDefaultDbConnectionInfo()
        {
            var currentConfiguration = EntityManagerHelper.GetCurrentConfiguration();

            var ret = new DbConnectionInfo
            {
                DatabaseConnectionString = $"User ID={userName}; Password={password}; Host=localhost; Port=5432; Database={userName}; Pooling=false;",
                DatabaseIsolation = currentConfiguration.GetProperty("database.isolation"),
                DbProviderFactory = currentConfiguration.DbProviderFactory,
                DatabaseCommandTimeout = currentConfiguration.GetProperty("database.command_timeout")
            };
            return ret;
        }

        /// <summary>
        /// Creates C:\pgsql\log when it is missing; pg_ctl start writes the server log there as
        /// pgsql.log.
        /// </summary>
        private string GetLoPath()
        {
            var loPath = Path.Combine(SERVER_PATH, "log");
            if (!Directory.Exists(loPath))
            {
                Directory.CreateDirectory(loPath);
            }
            return loPath;
        }
    }
}
