/*
 * Output target that receives log entries, warnings and errors, and can be cleared.
 */
namespace PelnoDex.Update.Database.Log
{
    public interface ILogWriter
    {
        void WriteLog(ILogItem log);
        void WriteWarning(ILogItem log);
        void WriteError(ILogItem log);
        void WriteError(string log);
        void Clear();
    }
}
