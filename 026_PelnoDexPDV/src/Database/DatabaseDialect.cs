/*
 * Base implementation for a relational database backend. It registers one shared entity-manager
 * configuration, reports the connection string and the server and database names, and builds or
 * upgrades the schema from embedded SQL scripts chosen by the active dialect. Subclasses supply
 * the provider factory and database type, and override the start, stop, backup, repair and
 * engine-version hooks, which are no-ops here. CreateOrUpDateDatabase checks the dialect, backs up
 * before an update, checks the engine version, and runs each script in a fixed order in its own
 * transaction. It then rebuilds indexes on update and may create a pending-quantity view.
 * CheckIfIsCurrentDatabaseVersion creates the version table if it is absent, then compares the
 * stored version with the script set's version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Resources.DB;
using PelnoDex.PDV.Resources.Enums;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Database
{
    public class DatabaseDialect : IDatabaseDialect
    {
        /// <summary>
        /// Both flags read the currently registered configuration, and the null-conditional makes
        /// them false when no configuration has been registered yet.
        /// </summary>
        public static bool IsFirebirdDialect => EntityManagerHelper.GetCurrentConfiguration()?.Dialect is FirebirdDialect;
        public static bool IsMySqlDialect => EntityManagerHelper.GetCurrentConfiguration()?.Dialect is MySqlDialect;

        /// <summary>
        /// Only the Firebird dialect can fail: it returns false with a user message once today
        /// reaches a fixed limit date, unless a debugger is attached. Every other dialect returns
        /// true with a null message.
        /// </summary>
        public static bool IsValidDialect(out string message)
        {
            message = null;

            if (IsFirebirdDialect)
            {
                if (Debugger.IsAttached)
                {
                    return true;
                }

                // Parsed with the invariant culture so the dotted date string gives the same date
                // whatever the machine's regional settings are.
                var limitDate = Convert.ToDateTime("2021.06.01", CultureInfo.InvariantCulture).Date;        
                var currentDate = DateTime.Now.Date;

                if (currentDate >= limitDate)
                {
                    message = $"Data limite '{FormaterUtils.FormatDate(limitDate)}' para uso do FirebirdSQL oncontra-se expirada." +
                              $"{NewLine(2)}" +
                              $"Favor entre em contato com o suporte do " +
                              $"{SistemaUtils.GetFriendlyName()}." ;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Registers the configuration only when none exists, so later calls silently ignore their
        /// arguments. It reads the virtual DatabaseType and DbProviderFactory, so a subclass must
        /// be able to answer them at the point where it calls this method.
        /// </summary>
        protected void AddConfiguration(string serverName, string databaseName, 
            string userName, string password)
        {
            if (!EntityManagerHelper.HasConfiguration())
            {
                EntityManagerHelper.AddConfiguration(
                    "PDV", typeof(PdvEntity).Assembly,
                    serverName, databaseName,
                    DatabaseType, DbProviderFactory,
                    userName, password, 
                    "ReadCommitted");
                // The culture is forced to en-US right after registration, so the configuration
                // has that culture from the start.
                EntityManagerHelper.GetCurrentConfiguration().CultureInfo = CultureUtils.EN_US;
            }
        }

        protected bool IsLoopback() => SistemaUtils.IsLoopback(ServerName);

        /// <summary>
        /// Returns null instead of throwing when no configuration is registered.
        /// </summary>
        public string ConnectionString => EntityManagerHelper.HasConfiguration() &&
                                          EntityManagerHelper.GetCurrentConfiguration() is {} currentConfiguration ? 
            currentConfiguration.GetConnectionString() : null;

        /// <summary>
        /// Falls back to "localhost" when the JSON configuration cannot be read.
        /// </summary>
        public virtual string ServerName
        {
            get
            {
                try
                {
                    return ConfigJson.GetInstance().ServerName;
                }
                catch
                {
                    return "localhost";
                }
            }
        }

        /// <summary>
        /// Falls back to "PDV" when the JSON configuration cannot be read. Subclasses may override
        /// this, so use base.DatabaseName to get the configured name.
        /// </summary>
        public virtual string DatabaseName
        {
            get
            {
                try
                {
                    return ConfigJson.GetInstance().DataBaseName;
                }
                catch 
                {
                    return "PDV";
                }    
            }
        }

        public virtual string DatabaseDirectory { get; }

        public virtual DbProviderFactory DbProviderFactory { get; }

        public virtual DatabaseTypeEnum DatabaseType { get; }

        public virtual void StartDatabase(Action<string> onShowStatus) { }

        public virtual void StopDatabase() { }

        /// <summary>
        /// Virtual so a subclass can first create the physical database. UpdateDatabase is not
        /// virtual and always runs the full script pass.
        /// </summary>
        public virtual void CreateDatabase(Action<string> onShowStatus)
        {
            CreateOrUpDateDatabase(onShowStatus, false);
        }

        public void UpdateDatabase(Action<string> onShowStatus)
        {
            CreateOrUpDateDatabase(onShowStatus, true);
        }

        /// <summary>
        /// If the TbSys_DbInfo table is missing, runs the embedded database-info scripts, each in
        /// its own transaction, and stops at the first failure. It then answers whether a stored
        /// info row matches GetVersao. Any error is rethrown as InvalidOperationException carrying
        /// only the inner message text.
        /// </summary>
        public bool CheckIfIsCurrentDatabaseVersion()
        {
            var current = false;
            IDBResourceScript dbResourceScript = null;
            var dbResourceScriptType = GetDBResourceScriptType();
            
            dbResourceScript = DBResourceScriptFactory.CreateDBResourceScript(dbResourceScriptType);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    current = em.Any(dbResourceScript.GetCheckIfTableExistsScript("TbSys_DbInfo"));
                
                    if (!current)
                    {
                        var nameScriptFile = dbResourceScript.GetResourceNameDatabaseInfo();
                        // The scripts are read from the assembly that defines DBResourceScript,
                        // not from this class's assembly.
                        var assembly = Assembly.GetAssembly(typeof(DBResourceScript));

                        var scripts = ResourceUtils.GetSqlScriptFromResource(assembly, nameScriptFile);
                        /* executa scripts */
                        foreach (var script in scripts)
                        {
                            try
                            {
                                em.BeginTransaction();
                                em.ExecuteStatement(script);
                                em.CommitTransaction();
                            }
                            catch
                            {
                                em.RollbackTransaction();
                                throw;
                            }
                        }
                    }

                    // This second query decides the result. The table-existence result above only
                    // chose whether to run the bootstrap scripts.
                    current = em.Any(dbResourceScript.GetCheckDatabaseInfoScript(dbResourceScript.GetVersao()));
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Falha ao checar versão do banco de dados:" + NewLine(1) + ex.Message);
                }
            }

            return current;
        }

        public virtual void BackupDatabase(Action<string> onShowStatus, bool isBackupDiario = false)
        {
        }

        public virtual void RepairDatabase(Action<string> onShowStatus)
        {
        }

        public virtual void CheckSgbdVersion()
        {
        }

        /// <summary>
        /// Throws when the engine-version query returns no rows. The public parameterless overload
        /// is a no-op hook; subclasses reach this check through the protected overload below.
        /// </summary>
        private void CheckSgbdVersion(IEntityManager em, IDBResourceScript dbResourceScript)
        {
            if (!em.Any(dbResourceScript.GetSgbdVersionScript()))
            {
                throw new InvalidOperationException("É necessário instalar o " + dbResourceScript.SgbdName + 
                                                    " versão " + dbResourceScript.SgbdVersion + ".");
            }
        }

        /// <summary>
        /// Uses an explicit connection, so a subclass can check the engine version through a
        /// database other than the configured one.
        /// </summary>
        protected void CheckSgbdVersion(DbConnectionInfo connectionInfo)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), connectionInfo))
            {
                try
                {
                    CheckSgbdVersion(em, DBResourceScriptFactory.CreateDBResourceScript(GetDBResourceScriptType()));
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Falha ao checar versão do banco de dados:" + NewLine(1) + ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Shared path for creation and update. Each script is committed separately, so a failure
        /// part way leaves the earlier scripts applied. The version record is written by the last
        /// group of scripts, so a run that throws earlier never updates it.
        /// </summary>
        private void CreateOrUpDateDatabase(Action<string> onShowStatus, bool isUpdate)
        {
            if (!IsValidDialect(out var message))
            {
                throw new InvalidOperationException(message);
            }

            // The backup is taken only on update and not under a debugger. In this base class it
            // is a no-op; subclasses decide what it does.
            if (isUpdate && !Debugger.IsAttached)
            {
                /* faz backup antes de atualizar */
                BackupDatabase(onShowStatus);
            }

            onShowStatus?.Invoke($"Preparando {(isUpdate ? "atualização" : "criação")} do banco de dados");

            IDBResourceScript dbResourceScript = null;
            List<string> scripts = null;
            var dbResourceScriptType = GetDBResourceScriptType();

            dbResourceScript = DBResourceScriptFactory.CreateDBResourceScript(dbResourceScriptType);
            scripts = new List<string>();

            try
            {
                // All script groups are gathered before anything runs, so a resource loading error
                // aborts with nothing executed.
                var preScripts = dbResourceScript.GetPreScripts();
                var deprecatedsScripts = dbResourceScript.GetDeprecatedsScripts();
                var dropViewsScripts = dbResourceScript.GetDropViewsScripts();
                var dropProceduresScripts = dbResourceScript.GetDropProceduresScripts();
                var createTablesScripts = dbResourceScript.GetCreateTablesScripts();
                var createViewsScripts = dbResourceScript.GetCreateViewsScripts();
                var createProceduresScripts = dbResourceScript.GetCreateProceduresScripts();
                var updateDatabaseInfoScripts = dbResourceScript.GetUpdateDatabaseInfoScripts(dbResourceScript.GetVersao());

                // Views and procedures are dropped before the table scripts and recreated after
                // them, so they are rebuilt against the updated tables. The version scripts go
                // last.
                scripts.AddRange(preScripts);
                scripts.AddRange(deprecatedsScripts);
                scripts.AddRange(dropViewsScripts);
                scripts.AddRange(dropProceduresScripts);
                scripts.AddRange(createTablesScripts);
                scripts.AddRange(createViewsScripts);
                scripts.AddRange(createProceduresScripts);
                scripts.AddRange(updateDatabaseInfoScripts);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha ao listar scripts de criação/atualização do banco de dados:" + NewLine(1) + ex.Message);
            }

            // The engine version is checked once before any script runs, on a short-lived entity
            // manager of its own.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                CheckSgbdVersion(em, dbResourceScript);
            }
            
            onShowStatus?.Invoke((isUpdate ? "Atualizando" : "Criando") + " banco de dados");

            // Each script gets a fresh entity manager and its own transaction, so one bad script
            // cannot leave an open transaction for the next.
            for (var i = 0; i < scripts.Count; i++)
            {
                var script = scripts[i];
                
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    var lastSql = string.Empty;
                    // An OperationAbortedException from a script is swallowed and the loop moves
                    // on. Any other exception stops the run, wrapped with the script text.
                    try
                    {
                        lastSql = script;

                        if (Debugger.IsAttached)
                        {
                            Console.WriteLine(lastSql);
                        }

                        // A failed script is rolled back and retried once in a new transaction. If
                        // the retry also fails, the first exception is rethrown.
                        try
                        {
                            em.BeginTransaction();
                            em.ExecuteStatement(script);
                            em.CommitTransaction();
                        }
                        catch (Exception e)
                        {
                            em.RollbackTransaction();
                            try
                            {
                                em.BeginTransaction();
                                em.ExecuteStatement(script);
                                em.CommitTransaction();
                            }
                            catch
                            {
                                em.RollbackTransaction();

                                throw e;
                            }
                        }
                   
                    }
                    catch (OperationAbortedException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Only the first 300 characters of the failing script are shown. A
                        // 1000-character script, for example, appears as 300 characters followed
                        // by "...".
                        var nextSubSql = lastSql.Length > 300 ? lastSql.Substring(0, 300) + "..." : lastSql;
                        throw new InvalidOperationException("Falha ao executar script de criação/atualização do banco de dados:" + NewLine(1) + ex.Message + NewLine(1) + nextSubSql);
                    }
                }
            }
            
            // Indexes are rebuilt only on update, and only when the dialect's script set provides
            // a non-empty rebuild script.
            if (isUpdate)
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    var rebulildIndexesSql = dbResourceScript.GetDatabaseRebuildIndexesScript();
                    if (!string.IsNullOrEmpty(rebulildIndexesSql))
                    {
                        try
                        {
                            em.BeginTransaction();
                            em.ExecuteStatement(rebulildIndexesSql);
                            em.CommitTransaction();
                        }
                        catch (Exception ex)
                        {
                            em.RollbackTransaction();
                            var nextSubSql = rebulildIndexesSql.Length > 300 ? rebulildIndexesSql.Substring(0, 300) + "..." : rebulildIndexesSql;
                            throw new InvalidOperationException("Falha ao executar script de criação/atualização do banco de dados:" + NewLine(1) + ex.Message + NewLine(1) + nextSubSql);
                        }
                    }
                }                
            }

            // Reads the VendaProdutoComQuantidadePendente preference from the first row. Any
            // failure to query or read it counts as false.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var criarView = false;
                var preferences = new SistemaGlobalOperPreferencesVO();

                var sql = em.Query(preferences, ExpressionList.New(() => preferences.VendaProdutoComQuantidadePendente), 0, 1);
                try 
                {
                    using (var reader = em.GetDataReader(sql.ToSqlString()))
                    {
                        if (reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                // A DBNull in this column makes Convert.ToBoolean throw, and the
                                // catch below turns that into false.
                                criarView = Convert.ToBoolean(reader[0]);
                            }                                    
                        }                                
                    }
                }
                catch
                {
                    criarView = false;
                }
            
                // The view is created only when the preference is on and the dialect supplies a
                // non-empty script. It runs after all other scripts and on both create and update.
                if (criarView)
                {
                    var sqlView = dbResourceScript.GetCreateViewProdutoComQuantidadePendenteScript();
                    if (!string.IsNullOrEmpty(sqlView))
                    {
                        try
                        {
                            em.BeginTransaction();
                            em.ExecuteStatement(sqlView);
                            em.CommitTransaction();
                        }
                        catch (Exception ex)
                        {
                            em.RollbackTransaction();
                            var nextSubSql = sqlView.Length > 300 ? sqlView.Substring(0, 300) + "..." : sqlView;
                            throw new InvalidOperationException("Falha ao executar script de criação/atualização do banco de dados:" + NewLine(1) + ex.Message + NewLine(1) + nextSubSql);
                        }
                    }                    
                }
            }

            // The success message and the one-second pause happen only when a status callback was
            // given.
            if (onShowStatus != null)
            {
                onShowStatus.Invoke($"Banco de dados {(isUpdate ? "atualizado" : "criado")} com sucesso.");
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Maps the current configuration's dialect to its script set. Any dialect other than
        /// Firebird, Postgres or MySQL throws.
        /// </summary>
        private static DBResourceScriptType GetDBResourceScriptType()
        {
            var dialect = EntityManagerHelper.GetCurrentConfiguration().Dialect;
            if (dialect is FirebirdDialect)
            {
                return DBResourceScriptType.FirebirdSql;
            }
            else if (dialect is PostgresDialect)
            {
                return DBResourceScriptType.PostgreSql;
            }
            else if (dialect is MySqlDialect)
            {
                return DBResourceScriptType.MySql;
            }
            else
            {
                throw new InvalidOperationException($"Dialeto de banco de dados '{dialect.GetType().Name}' não suportado.");
            }
        }

        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);
    }
}
