/*
 * Declares the contract for supplying database scripts for one database system. It has
 * list-returning methods for pre-run, deprecated, drop and create scripts, and single scripts for
 * version queries, table checks and index rebuilding. SgbdName and SgbdVersion identify the target
 * system.
 */
using PelnoDex.PDV.Resources.Enums;
using System.Collections.Generic;

namespace PelnoDex.PDV.Resources.DB
{
    public interface IDBResourceScript
    {
        string SgbdName { get; }
        string SgbdVersion { get; }

        int GetVersao();

        IList<string> GetPreScripts();

        IList<string> GetDeprecatedsScripts();

        IList<string> GetDropViewsScripts();

        IList<string> GetDropProceduresScripts();

        IList<string> GetCreateTablesScripts();

        IList<string> GetCreateViewsScripts();

        IList<string> GetCreateProceduresScripts();

        string GetSgbdVersionScript();

        string GetResourceNameDatabaseInfo();

        string GetDatabaseVersionScript();

        /// <summary>
        /// Takes the database version, so the returned check can depend on it.
        /// </summary>
        string GetCheckDatabaseInfoScript(int databaseVersion);

        string GetCheckIfTableExistsScript(string tableName);

        string GetDatabaseRebuildIndexesScript();

        /// <summary>
        /// Returns a list, so one version update may span several statements.
        /// </summary>
        IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion);

        string GetCreateViewProdutoComQuantidadePendenteScript();
    }
}
