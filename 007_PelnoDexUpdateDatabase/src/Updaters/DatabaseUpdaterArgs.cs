namespace PelnoDex.Update.Database.Updaters
{
    /// <summary>
    /// Options of a full update (DatabaseUpdater.Update).
    /// </summary>
    public class DatabaseUpdaterArgs
    {
        /// <summary>
        /// Also runs the data-bulk scripts (the initial data of a new database).
        /// </summary>
        public bool IsGenerateDataBulkScripts { get; set; }
    }
}
