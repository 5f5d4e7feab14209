/*
 * Wraps one remote fax connector service, reached over a duplex net.tcp WCF channel, for a
 * configuration UI that binds to it through INotifyPropertyChanged. Connect opens the channel,
 * loads the service configuration, starts a keep-alive ping and computes whether the service
 * status is valid. Lookup lists such as document types, scan queues and fax users are fetched on
 * first read and cached until a connection test, import or discard clears them. The service calls
 * back into this object to report fax marking results and activity messages. Those callbacks,
 * together with the dirty flag, drive the PropertyChanged events that the UI sees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Diagnostics;
using Meldanix.Integrations.Fax;
using Meldanix.Integrations.Fax.Interfaces;


namespace FaxConnectorConfig
{
    /// <summary>
    /// This is the wrapper class for a service instance the app will connect to.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false)]
    public class FaxServiceMachine : INotifyPropertyChanged, IRemoteConfiguraitonCallback
    {
        /// <summary>
        /// Cached on first read of FaxProperties and reset by clearCache.
        /// </summary>
        private List<string> _faxProperties = null;
        /// <summary>
        /// This delegate is what we use to report completeion information from 
        /// server for the call to "Fax Reset"
        /// </summary>
        /// <param name="count"></param>
        public delegate void CallBackDelegate(int count);

        /// <summary>
        /// Holds only the completion delegate from the most recent MarkFaxes or MarkFaxesByHandles
        /// call, so FaxResetCompleted needs one of those calls to have run first.
        /// </summary>
        private FaxServiceMachine.CallBackDelegate _callBack = null;

        /// <summary>
        /// Outer key is a document type ID. Inner map is what the service returns for that type,
        /// keyed by keyword record ID.
        /// </summary>
        private Dictionary<long, Dictionary<long, OnBaseServerKeywordRecord>> _docTypeToKeywordRecordTypeMap =
            new Dictionary<long, Dictionary<long, OnBaseServerKeywordRecord>>();
        /// <summary>
        /// This is the wcf proxy class that communicates with the service
        /// </summary>
        private RemoteConfiguraitonClient _proxy;

        /// <summary>
        /// Working copy of the service settings. UI edits go here and reach the service only
        /// through SaveConfiguration.
        /// </summary>
        private FaxConnectorServiceConfiguration _configuration;

        /// <summary>
        /// True only when both the fax and DMS parts of the last known status are Valid.
        /// verifyServiceStatus sets it.
        /// </summary>
        private bool _isServiceStatusValid;
        /// <summary>
        /// Set when the local configuration differs from what the service has saved. The
        /// PropertyChanged handler uses it to mark Name.
        /// </summary>
        private bool _configDirty;

        /// <summary>
        /// Raw permission objects from the service, in service order and with no extra entry.
        /// </summary>
        private List<PermissionObject> _rightFaxUserMap = null;
        /// <summary>
        /// The same service call as the user map, but sorted by name with an "all" entry placed in
        /// front.
        /// </summary>
        private List<PermissionObject> _rightFaxUserList = null;


        /// <summary>
        /// This constructor creates the proxy that communicates with the service.
        /// </summary>
        /// <param name="hostName">the host name of the machine running the service</param>
        public FaxServiceMachine(string hostName)
        {

            // The host name is upper-cased once, and both the endpoint address and Name use that
            // form.
            _hostName = hostName.ToUpper();
            Name = _hostName;

            //Create the binding for the proxy
            NetTcpBinding binding = new NetTcpBinding();

            // Each service call may take up to two minutes before it fails.
            binding.SendTimeout = new TimeSpan(0, 2, 0);

            // Every size limit is raised to the maximum so large configurations, lists and fax XML
            // are not rejected by the default quotas.
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;


            //Create the address for the proxy
            EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://{0}:8008/FaxConfigurationSvc", _hostName));

            // Passing this object as the instance context lets the service call FaxResetCompleted
            // and SetActivity on it over the same channel.
            InstanceContext context = new InstanceContext(this);

            // The proxy is only built here; the channel opens later in Connect.
            var proxy = new RemoteConfiguraitonClient(context, binding, endpointAddress);

            /* Needed to be able to send multiple return objects from server */
            OperationDescriptionCollection operations = proxy.Endpoint.Contract.Operations;
            // Every operation in the contract gets the raised limit. WCF reads these behaviors
            // when the proxy opens, so this has to happen before Connect. Mono adds the behavior
            // only at Open, so there the operations keep the default limit.
            foreach (OperationDescription op in operations)
            {
                // Operations without a serializer behavior are skipped and keep the WCF default
                // graph limit.
                var serializerBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (serializerBehavior != null)
                    serializerBehavior.MaxItemsInObjectGraph = int.MaxValue;
            }  
            //Create the proxy
            this._proxy = proxy;

            // Subscribed after Name was first set, so the initial host name does not go through
            // the dirty check.
            PropertyChanged += new PropertyChangedEventHandler(FaxServiceMachine_PropertyChanged);
        }

        /// <summary>
        /// Keeps Name in step with the dirty flag. For example, host "FAX01" shows "FAX01" followed
        /// by the localized modified marker while edits are unsaved, and plain "FAX01" once they
        /// are saved or discarded.
        /// </summary>
        void FaxServiceMachine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FaxServiceMachine fsm = sender as FaxServiceMachine;
            // Reacts only to events raised by this same instance.
            if (fsm != null && fsm == this)
            {
                if (e.PropertyName == "IsConfigurationDirty") //was modified
                {
                    if (fsm.IsConfigurationDirty)
                    {
                        Name = _hostName + " " + Meldanix.Localization.Strings.GetString("STR_RF_MODIFIED");
                    }
                    else
                    {
                        Name = _hostName;
                    }
                }
            }
        }

        /// <summary>
        /// Connect to the service and load its configuration
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // Open must come before any proxy call. A failure here throws to the caller rather
            // than returning false.
            _proxy.Open();
            _configuration = _proxy.GetConfiguration();
            // The first ping comes 300000 ms (five minutes) after connecting and then repeats at
            // the same interval.
            _keepAliveTimer = new Timer(this.keepAlive, null, 300000, 300000); //every 5min.
            // Reads ServiceStatus, which fetches the status from the service if none is cached
            // yet, and sets IsServiceStatusValid from it.
            verifyServiceStatus();

            return true;
        }

        /// <summary>
        /// This method pings the server to keep the connection alive
        /// </summary>
        /// <param name="state"></param>
        private void keepAlive(object state)
        {
            // Runs on a thread-pool timer thread. A failed ping is swallowed because an exception
            // escaping a timer callback would end the process.
            try 
            { 
                _proxy.Ping();
            }
            catch {/*Do Nothing*/}
        }

        /// <summary>
        /// Disconnect from service.. Handles cleanup.
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            // Relies on Connect having created the timer. The timer is stopped before the channel
            // closes so no ping runs against a closed proxy.
            _keepAliveTimer.Dispose();
            _keepAliveTimer = null;
            _proxy.Close();

            return true;
        }


        /// <summary>
        /// Test the connections to DMS - this isn't just what has been configured
        /// but rather potential updated configuration from the UI.
        /// </summary>
        /// <returns></returns>
        public ServiceStatus TestConnections()
        {
            // Without a loaded configuration, the method returns an empty status and the service
            // is not contacted.
            ServiceStatus status = new ServiceStatus();
            if (_configuration != null)
            {
                status = TestConnections(
                    _configuration.OnBaseURL,
                    _configuration.OnBaseUserName,
                    _configuration.OnBasePassword,
                    _configuration.ServerName,
                    _configuration.RightFaxUserName,
                    _configuration.RightFaxPassword,
                    _configuration.UseNTAuthentication
                    );
            }
            return status;
        }

        /// <summary>
        /// Lets the UI test values it has not saved yet. The service checks the DMS and fax server
        /// credentials passed in and reports the result.
        /// </summary>
        public ServiceStatus TestConnections(string dmsURI, string dmsUserName, string dmsPassword,
                                        string rightFaxServerName, string rightFaxUserName,
                                        string rightFaxPassword, bool useNTAuthentication)
        {
            // Cached lists are dropped first, so the next reads fetch lists that match the
            // settings just tested.
            clearCache();

            return _proxy.TestConnections(dmsURI, dmsUserName, dmsPassword, rightFaxServerName,
                                          rightFaxUserName, rightFaxPassword, useNTAuthentication);
        }

        public string ExportConfiguration()
        {
            // The service turns the current local configuration, including unsaved edits, into the
            // exported text.
            return _proxy.ExportConfiguration(this.Configuration);
        }

        public FaxConnectorServiceConfiguration ImportConfiguration(string configurationXML)
        {
            // Cached lists are dropped because the imported settings may point at different
            // servers.
            clearCache();

            FaxConnectorServiceConfiguration faxConnectorServiceConfiguration = _proxy.ImportConfiguration(configurationXML);

            // A null result means the service could not parse the text. In that case the local
            // configuration is left unchanged.
            if (faxConnectorServiceConfiguration == null)
            {
                throw new Exception(Meldanix.Localization.Strings.GetString("STR_RF_COULD_NOT_PARSE_CONFIG"));
            }

            this.Configuration = faxConnectorServiceConfiguration;
            // The imported settings exist only locally until SaveConfiguration runs, so they are
            // marked dirty.
            this.IsConfigurationDirty = true;
            // Goes through the ServiceStatus setter, so IsServiceStatusValid is recomputed and
            // listeners are told.
            this.ServiceStatus = this.GetServiceStatus();

            return faxConnectorServiceConfiguration;
        }


        private List<OnBaseServerDocumentType> _docTypeList = null;
        public List<OnBaseServerDocumentType> DocumentTypes
        {
            get
            {
                if (_docTypeList == null)
                {
                    // A null result stays uncached, so the next read asks the service again.
                    _docTypeList = _proxy.GetDocumentTypes();
                }

                return _docTypeList;
            }
        }

        private Dictionary<long, List<OnBaseServerDocumentType>> _scanQueueToDocTypeMap = new Dictionary<long,List<OnBaseServerDocumentType>>();
        /// <summary>
        /// Results are cached per scan queue. The list returned is the cached instance, so changes
        /// made by the caller also change the cache.
        /// </summary>
        public List<OnBaseServerDocumentType> GetDocumentTypesForScanQueue(long scanQueueID)
        {
            List<OnBaseServerDocumentType> docTypes = null;

            if (!_scanQueueToDocTypeMap.TryGetValue(scanQueueID, out docTypes))
            {
                docTypes = _proxy.GetDocumentTypesForScanQueue(scanQueueID);
                if (docTypes != null)
                {
                    // An entry with ID 0 stands for "unindexed" and always sits first.
                    // GetKeywordRecordMapForDocumentType returns null for this ID without calling
                    // the service.
                    OnBaseServerDocumentType unindexed = new OnBaseServerDocumentType();
                    unindexed.ID = 0;
                    unindexed.Name = Meldanix.Localization.Strings.GetString("STR_RF_UNINDEXED_DOCUMENT_TYPE");
                    docTypes.Insert(0, unindexed);
                    // Only non-null results are cached, so a null from the service is requested
                    // again on the next call.
                    _scanQueueToDocTypeMap.Add(scanQueueID, docTypes);
                }
            }

            return docTypes;
        }

        private List<OnBaseServerScanQueue> _scanQueueList = null;
        public List<OnBaseServerScanQueue> ScanQueues
        {
            get
            {
                if (_scanQueueList == null)
                {
                    _scanQueueList = _proxy.GetScanQueues();
                    if (_scanQueueList != null)
                    {
                        // The "none" entry keeps its default field values and goes in front so the
                        // UI can offer no scan queue.
                        OnBaseServerScanQueue none = new OnBaseServerScanQueue();
                        none.Name = Meldanix.Localization.Strings.GetString("STR_RF_NONE_ITEM");
                        _scanQueueList.Insert(0, none);
                    }
                }
                return _scanQueueList;
            }
        }

        public List<string> FaxProperties
        {
            get
            {
                // Each FaxServiceMachine keeps its own machine's fax properties.
                if (_faxProperties == null)
                {
                    _faxProperties = this._proxy.GetFaxProperties();
                }
                return _faxProperties;
            }
        }
        private FaxServerType _faxServerType = FaxServerType.Unknown;
        public FaxServerType FaxServerType
        {
            get
            {
                // Unknown doubles as the "not fetched" marker. clearCache does not reset this
                // field, so once a known type is read it stays for the life of the object.
                if (_faxServerType == FaxServerType.Unknown)
                {
                    _faxServerType = this._proxy.GetFaxServerType();
                }
                return _faxServerType;
            }
        }
        public List<PermissionObject> FaxUserMap
        {
            get
            {
                if (_rightFaxUserMap == null)
                {
                    _rightFaxUserMap = _proxy.GetPermissionObjects();
                }
                return _rightFaxUserMap;
            }
        }
        public List<PermissionObject> FaxUserList
        {
            get
            {
                if (this._rightFaxUserList == null)
                {
                    // Fetched separately from FaxUserMap, so the two lists are distinct results
                    // from the service.
                    this._rightFaxUserList = _proxy.GetPermissionObjects();
                    if (this._rightFaxUserList != null)
                    { 
                        /*Sort them by Name*/
                        this._rightFaxUserList.Sort(new Comparison<PermissionObject>((x, y) => { return x.Name.CompareTo(y.Name); }));
                        // Inserted after sorting so the "all" entry stays first whatever the names
                        // are.
                        this._rightFaxUserList.Insert(0, new PermissionObject{Name = Meldanix.Localization.Strings.GetString("STR_RF_ALL")});
                    }
                }
                return this._rightFaxUserList;
            }
        }

        /// <summary>
        /// Returns all keyword records mapped to their unique ID 
        /// within a document type. Results are cached per document type.
        /// </summary>
        /// <param name="docTypeID">the document type</param>
        public Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord> GetKeywordRecordMapForDocumentType(long docTypeID)
        {
            Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord> keywordRecordMap = null;

            // ID 0 is the unindexed entry, which has no keyword records, so null is returned for
            // it.
            if (docTypeID != 0)
            {
                if (!_docTypeToKeywordRecordTypeMap.TryGetValue(docTypeID, out keywordRecordMap))
                {
                    keywordRecordMap = _proxy.GetKeywordRecordMapForDocumentType(docTypeID);
                    // Whatever the service returns, including null, is cached, so each document
                    // type is requested at most once until clearCache runs.
                    _docTypeToKeywordRecordTypeMap.Add(docTypeID, keywordRecordMap);
                }
            }
            return keywordRecordMap;
        }

        /// <summary>
        /// This call just passes a call to the server to retrieve the current status.
        /// </summary>
        /// <returns></returns>
        public ServiceStatus GetServiceStatus()
        {
            // Returns the live status without updating the cached ServiceStatus or
            // IsServiceStatusValid.
            return _proxy.GetServiceStatus();
        }

        private ServiceStatus _serviceStatus = null;
        public ServiceStatus ServiceStatus
        {
            get
            {
                if(_serviceStatus == null)
                {
                    // The field is assigned before verifyServiceStatus runs. verifyServiceStatus
                    // reads this getter again, and the non-null field stops it from fetching a
                    // second time or recursing.
                    _serviceStatus = GetServiceStatus();
                    verifyServiceStatus();
                }
                return _serviceStatus;
            }
            set
            {
                // Assigning null makes verifyServiceStatus fetch a fresh status from the service
                // through the getter.
                _serviceStatus = value;
                verifyServiceStatus();
                this.RaisePropertyChanged("ServiceStatus");
            }
        }
        /// <summary>
        /// Static, so one lock covers the activity queues of every instance.
        /// </summary>
        private static object _synchObject = new object();
        private Queue<string> _activityQueue = new Queue<string>();
        /// <summary>
        /// Each read removes one message, and an empty queue gives an empty string. If messages
        /// remain, the getter raises Activity again so a bound reader comes back for the next one.
        /// For example, with "a" and "b" queued, the first read returns "a" and raises the event,
        /// and the second returns "b" without raising.
        /// </summary>
        public string Activity
        {
            get
            {
                string detail = string.Empty;
                lock(_synchObject)
                {
                    if(_activityQueue.Count > 0)
                    {
                        detail = _activityQueue.Dequeue();
                        if (_activityQueue.Count > 0)
                        {
                            this.RaisePropertyChanged("Activity");
                        }
                    }
                }
                return detail;
            }
        }

        /// <summary>
        /// This property returns the amount of time that has elapsed while
        /// fax has been running. The return value is the total number of minutes
        /// since the fax windows service was started.
        /// </summary>
        public Int64 Uptime
        {
            get
            {
                // The service value is used as a tick count. For example, 36,000,000,000 ticks is
                // one hour, which gives 60.
                TimeSpan timeSpan = new TimeSpan(_proxy.GetUptime());
                // The cast drops the fraction, so 90.9 minutes reports as 90.
                Int64 minutes = (Int64)timeSpan.TotalMinutes;
                return minutes;
            }
        }

        /// <summary>
        /// This method will pull XML from a fax using the handle.
        /// </summary>
        /// <param name="faxHandle">The unique handle of the fax</param>
        public string GetFaxXML(object faxHandle)
        {
            return _proxy.GetFaxXML(faxHandle);
        }


        public void MarkFaxes(bool markFax, PermissionObject permissionObject, DateTime startDate, DateTime endDate, FaxServiceMachine.CallBackDelegate completed)
        {
            // The delegate is stored before the request is sent so that a FaxResetCompleted
            // callback arriving during the call finds it.
            _callBack = completed;

            _proxy.MarkFaxes(markFax, permissionObject, startDate, endDate);
        }

        public void MarkFaxesByHandles(bool markFax, List<object> faxHandles, FaxServiceMachine.CallBackDelegate completed)
        {
            _callBack = completed;

            _proxy.MarkFaxesByHandles(markFax, faxHandles);
        }

        /// <summary>
        /// Drops every cached lookup so the next reads go back to the service. The configuration,
        /// status and fax server type are left as they are.
        /// </summary>
        private void clearCache()
        {
            _docTypeList = null;
            _scanQueueList = null;
            _rightFaxUserMap = null;
            _rightFaxUserList = null;
            _faxProperties = null;
            _scanQueueToDocTypeMap.Clear();
            _docTypeToKeywordRecordTypeMap.Clear();
        }
        public RulesEngineStatus GetRulesEngineStatus()
        {
            return _proxy.GetRulesEngineStatus();
        }

        public FaxConnectorServiceConfiguration Configuration 
        {
            get
            {
                return _configuration;
            }
            set
            {
                _configuration = value;
                this.RaisePropertyChanged("Configuration");
            }
        }

        public bool IsConfigurationDirty
        {
            get
            {
                return _configDirty;
            }
            set
            {
                _configDirty = value;
                this.RaisePropertyChanged("IsConfigurationDirty");
            }
        }

        public bool Run()
        {
            return _proxy.RunService();
        }
        public bool Pause()
        {
            return _proxy.PauseService();
        }
        public void DiscardConfiguration()
        {
            clearCache();
            // The order matters: caches are cleared, then the saved configuration is reloaded,
            // then the status is refreshed. Clearing the dirty flag last restores the plain host
            // name in Name.
            Configuration = _proxy.GetConfiguration();
            ServiceStatus = GetServiceStatus();
            IsConfigurationDirty = false;
        }
        public bool SaveConfiguration()
        {
            // If the save fails, the dirty flag and the cached status stay as they were.
            bool success = _proxy.SaveConfiguration(_configuration);
            if (success)
            { 
                IsConfigurationDirty = false;
                ServiceStatus = GetServiceStatus();
            }
            return success;
        }

        private string _name = string.Empty;
        private string _hostName = string.Empty;
        private System.Threading.Timer _keepAliveTimer = null;
        public string Name
        {
            set
            { 
                _name = value;
                RaisePropertyChanged("Name");
            }
            get 
            { 
                return _name; 
            }
        }
        /// <summary>
        /// Gives the bare host name, without the modified marker that Name can carry.
        /// </summary>
        public override string ToString() { return _hostName; } 
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            // Once the constructor has run, this instance's own handler is always subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        
        #region IRemoteConfiguraitonCallback Members

        /// <summary>
        /// Called by the service over the callback channel. Because the callback behavior does not
        /// use the synchronization context, it runs on a WCF thread rather than the UI thread.
        /// </summary>
        public void FaxResetCompleted(int numberOfFaxesMarked)
        {
            _callBack(numberOfFaxesMarked);
        }

        #endregion

        #region IRemoteConfiguraitonCallback Members


        public void SetActivity(string activityDetail)
        {
            lock(_synchObject)
            {
                // Each message raises its own Activity event. The event is raised while the lock
                // is still held, and a handler that reads Activity on the same thread can take the
                // lock again because Monitor locks are reentrant.
                _activityQueue.Enqueue(activityDetail);
                this.RaisePropertyChanged("Activity");
            }
        }
        #endregion

        public IEnumerable<EventLogEntry> GetEventLog()
        {
            return _proxy.GetEventLog();
        }

        public bool IsServiceStatusValid
        {
            get
            {
                return _isServiceStatusValid;
            }
            set
            {
                _isServiceStatusValid = value;
                this.RaisePropertyChanged("IsServiceStatusValid");
            }
        }

        private void verifyServiceStatus()
        {
            ServiceStatus status = this.ServiceStatus;
            // Both the fax server and the DMS must report Valid. If either has any other value,
            // the status counts as invalid.
            if ((status.FaxStatus != ServerStatus.Valid) || (status.DMSStatus != ServerStatus.Valid))
            {
                this.IsServiceStatusValid = false;
            }
            else
            {
                this.IsServiceStatusValid = true;
            }
        }
    }

    
}
