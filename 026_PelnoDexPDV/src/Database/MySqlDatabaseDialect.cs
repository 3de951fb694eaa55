/*
 * Runs a bundled MySQL server on the local Windows machine. It finds the install folder,
 * initialises a missing data folder, installs and starts a Windows service, and then uses
 * mysqladmin ping to confirm that root can log in. Database creation, version checks, mysqldump
 * backups compressed with gzip, and mysqlcheck repairs all connect to the mysql system schema as
 * root through MakeDefaultDbConnectionInfo. StartDatabase, CheckSgbdVersion, CreateDatabase,
 * BackupDatabase and RepairDatabase each return at once when IsLoopback() is false. GetServerPath
 * is resolved afresh on each call, while DATA_PATH is fixed when the type is first used.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;

namespace PelnoDex.PDV.Database
{
    public class MySqlDatabaseDialect : DatabaseDialect
    {
        /// <summary>
        /// Display name used only in IsRunning's error messages. It is separate from the inherited
        /// ServerName, which this class passes as the host in connection strings and tool command
        /// lines.
        /// </summary>
        private const string SERVER_NAME = "Servidor MySQL";

        /// <summary>
        /// These root credentials are used for every connection and every tool call. After a fresh
        /// initialisation, StartDatabase sets root's password to the literal in
        /// RunChangePasswordCmd, which matches this constant.
        /// </summary>
        private const string userName = "root";
        private const string password = "root";

        /// <summary>
        /// IsRunning looks for processes with this name; StartDatabase installs and starts
        /// MYSQL_SERVICE_NAME as a Windows service.
        /// </summary>
        private const string processName = "mysqld";
        private const string MYSQL_SERVICE_NAME = "MySQL_PDV";

        /// <summary>
        /// This is computed once, at type initialisation. If C:\mysql or C:\mysql-pdv becomes valid
        /// later, this path does not follow, although the other members call GetServerPath again
        /// each time.
        /// </summary>
        private static readonly string DATA_PATH = Path.Combine(MySqlDatabaseDialect.GetServerPath(), "data");

        /// <summary>
        /// Prefers C:\mysql, then C:\mysql-pdv, each only when its bin\mysql.exe exists. Otherwise
        /// it returns a mysql folder under the current working directory without checking it. For
        /// example, an empty C:\mysql next to a complete C:\mysql-pdv yields C:\mysql-pdv.
        /// </summary>
        private static string GetServerPath()
        {
            if (Directory.Exists(@"C:\mysql"))
                if (IsMySqlPath(@"C:\mysql"))
                    return @"C:\mysql";

            if (Directory.Exists(@"C:\mysql-pdv"))
                if (IsMySqlPath(@"C:\mysql-pdv"))
                    return @"C:\mysql-pdv";

            return Path.Combine(Directory.GetCurrentDirectory(), "mysql");
        }

        /// <summary>
        /// Passes the inherited ServerName, the lowercased DatabaseName and the root credentials to
        /// AddConfiguration.
        /// </summary>
        public MySqlDatabaseDialect()
        {
            AddConfiguration(
                ServerName,
                DatabaseName.ToLower(),
                userName,
                password
                );
        }

        public override string ToString()
        {
            return "MySQL";
        }

        public override string DatabaseDirectory => GetDatabaseDirectory();

        public override DbProviderFactory DbProviderFactory => MySql.Data.MySqlClient.MySqlClientFactory.Instance;

        public override DatabaseTypeEnum DatabaseType => DatabaseTypeEnum.MySql;

        /// <summary>
        /// Asks the running server for its data directory through a root connection to the mysql
        /// schema. SHOW VARIABLES returns name and value columns, so index 1 is the path, and only
        /// the first matching row is read. No row, a NULL value or any exception gives an empty
        /// string. Unlike the other server operations, this runs without an IsLoopback check.
        /// </summary>
        private string GetDatabaseDirectory()
        {
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), MakeDefaultDbConnectionInfo()))
            {
                try
                {
                    using (var dr = entityManager.GetDataReader("SHOW VARIABLES WHERE Variable_Name LIKE '%datadir'"))
                    {
                        if (dr.HasRows && dr.Read())
                            return dr[1] is DBNull ? string.Empty : (string)dr[1];
                        else
                            return string.Empty;
                    }
                }
                catch { return string.Empty; }
            }
        }

        /// <summary>
        /// Brings the local server up in this order: check the tools, initialise a missing data
        /// folder, install the service if it is absent, start it, then ping. A freshly initialised
        /// server is pinged without a password, given root's password, and pinged again with it. If
        /// an existing server refuses the password, it gets the same password change and a retry.
        /// Failures leave as InvalidOperationException.
        /// </summary>
        public override void StartDatabase(Action<string> onShowStatus)
        {
            try
            {
                if (!IsLoopback())
                {
                    return;
                }

                var output = new StringBuilder();
                var error = new StringBuilder();
                // GetMySQLLogFileName deletes the previous console log, so the file holds only the
                // tool output from this call, appended by SaveLog.
                var logFileName = GetMySQLLogFileName();

                // Output is read asynchronously so a full stdout or stderr pipe cannot block the
                // child before WaitForExit returns. A given password goes in MYSQL_PWD, which the
                // MySQL clients read, rather than on the command line.
                void RunProcess(string fileName, string args = "", string senha = null)
                {
                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = fileName;
                        process.StartInfo.Arguments = args;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        if (senha != null)
                            process.StartInfo.EnvironmentVariables["MYSQL_PWD"] = senha;

                        process.OutputDataReceived += (sender, e) => OutputLog(e.Data);
                        process.ErrorDataReceived += (sender, e) => ErrorLog(e.Data);

                        process.Start();
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        process.WaitForExit();
                    }
                }

                void OutputLog(string data)
                {
                    if (data != null)
                        output.AppendLine(data);
                }

                void ErrorLog(string data)
                {
                    if (data != null)
                        error.AppendLine(data);
                }

                // Opens the file with OpenOrCreate and seeks to its end, so each call appends. A
                // write failure is printed to the console and never stops the startup.
                void SaveLog(string data)
                {
                    try
                    {
                        if (data == null) return;

                        using (var fsLogFile = new FileStream(logFileName, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            fsLogFile.Seek(0, SeekOrigin.End);

                            using (var sw = new StreamWriter(fsLogFile))
                            {
                                sw.WriteLine(data);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                void SaveOutputLog(StringBuilder stringBuilder)
                {
                    var str = stringBuilder.ToString();

                    if (!string.IsNullOrEmpty(str))
                        SaveLog(str);
                }

                void SaveProcessLogs()
                {
                    SaveOutputLog(output);
                    SaveOutputLog(error);
                }

                // Swaps in new buffers before each tool run, so the success check and the error
                // text see only that run. The handlers in RunProcess reach output and error
                // through the captured variables, so they write into the new builders.
                void ClearLog()
                {
                    output = new StringBuilder();
                    error = new StringBuilder();
                }

                // A freshly initialised data folder has a root user with no password, so the first
                // ping sends none.
                bool RunMySQLCmd(bool pIsPrimeiroAcesso)
                {
                    ClearLog();

                    var args = "-u root ping";

                    RunProcess(Path.Combine(MySqlDatabaseDialect.GetServerPath(), "bin", "mysqladmin.exe"), args, pIsPrimeiroAcesso ? null : password);

                    SaveProcessLogs();

                    // Success requires mysqladmin's "mysqld is alive" line on stdout; empty or any
                    // other output counts as a failure.
                    return (output.Length > 0) && output.ToString().Contains("mysqld is alive");
                }

                void RunChangePasswordCmd()
                {
                    ClearLog();

                    // Sets root's password without passing MYSQL_PWD of its own, unlike the ping
                    // after the password is set.
                    var args = "--user=root password \"root\"";

                    RunProcess(Path.Combine(GetServerPath(), "bin", "mysqladmin.exe"), args);

                    SaveProcessLogs();
                }

                // True only when this call initialised the data folder. It makes the first ping
                // passwordless and triggers the password change.
                bool dataDirNotExists = false;

                // Checks and setup happen only when no mysqld process is found. A server that is
                // already running goes straight to the ping, although IsRunning can throw first.
                if (!IsRunning())
                {
                    // All seven files must exist in the server folder before anything is stopped,
                    // initialised or installed. The first one missing stops startup, naming that
                    // file.
                    if (!File.Exists(Path.Combine(GetServerPath(), "bin", "mysql.exe")))
                        throw new InvalidOperationException("mysql.exe não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "bin", "mysqld.exe")))
                        throw new InvalidOperationException("mysqld.exe não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "bin", "mysqladmin.exe")))
                        throw new InvalidOperationException("mysqladmin.exe não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "bin", "mysqlcheck.exe")))
                        throw new InvalidOperationException("mysqlcheck.exe não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "bin", "mysqldump.exe")))
                        throw new InvalidOperationException("mysqldump.exe não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "service_install.bat")))
                        throw new InvalidOperationException("service_install.bat não encontrado.");
                    if (!File.Exists(Path.Combine(GetServerPath(), "service_remove.bat")))
                        throw new InvalidOperationException("service_remove.bat não encontrado.");

                    var serviceExists = ServiceExists();

                    // A missing data folder is created by mysqld --initialize-insecure, which
                    // leaves root without a password. If the service is already installed, it is
                    // stopped first.
                    if (!Directory.Exists(DATA_PATH))
                    {
                        if (serviceExists)
                        {
                            onShowStatus?.Invoke("Parando o serviço do MySQL");
                            StopService();
                        }
                        onShowStatus?.Invoke("Iniciando " + DATA_PATH);

                        ClearLog();

                        RunProcess(Path.Combine(GetServerPath(), "bin", "mysqld.exe"), "--initialize-insecure --console -u root");

                        SaveProcessLogs();

                        dataDirNotExists = true;
                    }

                    // mysqld --install registers the service under MYSQL_SERVICE_NAME. The service
                    // list is then queried again, and startup fails if the service is still
                    // absent.
                    if (!serviceExists)
                    {
                        onShowStatus?.Invoke("Instalando o serviço do MySQL");

                        ClearLog();

                        RunProcess(Path.Combine(GetServerPath(), "bin", "mysqld.exe"), "--install " + MYSQL_SERVICE_NAME);

                        SaveProcessLogs();

                        serviceExists = ServiceExists();

                        if (!serviceExists)
                        {
                            throw new InvalidOperationException("Falha ao instalar o serviço do MySQL.");
                        }
                    }

                    onShowStatus?.Invoke("Iniciando o serviço do MySQL");

                    // StartService acts only on a Stopped service, and then waits for Running. Any
                    // other state falls through to the ServiceIsRunning check, which throws unless
                    // the service is Running.
                    StartService();

                    if (!ServiceIsRunning())
                    {
                        throw new InvalidOperationException("Falha ao iniciar o serviço do MySQL.");
                    }
                }

                // Fresh data folder: ping without a password; if it is alive, set the password and
                // ping again with it. Existing folder: a single ping with the password.
                var ok = RunMySQLCmd(dataDirNotExists);
                if (ok && dataDirNotExists)
                {
                    RunChangePasswordCmd();
                    ok = RunMySQLCmd(false);
                }

                // Error text containing "(using password: YES)" means root refused the password.
                // In that case the password is set without a current password, and the ping is
                // retried with it.
                if (!ok && error.Length > 0)
                {
                    var FailsWithPasswordIndex = error.ToString().IndexOf("(using password: YES)");

                    if (FailsWithPasswordIndex > 0)
                    {
                        RunChangePasswordCmd();
                        ok = RunMySQLCmd(false);
                    }
                }

                // A failed ping that wrote nothing to stderr does not throw here, so StartDatabase
                // returns normally.
                if (!ok && error.Length > 0)
                {
                    throw new InvalidOperationException(string.Format("Não foi possível conectar em '{0}'.{1}{2}", ServerName, NewLine(1), error));
                }
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha ao iniciar o Servidor MySQL." + NewLine(1) + ex.Message, ex);
            }
        }

        /// <summary>
        /// Looks only at the first mysqld process and its first thread. A thread that is not in the
        /// Wait state, or is waiting because it is Suspended, throws and asks for a reboot. Returns
        /// true when at least one mysqld process exists.
        /// </summary>
        private bool IsRunning()
        {
            Process[] arrayOfProcesses = Process.GetProcessesByName(processName);

            if (arrayOfProcesses.Length != 0)
            {
                Process process = arrayOfProcesses[0];
                ProcessThread thread = process.Threads[0];
                if (thread.ThreadState != ThreadState.Wait)
                {
                    throw new InvalidOperationException(string.Format("{0} encontra-se com status '{1}'.{2}Favor reiniciar o computador.", SERVER_NAME, thread.ThreadState, NewLine(1)));
                }
                if (thread.WaitReason == ThreadWaitReason.Suspended)
                {
                    throw new InvalidOperationException(string.Format("{0} encontra-se com status {1}.{2}Favor reiniciar o computador.", SERVER_NAME, thread.WaitReason, NewLine(1)));
                }
            }

            return arrayOfProcesses.Length != 0;
        }

        /// <summary>
        /// A folder counts as a MySQL install when bin\mysql.exe exists in it.
        /// </summary>
        internal static bool IsMySqlPath(string pPath)
        {
            var f2 = new FileInfo(Path.Combine(pPath, "bin", "mysql.exe"));
            return f2.Exists;
        }

        private static bool ServiceExists()
        {
            // string.Equals here is an ordinal, case-sensitive comparison of service names.
            return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals(MYSQL_SERVICE_NAME));
        }

        private static bool ServiceIsRunning()
        {
            var serviceController = new ServiceController { ServiceName = MYSQL_SERVICE_NAME };

            return serviceController.Status == ServiceControllerStatus.Running;
        }

        private static void StartService()
        {
            var serviceController = new ServiceController { ServiceName = MYSQL_SERVICE_NAME };

            if (serviceController.Status == ServiceControllerStatus.Stopped)
            {
                serviceController.Start();
                serviceController.WaitForStatus(ServiceControllerStatus.Running);
            }
        }

        /// <summary>
        /// Acts only on a Running service and blocks, with no timeout, until it reports Stopped.
        /// </summary>
        private static void StopService()
        {
            var serviceController = new ServiceController { ServiceName = MYSQL_SERVICE_NAME };

            if (serviceController.Status == ServiceControllerStatus.Running)
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
            }
        }

        public override void CheckSgbdVersion()
        {
            if (!IsLoopback()) return;

            // Hands the root connection to the mysql schema to the inherited overload.
            CheckSgbdVersion(MakeDefaultDbConnectionInfo());
        }

        /// <summary>
        /// Looks up the schema in INFORMATION_SCHEMA. A missing schema is created empty and then
        /// built by the base dialect's CreateDatabase. An existing one is upgraded only when
        /// CheckIfIsCurrentDatabaseVersion returns false.
        /// </summary>
        public override void CreateDatabase(Action<string> onShowStatus)
        {
            if (!IsLoopback()) return;

            var dbExists = false;

            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), MakeDefaultDbConnectionInfo()))
            {
                // Doubles backslashes and single quotes for the string literal, so a name a'b
                // becomes a''b.
                var escapedName = DatabaseName.Replace("\\", "\\\\").Replace("'", "''");
                dbExists = Veltatec.Data.Utils.DataUtils.Any(entityManager, $"SELECT 1 FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME='{escapedName}'");
            }

            if (!dbExists)
            {
                CreateEmptyDatabase();
                base.CreateDatabase(onShowStatus); // Cria a versao de banco de dados corrente
            }
            else
            {
                if (!CheckIfIsCurrentDatabaseVersion())
                    UpdateDatabase(onShowStatus);
            }
        }

        private void CreateEmptyDatabase()
        {
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), MakeDefaultDbConnectionInfo()))
            {
                try
                {
                    entityManager.OpenConnection();

                    // Backticks inside the name are doubled within the quoted identifier.
                    entityManager.ExecuteStatement("CREATE DATABASE `" + DatabaseName.Replace("`", "``") + "`");

                    entityManager.CloseConnection();
                }
                catch (Exception ex)
                {
                    // The connection is closed before the error is rethrown. The new exception
                    // carries only the original message, not the exception itself.
                    entityManager.CloseConnection();

                    throw new InvalidOperationException("Falha ao criar banco de dados:" + NewLine(1) + ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes at most one gzip-compressed dump per timestamp. Daily mode stamps yyyyMMdd, so a
        /// second call on the same day finds the file and stops; otherwise yyyyMMddHHmm allows one
        /// dump per minute. A database Loja gives loja_&lt;stamp&gt;_backup.sql.gz. Errors are
        /// reported through onShowStatus and never thrown.
        /// </summary>
        public override void BackupDatabase(Action<string> onShowStatus, bool isBackupDiario = false)
        {
            if (!IsLoopback()) return;

            try
            {
                onShowStatus?.Invoke("Verificando backup do banco de dados");

                var backupPath = Path.Combine(GetServerPath(), "backup");
                var dbName = DatabaseName.ToLower();
                try
                {
                    if (!Directory.Exists(backupPath))
                    {
                        Directory.CreateDirectory(backupPath);
                    }

                    var bkFileName =
                        Path.Combine(backupPath, $"{dbName}_{(isBackupDiario ? DateTime.Now.ToString("yyyyMMdd") : DateTime.Now.ToString("yyyyMMddHHmm"))}_backup.sql.gz");

                    // Returning here also skips the pruning step further down.
                    if (File.Exists(bkFileName))
                        return;

                    onShowStatus?.Invoke("Efetuando backup do banco de dados");

                    var fileName = Path.Combine(GetServerPath(), "bin", "mysqldump.exe");
                    var fi = new FileInfo(fileName);
                    if (!fi.Exists)
                    {
                        throw new InvalidOperationException("mysqldump.exe não encontrado.");
                    }

                    var gzFileName = Path.Combine(GetServerPath(), "bin", "gzip.exe");
                    fi = new FileInfo(gzFileName);
                    if (!fi.Exists)
                    {
                        throw new InvalidOperationException("gzip.exe não encontrado.");
                    }

                    // Deleting log.txt first means --log-error holds only this run's messages.
                    var messageFile = Path.Combine(backupPath, "log.txt");

                    if (File.Exists(messageFile))
                        File.Delete(messageFile);

                    // Removing the .gz extension gives the .sql path that mysqldump writes. gzip
                    // -9 then compresses that file into bkFileName, which is the .sql path plus
                    // .gz.
                    var sqlFileName = Path.ChangeExtension(bkFileName, null);

                    // The password goes in MYSQL_PWD, which mysqldump inherits through cmd, rather
                    // than on the command line.
                    var mySqlArgs = string.Format("/c \"\"{0}\" -u {1} -h {2} {3} --dump-date -v --log-error=\"{4}\" --result-file=\"{5}\" && \"{6}\" -9 \"{5}\"\"",
                        fileName, userName, ServerName, dbName, messageFile, sqlFileName, gzFileName);

                    using (Process prc = new Process())
                    {
                        prc.StartInfo.FileName = "cmd.exe";
                        prc.StartInfo.Arguments = mySqlArgs;
                        prc.StartInfo.CreateNoWindow = true;
                        prc.StartInfo.UseShellExecute = false;
                        prc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        prc.StartInfo.EnvironmentVariables["MYSQL_PWD"] = password;
                        prc.Start();
                        prc.WaitForExit();

                        // A non-zero exit from either step removes any partial .sql and .gz files
                        // before the failure is reported.
                        if (prc.ExitCode != 0)
                        {
                            if (File.Exists(sqlFileName))
                                File.Delete(sqlFileName);
                            if (File.Exists(bkFileName))
                                File.Delete(bkFileName);
                            throw new InvalidOperationException("Falha ao gerar o arquivo de backup. Código de saída: " + prc.ExitCode);
                        }
                    }
                }
                catch (Exception e)
                {
                    onShowStatus?.Invoke("Falha ao efetuar backup banco de dados:" + NewLine(1) + e.Message);
                }

                // Keeps the 100 newest backups of this database by creation time and deletes the
                // rest. ultimosItems holds the same FileInfo objects as files, so Contains matches
                // by reference.
                try
                {
                    var dir = new DirectoryInfo(backupPath);
                    var files = dir.GetFiles($"{dbName}_*.gz");

                    var ultimosItems = files
                        .OrderByDescending(x => x.CreationTime)
                        .Take(100)
                        .ToList();
                    foreach (var file in files)
                    {
                        if (!ultimosItems.Contains(file))
                        {
                            file.Delete();
                        }
                    }
                }
                catch (Exception e)
                {
                    onShowStatus?.Invoke("Falha ao excluir backup banco de dados:" + NewLine(1) + e.Message);
                }
            }
            catch (Exception e)
            {
                onShowStatus?.Invoke(e.Message);
            }
        }

        /// <summary>
        /// Creates the log folder when needed and deletes any existing console log, so each call
        /// starts a new, empty log.
        /// </summary>
        internal static string GetMySQLLogFileName()
        {
            var logPath = Path.Combine(GetServerPath(), "log");

            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            var fileName = Path.Combine(logPath, "mysql-console.log");

            if (File.Exists(fileName))
                File.Delete(fileName);
            return fileName;
        }

        /// <summary>
        /// Runs mysqlcheck to check and auto-repair every table of the lowercased database, then
        /// waits for it to finish. Its exit code is not read, so only a failure to launch reaches
        /// onShowStatus.
        /// </summary>
        public override void RepairDatabase(Action<string> onShowStatus)
        {
            if (!IsLoopback()) return;

            try
            {
                onShowStatus?.Invoke("Checando banco de dados");

                var dbName = DatabaseName.ToLower();

                using (Process prc = new Process())
                {
                    prc.StartInfo.FileName = Path.Combine(GetServerPath(), "bin", "mysqlcheck.exe");
                    prc.StartInfo.Arguments = string.Concat("-u ", userName, " -h ", ServerName, " -v -c --auto-repair --databases ", dbName);
                    prc.StartInfo.CreateNoWindow = true;
                    // The output is not redirected, so none is captured. UseShellExecute is off so
                    // that the password can go in MYSQL_PWD rather than on the command line.
                    prc.StartInfo.UseShellExecute = false;
                    prc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    prc.StartInfo.EnvironmentVariables["MYSQL_PWD"] = password;
                    prc.Start();

                    prc.WaitForExit();
                }
            }
            catch (Exception e)
            {
                onShowStatus?.Invoke("Falha ao reparar banco de dados:" + NewLine(1) + e.Message);
            }
        }

        /// <summary>
        /// Connects as root to the mysql system schema, not to the PDV database, so it works before
        /// that database exists. Isolation, provider and command timeout come from the current
        /// framework configuration.
        /// </summary>
        private DbConnectionInfo MakeDefaultDbConnectionInfo()
        {
            var currentConfiguration = EntityManagerHelper.GetCurrentConfiguration();

            var ret = new DbConnectionInfo
            {
                DatabaseConnectionString = $"Server={ServerName}; Database=mysql; Uid={userName}; Pwd={password}; AllowLoadLocalInfile=True; AllowUserVariables=True;",
                DatabaseIsolation = currentConfiguration.GetProperty("database.isolation"),
                DbProviderFactory = currentConfiguration.DbProviderFactory,
                DatabaseCommandTimeout = currentConfiguration.GetProperty("database.command_timeout")
            };
            return ret;
        }
    }
}
