/*
 * Collects log entries in memory and appends them to a text file under the web application's
 * mapped path. Each write call wraps the item between a header line with its level and the current
 * time and a dashed separator line. It then writes the whole buffer to the file, empties it and
 * marks the file hidden. LogItems is public, so items added to it from outside are also written
 * out on the next write call.
 */
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Hosting;

namespace PelnoDex.Web.Logger
{
    public class FileLogWriter : ILogWriter
    {
        /// <summary>
        /// Separator of 150 dashes, written after every entry so consecutive entries are visually
        /// split.
        /// </summary>
        private static readonly string BOTTOM = new string('-', 150);

        private string FilePath { get; }
        private string LogFileName { get; }
        public List<ILogItem> LogItems { get; }

        /// <summary>
        /// {0} receives the level (LOG, WARNING or ERROR) and {1} the formatted current time.
        /// </summary>
        private const string HEADER = "Data/Hora..: [{1}] - {0}";
        private const string LOG = "LOG";
        private const string WARNING = "WARNING";
        private const string ERROR = "ERROR";

        public FileLogWriter(string filePath, string logFileName)
        {
            FilePath = filePath;
            LogFileName = logFileName;
            LogItems = new List<ILogItem>();
        }

        public void WriteLog(ILogItem log)
        {
            BuildLog(log, LOG);
        }

        public void WriteWarning(ILogItem log)
        {
            BuildLog(log, WARNING);
        }

        public void WriteError(string log)
        {
            WriteError(new LogItem { LogMessage = log });
        }

        public void WriteError(ILogItem log)
        {
            BuildLog(log, ERROR);
        }

        public void Clear()
        {
            LogItems.Clear();
        }

        private void BuildLog(ILogItem log, string type)
        {
            // Changes the caller's item in place, so logging the same item twice prefixes its
            // message twice.
            log.LogMessage = "Log:.......: " + log.LogMessage;
            LogItems.Add(new LogItem { LogMessage = string.Format(HEADER, type, FormaterUtils.FormatDateTime(DateTime.Now)) });
            LogItems.Add(log);
            LogItems.Add(new LogItem { LogMessage = BOTTOM });
            Writer();
        }

        private void Writer()
        {
            var fullPath = HostingEnvironment.MapPath(FilePath);
            // Directory and file name are joined by plain concatenation, with no separator added
            // between them.
            var filePath = fullPath + LogFileName;
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            var log = new FileInfo(filePath);
            // Opened in append mode, so earlier entries in the file are kept.
            using (var sw = new StreamWriter(filePath, true))
            {
                foreach (var uLog in LogItems)
                {
                    sw.WriteLine(uLog.LogMessage);
                }
                sw.Flush();
            }
            // The buffer is cleared only after the write completes; if writing throws, the items
            // remain and are written again on the next call.
            Clear();
            log.Attributes |= FileAttributes.Hidden;
        }
    }
}
