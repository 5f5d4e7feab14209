using Meldanix.Integrations.Fax.Interfaces;
using System;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// Defines an enumeration that contains actions for the rules engine.
    /// </summary>
    public enum RulesEngineAction
    {
        /// <summary>
        /// An uninitialized state, engine has not been started.
        /// </summary>
        Uninitialized,
        /// <summary>
        /// An idle state for the rules engine. Engine is waiting on polling interval.
        /// </summary>
        Idle,
        /// <summary>
        /// Currently processing faxes.
        /// </summary>
        ProcessingFaxes,
        /// <summary>
        /// Currently archiving faxes.
        /// </summary>
        ArchivingFaxes
    }

    /// <summary>
    /// A snapshot of counters and the current action, readable through the remote interface.
    /// </summary>
    public class RulesEngineStatus
    {
        /// <summary>
        /// Gets or sets a value that specifies what action the rules engine is currently taking.
        /// </summary>
        public RulesEngineAction Action { get; set; }
        /// <summary>
        /// The number of times polled.
        /// </summary>
        public long PollCount { get; set; }
        /// <summary>
        /// The current number of users on the system.
        /// </summary>
        public long CurrentUserCount { get; set; }
        /// <summary>
        /// The total user count that this rules engine has encountered.
        /// </summary>
        public long TotalUserCount { get; set; }
        /// <summary>
        /// The total amount of faxes that have been processed.
        /// </summary>
        public long FaxesProcessed { get; set; }
        /// <summary>
        /// The total amount of faxes that have been archived.
        /// </summary>
        public long TotalFaxesArchived { get; set; }
        /// <summary>
        /// The total amount of faxes that have been archived since the last polling interval.
        /// </summary>
        public long SinceLastPollFaxesArchived { get; set; }
    }
}
