/*
 * Message, command and error text carried by one log entry.
 */
namespace PelnoDex.Update.Database.Log
{
    public interface ILogItem
    {
        string LogMessage { get; set; }
        string Command { get; set; }
        string Error { get; set; }
    }
}
