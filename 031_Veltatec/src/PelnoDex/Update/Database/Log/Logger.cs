/*
 * Fans each log call out to every registered writer, in the order the writers were added. Writers
 * are kept only in memory, and with none added every call does nothing.
 */
using System.Collections.Generic;

namespace PelnoDex.Update.Database.Log
{
    public class Logger
    {
        private readonly List<ILogWriter> logWriters;

        public Logger()
        {
            logWriters = new List<ILogWriter>();   
        }

        /// <summary>
        /// No duplicate check is made, so a writer added twice receives every entry twice.
        /// </summary>
        public void AddLogWriter(ILogWriter logWriter)
        {
            logWriters.Add(logWriter);
        }

        public void Log(ILogItem log)
        {
            foreach(var logWriter in logWriters)
            { 
                logWriter.WriteLog(log);
            }
        }

        /// <summary>
        /// Builds a separate LogItem for each writer, holding only the message text.
        /// </summary>
        public void Log(string log)
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.WriteLog(new LogItem { LogMessage = log});
            }
        }
        
        
        public void LogError(ILogItem log)
        {
            foreach(var logWriter in logWriters)
            { 
                logWriter.WriteError(log);
            }
        }

        /// <summary>
        /// Hands the raw string to each writer's WriteError(string) overload without wrapping it in
        /// a LogItem.
        /// </summary>
        public void LogError(string log)
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.WriteError(log);
            }
        }

        public void Clear()
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.Clear();
            }            
        }

    }
}
