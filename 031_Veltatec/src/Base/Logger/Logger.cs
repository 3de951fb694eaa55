/*
 * Sends log messages and errors to every registered writer, in the order they were added; with no
 * writers each call does nothing. LogItem is the plain holder the string overload of Log wraps
 * text in.
 */
using System.Collections.Generic;

namespace Veltatec.Base.Logger
{
    public class Logger
    {
        private readonly List<ILogWriter> logWriters;
        public Logger()
        {
            logWriters = new List<ILogWriter>();
        }
        public void AddLogWriter(ILogWriter logWriter)
        {
            logWriters.Add(logWriter);
        }

        /// <summary>
        /// An exception from one writer ends the loop, so writers after it do not get that entry.
        /// </summary>
        public void Log(ILogItem log)
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.WriteLog(log);
            }
        }

        /// <summary>
        /// A new LogItem is built for each writer, so writers never share one instance. Only
        /// LogMessage is set, leaving Command and Error null.
        /// </summary>
        public void Log(string log)
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.WriteLog(new LogItem(){ LogMessage = log });
            }
        }

        public void LogError(ILogItem log)
        {
            foreach (var logWriter in logWriters)
            {
                logWriter.WriteError(log);
            }
        }

        /// <summary>
        /// The text goes straight to WriteError without being wrapped in a LogItem.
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

    public class LogItem : ILogItem
    {
        public string LogMessage { get; set; }
        public string Command { get; set; }
        public string Error { get; set; }
    }
}
