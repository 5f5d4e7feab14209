using System.Diagnostics;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// The diagnostics class for application monitoring
    /// </summary><remarks>Must be statically accessable throughout the entire application</remarks>
    public static class Diagnostics
    {
        /// <summary>
        /// Sets the event log file to write to
        /// <seealso cref="System.Diagnostics.EventLog"/>
        /// </summary>
        public static System.Diagnostics.EventLog EventLog
        {
            // Setting the event log also replaces the shared logger, so Log stays null until this
            // setter has run at least once.
            set
            {
                _eventlog = value;
                _logger = new Logger(value);
            }
        }
        /// <summary>
        /// Gets the logger instance.
        /// </summary>
        /// <value>The <see cref="Logger"/> instance.</value>
        public static Logger Log
        {
            // Returns null until EventLog has been assigned.
            get { return _logger; }
        }
        private static System.Diagnostics.EventLog _eventlog = null;
        private static Logger _logger = null;
    }
}
