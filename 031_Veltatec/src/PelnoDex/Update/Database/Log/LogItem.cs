/*
 * Plain settable holder for one log entry's three text fields.
 */
namespace PelnoDex.Update.Database.Log
{
    public class LogItem : ILogItem
    {
        public string LogMessage { get; set; }
        public string Command { get; set; }
        public string Error { get; set; }
    }
}
