/*
 * Contract for log sinks: normal, warning and error entries, a plain-text error overload, and
 * clearing.
 */
namespace Veltatec.Base.Logger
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
