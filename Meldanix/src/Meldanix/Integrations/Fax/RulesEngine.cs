using Meldanix.Integrations.Fax.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;
namespace Meldanix.Integrations.Fax
{
    public class RulesEngine : IDisposable
    {
        /// <summary>
        /// Delegate for an activity state change.
        /// </summary>
        public delegate void ActivityChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Activity change event handler.
        /// </summary>
        public event ActivityChangedEventHandler ActivityChanged;

        /// <summary>
        /// Constructor for a new engine.
        /// </summary>
        public RulesEngine(IFaxServer rightFaxServer, OnBaseServer dmsServer, FaxConnectorServiceConfiguration configuration)
        {
            this._rightFaxServer = rightFaxServer;
            this._dmsServer = dmsServer;
            // The timer is created disabled and only begins firing when Start is called.
            this._workTimer = new Timer(new TimerCallback(this.executeRules), null, Timeout.Infinite, Timeout.Infinite);
            this._configuration = configuration;
            this._status.Action = RulesEngineAction.Idle;
        }
        /// <summary>
        /// Starts this rules engine to process faxes at the specified polling interval.
        /// </summary>
        public void Start()
        {
            RulesEngine._abort = false;
            // PollingInterval is in minutes, so 5 gives a period of 300000 ms; the first run
            // starts at once.
            this._workTimer.Change(0, 60000 * this.PollingInterval);
        }
        /// <summary>
        /// Stops this rules engine from processing faxes and aborts current processing.
        /// </summary>
        public void Stop()
        {
            this._workTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // The abort flag is static, so stopping any engine instance stops processing in every
            // instance.
            RulesEngine._abort = true;
        }
        /// <summary>
        /// Ends the timer of this engine and closes the connection of its fax server.
        /// </summary>
        public void Dispose()
        {
            this._workTimer.Dispose();
            this._rightFaxServer.Dispose();
        }
        /// <summary>
        /// Gets or sets the current activity of this rules engine.
        /// </summary>
        public string Activity
        {
            get { return _activity; }
            set
            {
                _activity = string.Format("[{0}]: {1}", DateTime.Now, value);
                // Throws when no handler is subscribed, because the event is raised without a null
                // check.
                this.ActivityChanged(_activity, new EventArgs());
            }
        }
        public bool AbortProcessing
        {
            get
            {
                return RulesEngine._abort;
            }
        }

        /// <summary>
        /// Executes all the rules of this engine's configuration.
        /// </summary>
        private void executeRules(object state)
        {
            bool timerLockTaken = false;
            DateTime dtSpanStart = DateTime.Now;
            List<IFax> faxesToDispose = null;
            try
            {
                // When a previous run still holds the lock, this tick is skipped instead of
                // queued.
                if ((timerLockTaken = Monitor.TryEnter(_timerLock)))
                {
                    Activity = "Beginning polling interval " + _status.PollCount + ".";

                    // The queue is filled during ExecuteRules through AddToPendingArchive, so it
                    // must be emptied first.
                    this._archiveQueue.Clear();
                    this._status.SinceLastPollFaxesArchived = 0;

                    this._status.Action = RulesEngineAction.ProcessingFaxes;
                    faxesToDispose = this._rightFaxServer.ExecuteRules(this);

                    if (!AbortProcessing && this._archiveQueue.Count > 0)
                    {
                        Activity = "Beginning Fax Archive.";
                        processPendingArchive();
                        Activity = "Fax Archive Complete.";
                    }
                    var timeDiff = DateTime.Now - dtSpanStart;

                    string endInterval = string.Format("Polling interval {0} complete.\n{1} faxes were imported.\nTotal time to complete polling (in minutes): {2}.", this._status.PollCount, this._status.SinceLastPollFaxesArchived, timeDiff.TotalMinutes);
                    Activity = endInterval;
                    Diagnostics.Log.WriteEntry(endInterval, System.Diagnostics.EventLogEntryType.Information, 0);
                    _status.PollCount++;
                }
            }
            catch (Exception ex)
            {
                string comDetails = string.Empty;
                COMException comEx = ex as COMException;
                if (comEx != null)
                {
                    comDetails = string.Format("COM Exception Details:\n ErrorCode:{0}", comEx.ErrorCode);
                }
                Diagnostics.Log.WriteEntry(string.Format("An exception was thrown during execution of the rules.\n\nException Information:\n{0}\n{1}", ex.ToString(), comDetails), System.Diagnostics.EventLogEntryType.Error, 24);
            }
            finally
            {
                // Every fax returned by the server is disposed, whether or not archiving ran or
                // succeeded.
                if(faxesToDispose != null)
                {
                    foreach (IFax fax in faxesToDispose)
                    {
                        try
                        {
                            fax.Dispose();
                        }
                        catch { }
                    }
                }

                if (timerLockTaken)
                {
                    // The status is reset only by the run that took the lock, so a skipped tick
                    // leaves it alone, and before the lock is released, so the next run's status
                    // is its own.
                    this._status.CurrentUserCount = 0;
                    this._status.Action = RulesEngineAction.Idle;
                    Monitor.Exit(_timerLock);
                }
            }
        }

