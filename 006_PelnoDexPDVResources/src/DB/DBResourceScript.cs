/*
 * Holds the contract for database script providers, a base class that returns an empty list or
 * string.Empty from every script member, and a factory that picks a provider from an enum value.
 * Each subclass sets SgbdName and SgbdVersion in its constructor and overrides only the scripts
 * its database supplies. Any member a subclass leaves alone falls back to the empty default. The
 * schema version is a const in the base, so every provider returns the same number from GetVersao.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Resources.Enums;

namespace PelnoDex.PDV.Resources.DB
{
    /// <summary>
    /// Callers get an implementation through DBResourceScriptFactory rather than by naming a
    /// concrete database class.
    /// </summary>
    public interface IDBResourceScript
    {
        string SgbdName { get; }
        string SgbdVersion { get; }
        int GetVersao();
        IList<string> GetPreScripts();
        IList<string> GetCreateTablesScripts();
        IList<string> GetDropViewsScripts();
        IList<string> GetCreateViewsScripts();
        IList<string> GetDropProceduresScripts();
        IList<string> GetCreateProceduresScripts();
        IList<string> GetDeprecatedsScripts();
        string GetSgbdVersionScript();
        string GetResourceNameDatabaseInfo();
        IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion);
        string GetCheckDatabaseInfoScript(int databaseVersion);
        string GetDatabaseVersionScript();
        string GetCheckIfTableExistsScript(string tableName);
        string GetCreateViewProdutoComQuantidadePendenteScript();
        string GetDatabaseRebuildIndexesScript();
    }

    public class DBResourceScript : IDBResourceScript
    {
        /// <summary>
        /// Prefix for manifest resource names. Each subclass appends its own folder, so the
        /// Firebird table prefix becomes PelnoDex.PDV.Resources.DB.Firebird.Script.Tables.
        /// </summary>
        protected const string ASSEMBLE_NAMESPACE = "PelnoDex.PDV.Resources.DB.";

        /// <summary>
        /// Pairs an optional Name with Resource, the full manifest resource name of one script. The
        /// loaders shown read only Resource.
        /// </summary>
        protected struct BDResource
        {
            public string Name { get; set; }
            public string Resource { get; set; }
        }

        #region Fields
        /// <summary>
        /// Because it is a const in the base, it is identical for every provider. GetVersao is the
        /// member that exposes it.
        /// </summary>
        protected const int VERSAO_BD = 693;
        #endregion

        #region Properties
        public string SgbdName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Both subclasses shown build the SQL of GetSgbdVersionScript from this text, so it
        /// controls which server versions the check accepts.
        /// </summary>
        public string SgbdVersion
        {
            get;
            protected set;
        }
        #endregion

        #region Methods
        public int GetVersao() => VERSAO_BD;

        /// <summary>
        /// The defaults return a new empty array or string.Empty, never null, so a caller can
        /// iterate or concatenate the result of any member a subclass does not override.
        /// </summary>
        public virtual IList<string> GetPreScripts() => new string[0];
        public virtual IList<string> GetCreateTablesScripts() => new string[0];
        public virtual IList<string> GetDropViewsScripts() => new string[0];
        public virtual IList<string> GetCreateViewsScripts() => new string[0];
        public virtual IList<string> GetDropProceduresScripts() => new string[0];
        public virtual IList<string> GetCreateProceduresScripts() => new string[0];
        public virtual IList<string> GetDeprecatedsScripts() => new string[0];
        public virtual string GetSgbdVersionScript() => string.Empty;
        public virtual string GetResourceNameDatabaseInfo() => string.Empty;
        public virtual IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion) => new string[0];
        public virtual string GetCheckDatabaseInfoScript(int databaseVersion) => string.Empty;
        public virtual string GetDatabaseVersionScript() => string.Empty;
        public virtual string GetCheckIfTableExistsScript(string tableName) => string.Empty;
        public virtual string GetCreateViewProdutoComQuantidadePendenteScript() => string.Empty;
        public virtual string GetDatabaseRebuildIndexesScript() => string.Empty;
        #endregion
    }

    public static class DBResourceScriptFactory
    {
        /// <summary>
        /// Fábrica de objetos IDBResourceScript.
        /// </summary>
        /// <param name="dbResourceScriptType"></param>
        /// <returns></returns>
        public static IDBResourceScript CreateDBResourceScript(DBResourceScriptType dbResourceScriptType)
        {
            // Each supported enum value yields a new provider on every call; nothing is cached.
            if (dbResourceScriptType == DBResourceScriptType.FirebirdSql)
                return new Firebird.FirebirdDBResourceScript();

            if (dbResourceScriptType == DBResourceScriptType.PostgreSql)
                return new Postgres.PostgresDBResourceScript();

            if (dbResourceScriptType == DBResourceScriptType.MySql)
                return new MySql.MySqlDBResourceScript();

            // Any enum value other than the three above ends here.
            throw new InvalidOperationException($"Dialeto de banco de dados '{dbResourceScriptType.GetType().Name}' não suportado.");
        }
    }
}
