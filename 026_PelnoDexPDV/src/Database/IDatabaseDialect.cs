using System;

namespace PelnoDex.PDV.Database
{
    /// <summary>
    /// One database engine as DatabaseHelper drives it: where it is, how to start and stop its
    /// server, and how to create, update, repair and back up the PDV database.
    /// </summary>
    public interface IDatabaseDialect
    {
        string ConnectionString { get; }

        string ServerName { get; }

        string DatabaseName { get; }

        string DatabaseDirectory { get; }

        void StartDatabase(Action<string> onShowStatus);

        void StopDatabase();

        void CheckSgbdVersion();

        void CreateDatabase(Action<string> onShowStatus);

        void UpdateDatabase(Action<string> onShowStatus);

        void RepairDatabase(Action<string> onShowStatus);

        void BackupDatabase(Action<string> onShowStatus, bool isBackupDiario = false);
    }
}