        private void processPendingArchive()
        {
            this._status.Action = RulesEngineAction.ArchivingFaxes;

            List<IFax> failedArchiveList = new List<IFax>();

            int processed = 0;

            foreach (KeyValuePair<FaxRule.ArchivalSettings, List<IFax>> data in this._archiveQueue)
            {
                if (this.AbortProcessing) { break; }

                failedArchiveList.AddRange(this._dmsServer.ArchiveFaxes(this, data.Key, data.Value));
                processed += data.Value.Count;
            }
            // Example: 10 faxes queued and 2 returned as failed gives 8 archived.
            processed -= failedArchiveList.Count;

            this._status.SinceLastPollFaxesArchived = processed;
            this._status.TotalFaxesArchived += this._status.SinceLastPollFaxesArchived;

            this._archiveQueue.Clear();

            if (failedArchiveList.Count > 0)
            {
                StringBuilder idList = new StringBuilder();
                foreach (IFax fax in failedArchiveList)
                {
                    idList.AppendFormat("{0}, ", fax.Handle);
                }
                Diagnostics.Log.WriteEntry(string.Format("Could not archive the following faxes:\n{0}\nService will continute to attempt to archive these faxes until marked or removed from system.", idList.ToString()), System.Diagnostics.EventLogEntryType.Warning, 25);
            }
        }

        /// <summary>
        /// Adds a fax and its corresponding archive settings to the pending archive queue if the queue does not contain the archive settings already.
        /// </summary>
        /// <param name="archiveSettings">The archive settings to use for this archive.</param>
        /// <param name="faxList">The faxes to archive.</param>
        public void AddToPendingArchive(FaxRule.ArchivalSettings archiveSettings, List<IFax> faxList)
        {
            List<IFax> value = null;
            // Archive settings are keyed by reference, so two rules share a batch only when they
            // use the same settings object.
            if (this._archiveQueue.TryGetValue(archiveSettings, out value))
            {
                value.AddRange(faxList);
            }
            else
            {
                this._archiveQueue.Add(archiveSettings, faxList);
            }
        }
        /// <summary>
        /// Gets the value that contains the rules for this engine.
        /// </summary>
        public List<FaxRule> Rules
        {
            get { return this._configuration.Rules; }
        }
        /// <summary>
        /// Gets the polling interval of this rules engine, in minutes.
        /// </summary>
        public long PollingInterval
        {
            get { return this._configuration.PollingInterval; }
        }
        public FaxConnectorServiceConfiguration Configuration
        {
            get { return _configuration; }
        }
        /// <summary>
        /// Gets  the status object of this rules engine.
        /// </summary>
        public RulesEngineStatus Status
        {
            get { return this._status; }
        }
        private Timer _workTimer = null;
        private IFaxServer _rightFaxServer = null;
        private OnBaseServer _dmsServer = null;
        private FaxConnectorServiceConfiguration _configuration = null;

        private static bool _abort = false;

        private Dictionary<FaxRule.ArchivalSettings, List<IFax>> _archiveQueue = new Dictionary<FaxRule.ArchivalSettings, List<IFax>>();
        private string _activity = string.Empty;
        private RulesEngineStatus _status = new RulesEngineStatus();
        /// <summary>
        /// The lock is static, so polling runs never overlap across engine instances.
        /// </summary>
        private static Object _timerLock = new Object();
    }
}
