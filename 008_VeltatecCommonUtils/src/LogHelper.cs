/*
 * Writes messages to the Windows event log: the named wrappers fix a source and the "Aplicativo"
 * log, and each call ends in the five-argument overload, which registers the source on first use
 * and then writes the entry.
 */
using System.Diagnostics;

namespace Veltatec.Common.Utils
{
    public static class LogHelper
    {
        /// <summary>
        /// The entry type is Information, set by the four-argument overload, and codigo becomes the
        /// event ID.
        /// </summary>
        public static void EventLogZenteBex(string sEvent, int codigo = 0)
        {
            WindowsEventLog("ZenteBex", "Aplicativo", sEvent, codigo);
        }
        public static void ErroLogZenteBex(string sEvent)
        {
            WindowsEventLog("ZenteBex", "Aplicativo", sEvent, EventLogEntryType.Error, 0);
        }

        public static void EventLogVeltatecPDVWeb(string sEvent, EventLogEntryType type = EventLogEntryType.Information, int codigo = 1)
        {
            WindowsEventLog("Veltatec.PDV.Web", "Aplicativo", sEvent, type, codigo);
        }

        public static void EventLogVeltatecMobileWeb(string sEvent, EventLogEntryType type = EventLogEntryType.Information, int codigo = 1)
        {
            WindowsEventLog("Veltatec.Mobile.Web", "Aplicativo", sEvent, type, codigo);
        }

        public static void WindowsEventLog(string sSource, string sLog, string sEvent, int codigo)
        {
            WindowsEventLog(sSource, sLog, sEvent, EventLogEntryType.Information, codigo);
        }
        public static void WindowsEventLog(string sSource, string sLog, string sEvent, EventLogEntryType type, int codigo)
        {
            try
            {
                // The source is checked on every write, so any source name can be used without
                // setup.
                if (!EventLog.SourceExists(sSource))
                {
                    EventLog.CreateEventSource(sSource, sLog);
                }

                EventLog.WriteEntry(sSource, sEvent, type, codigo);
            }
            catch { }
        }
    }
}
