/*
 * Implements ILogWriter with a constructor and methods that all have empty bodies, so logging,
 * warning, error and clear calls have no effect.
 */
using System.Windows.Forms;
using Veltatec.Base.Logger;

namespace PelnoDex.Update.Database.Log
{
    public class TreeViewLogWriter : ILogWriter
    {
        public TreeViewLogWriter()
        {

        }

        public void WriteLog(ILogItem log)
        {

        }

        public void WriteError(string log)
        {

        }

        public void Clear()
        {

        }

        public void WriteWarning(ILogItem log)
        {

        }

        public void WriteError(ILogItem log)
        {
            
        }
    }
}
