/*
 * Log record contract with a message, the command involved and an error text.
 */
namespace Veltatec.Base.Logger
{
    public interface ILogItem
    {
        string LogMessage { get; set; }
        string Command { get; set; }
        string Error { get; set; }
    }
}
