/*
 * Implements ILogWriter with a constructor and methods that all have empty bodies, so every log,
 * warning, error and clear call returns without storing or showing anything.
 */
using Veltatec.Base.Logger;

namespace PelnoDex.Update.Database.Log
{
    public class FileLogWriter : ILogWriter
    {
        public FileLogWriter()
        {
            
        }

        public void WriteLog(ILogItem log)
        {
            
        }

        public void WriteWarning(ILogItem log)
        {
            
        }

        public void WriteError(string log)
        {
            
        }

        public void Clear()
        {
            
        }

        public void WriteError(ILogItem log)
        {
            
        }
    }
}
