using System.Diagnostics;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// The logger class for the application
    /// </summary><remarks>Logging objects in this class allows for global control
    /// of logging preferences</remarks>
    public class Logger
    {
        /// <summary>
        /// Construtor for a Logger.
        /// </summary>
        /// <param name="log">The log.</param>
        public Logger(EventLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Writes an entry to the log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <param name="eventID">The event ID.</param>
        public void WriteEntry(string message, EventLogEntryType type, int eventID)
        {
            // Logging must never break the caller, so any failure to write the entry, including a
            // null log, is swallowed.
            try
            {
                _log.WriteEntry(message, type, eventID);
            }
            catch { }
        }
        private EventLog _log = null;
    }
}
