/*
 * Firebird backend built around a server bundled in the working directory's Firebird_2_5 folder,
 * with database files under DB. Most operations act only when ServerName is a loopback address. On
 * loopback it starts fbguard when it is not running and creates the .FDB file and then runs the
 * base schema scripts. It upgrades an existing file whose version is not current, takes
 * timestamped backups keeping the newest 100, and runs gfix to mend the file. The constructor
 * registers the shared configuration with the local file path as the database name, so an instance
 * must exist before base members that read the configuration are used.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using FirebirdSql.Data.FirebirdClient;

namespace PelnoDex.PDV.Database
{
    public class FirebirdDatabaseDialect : DatabaseDialect
    {
        private const string SERVER_NAME = "Servidor FirebirdSQL 2.5";
        
        /// <summary>
        /// Both paths are fixed from Environment.CurrentDirectory when the type is first
        /// initialized, so changing the working directory later has no effect on them.
        /// </summary>
        private static readonly string SERVER_PATH = System.IO.Path.Combine(
            Environment.CurrentDirectory, @"Firebird_2_5");
        private static readonly string DATA_PATH = System.IO.Path.Combine(
            Environment.CurrentDirectory, @"DB");
        
        /// <summary>
        /// These fixed credentials are used for the registered configuration, database creation,
        /// backup, the master connection and gfix.
        /// </summary>
        private const string userName = "SYSDBA";
        private const string password = "masterkey";

        /// <summary>
        /// Returns the file path without a server prefix, while base.DatabaseName still returns the
        /// configured name. For a configured name "PDV" on loopback this yields the working
        /// directory's DB\PDV.FDB.
        /// </summary>
        public override string DatabaseName => GetDatabaseFileName(false);

        public override string ToString() => "Firebird";

        /// <summary>
        /// Registers the configuration here, after the base constructor has finished, so the
        /// overridden DatabaseType and DbProviderFactory are ready when they are read.
        /// </summary>
        public FirebirdDatabaseDialect()
        {
            AddConfiguration(ServerName, DatabaseName, userName, password);
        }

        public override DbProviderFactory DbProviderFactory => FirebirdClientFactory.Instance;

        public override DatabaseTypeEnum DatabaseType => DatabaseTypeEnum.Firebird;

        /// <summary>
        /// Does nothing for a remote server or when fbguard is already running. Otherwise it
        /// launches the bundled fbguard with -a and returns at once without waiting. Any failure is
        /// rethrown with the server name in the message.
        /// </summary>
        public override void StartDatabase(Action<string> onShowStatus)
        {
            try
            {
                if (!IsLoopback())
                {
                    return;
                }

                if (!IsRunning())
                {
                    var fbmgrFullPath = System.IO.Path.Combine(SERVER_PATH, "bin", "fbguard.exe");
                    var fbmgr = new FileInfo(fbmgrFullPath);
                    if (!fbmgr.Exists)
                    {
                        throw new Exception("fbguard.exe não encontrado.");
                    }

                    using (var process = new System.Diagnostics.Process())
                    {
                        process.StartInfo.FileName = fbmgrFullPath;
                        process.StartInfo.Arguments = "-a";
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        process.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Falha ao tentar iniciar o {SERVER_NAME}\n{ex.Message}");
            }
        }

        /// <summary>
        /// Skipped for remote servers. Otherwise it checks the engine version through the master
        /// database in the bundled server folder.
        /// </summary>
        public override void CheckSgbdVersion()
        {
            if (!IsLoopback())
            {
                return;
            }

            var connectionInfo = MakeDefaultDbConnectionInfo();
            CheckSgbdVersion(connectionInfo);
        }

        /// <summary>
        /// Remote servers are skipped entirely. A missing file is created and then filled by the
        /// base script pass, and an existing file is upgraded only when its version row does not
        /// match.
        /// </summary>
        public override void CreateDatabase(Action<string> onShowStatus)
        {
            if (!IsLoopback())
            {
                return;
            }

            var databaseFileName = GetDatabaseFileName(false);

            var databaseExist = new System.IO.FileInfo(databaseFileName).Exists;
            if (!databaseExist)
            {
                try
                {
                    var connectionStringBuilder = new FbConnectionStringBuilder
                    {
                        Database = databaseFileName,
                        DataSource = ServerName,
                        UserID = userName,
                        Password = password,
                        ServerType = FbServerType.Default,
                        ClientLibrary = GetClientLibraryFileName()
                    };
                    
                    // The second argument is the page size. The file is created before
                    // base.CreateDatabase, so the scripts have a database to connect to.
                    FbConnection.CreateDatabase(connectionStringBuilder.ConnectionString, 16384, true);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Falha ao criar banco de dados:\n{ex.Message}");
                }

                base.CreateDatabase(onShowStatus);
            }
            else
            {
                if (!CheckIfIsCurrentDatabaseVersion())
                {
                    UpdateDatabase(onShowStatus);
                }
            }
        }

        /// <summary>
        /// Failures are reported through onShowStatus and never thrown, so an update continues even
        /// when its backup fails. A daily backup uses only the date in its name, so a second call
        /// on the same day finds the file and returns. Other backups include hours and minutes.
        /// </summary>
        public override void BackupDatabase(Action<string> onShowStatus, bool isBackupDiario = false)
        {
            if (!IsLoopback())
            {
                return;
            }

            try
            {
                onShowStatus?.Invoke($"Verificando backup do banco de dados");

                var isLoopback = IsLoopback();
                var backupPath = System.IO.Path.Combine(DATA_PATH, "BKP");

                try
                {
                    if (isLoopback && !System.IO.Directory.Exists(backupPath))
                    {
                        System.IO.Directory.CreateDirectory(backupPath);
                    }

                    // base.DatabaseName gives the configured name, not the overridden file path,
                    // so names look like PDV_yyyyMMdd_BKP.FBK.
                    var backupFileName = System.IO.Path.Combine(backupPath, $"{base.DatabaseName}_{(isBackupDiario ? System.DateTime.Now.ToString("yyyyMMdd") : System.DateTime.Now.ToString("yyyyMMddHHmm"))}_BKP.FBK");

                    if (isLoopback && System.IO.File.Exists(backupFileName))
                    {
                        return;
                    }
                    
                    onShowStatus?.Invoke($"Efetuando backup do banco de dados");
                    
                    // The backup connects through the server-prefixed file path and ignores limbo
                    // transactions.
                    var bkp = new FirebirdSql.Data.Services.FbBackup
                    {
                        ConnectionString = new FbConnectionStringBuilder
                        {
                            Database = GetDatabaseFileName(), DataSource = ServerName, UserID = userName, Password = password, ServerType = FbServerType.Default, ClientLibrary = GetClientLibraryFileName()
                        }.ToString(),
                        BackupFiles = { new FirebirdSql.Data.Services.FbBackupFile(backupFileName, 2048) },
                        Verbose = false,
                        Options = FirebirdSql.Data.Services.FbBackupFlags.IgnoreLimbo
                    };
                    bkp.Execute();
                }
                catch (Exception ex)
                {
                    onShowStatus?.Invoke($"Falha ao efetuar backup banco de dados:\n {ex.Message}");
                }
                
                if (!isLoopback)
                {
                    return;
                }

                // Keeps the 100 newest backups by creation time and deletes the rest. With 103
                // matching files, for example, the 3 oldest are removed.
                try
                {
                    var dir = new DirectoryInfo(backupPath);
                    var backupFIles = dir.GetFiles($"{base.DatabaseName}_*.FBK");
                    var keepers = backupFIles.OrderByDescending(x => x.CreationTime).Take(100).ToList();

                    foreach (var file in backupFIles)
                    { 
                        if (!keepers.Contains(file))
                        {
                            file.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    onShowStatus?.Invoke($"Falha ao excluir backup banco de dados:\n {ex.Message}");
                }
            }
            catch (Exception ex)
            {
                onShowStatus?.Invoke(ex.Message);
            }
        }

        public override void RepairDatabase(Action<string> onShowStatus)
        {
            if (!IsLoopback())
            {
                return;
            }

            try
            {
                onShowStatus?.Invoke($"Checando banco de dados");

                var processFullPath = System.IO.Path.Combine(SERVER_PATH, "bin", "gfix.exe");
                // gfix runs with -m (mend) and -i (ignore checksum errors) against the
                // server-prefixed path. It takes the user and password from ISC_USER and
                // ISC_PASSWORD, so they stay off the command line.
                var command = string.Format("-m -i \"{0}\"", GetDatabaseFileName(true));

                // The process runs without a shell, which environment variables require, and this
                // method waits for gfix to exit. A launch failure is reported through onShowStatus
                // instead of being thrown.
                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo.FileName = processFullPath;
                    process.StartInfo.Arguments = command;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.EnvironmentVariables["ISC_USER"] = userName;
                    process.StartInfo.EnvironmentVariables["ISC_PASSWORD"] = password;

                    process.Start();
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                onShowStatus?.Invoke($"Falha ao reparar banco de dados:\n{ex.Message}");
                return;
            }
        }                

        /// <summary>
        /// Returns true when any fbguard process exists. It throws when the first thread of the
        /// first such process is suspended, because that server cannot be used until the computer
        /// restarts.
        /// </summary>
        private bool IsRunning()
        {
            var processes = Process.GetProcessesByName("fbguard");
            if (processes.Length > 0)
            {
                var p = processes[0];

                if (p.Threads[0].WaitReason == ThreadWaitReason.Suspended)
                {
                    throw new Exception("Servidor FirebirdSQL 2.5 encontra-se suspenso.\nFavor reiniciar o computador.");
                }
            }

            return processes.Length > 0;
        }

        /// <summary>
        /// Builds a connection to the bundled master.fdb with the server prefix. Isolation,
        /// provider factory and command timeout are copied from the current configuration.
        /// </summary>
        private DbConnectionInfo MakeDefaultDbConnectionInfo()
        {
            var configuration = EntityManagerHelper.GetCurrentConfiguration();
            var connectionStringBuilder = new FbConnectionStringBuilder
            {
                Database = ServerName + ":" + System.IO.Path.Combine(SERVER_PATH, "master.fdb"),
                DataSource = ServerName,
                UserID = userName,
                Password = password,
                ServerType = FbServerType.Default,
                ClientLibrary = GetClientLibraryFileName()
            };

            return new DbConnectionInfo
            {
                DatabaseConnectionString = connectionStringBuilder.ConnectionString,
                DatabaseIsolation = configuration.GetProperty("database.isolation"),
                DbProviderFactory = configuration.DbProviderFactory,
                DatabaseCommandTimeout = configuration.GetProperty("database.command_timeout")
            };
        }

        /// <summary>
        /// On loopback it creates the DB folder if needed and uses DB\name.FDB. For a remote
        /// server, a file of that bare name found relative to the working directory is used as is.
        /// With isUseServerName set, "localhost" and "PDV" give "localhost:" followed by the
        /// working directory's DB\PDV.FDB.
        /// </summary>
        private string GetDatabaseFileName(bool isUseServerName = true)
        {
            if (IsLoopback() && !Directory.Exists(DATA_PATH))
            {
                Directory.CreateDirectory(DATA_PATH);    
            }

            var databaseName = base.DatabaseName + ".FDB";
            var database = System.IO.Path.Combine(DATA_PATH, databaseName);
            
            if (!IsLoopback() && File.Exists(databaseName))
            {
                database = databaseName;
            }
            
            if (isUseServerName)
            {
                database = ServerName + ":" + database;
            }

            return database;
        }

        /// <summary>
        /// The bundled client library is used instead of any system-wide installation.
        /// </summary>
        private string GetClientLibraryFileName()
        {
            return System.IO.Path.Combine(SERVER_PATH, "bin", "fbclient.dll");
        }
    }
}
