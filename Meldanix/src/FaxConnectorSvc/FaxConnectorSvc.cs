/*
 * Runs a Windows service that also serves itself as a single-instance WCF configuration endpoint
 * over net.tcp. Through that endpoint a remote client reads, tests, saves and imports the
 * configuration, browses DMS and fax server metadata, and pauses or continues processing. OnStart
 * loads the fax adapter factory by reflection, reads the local configuration and opens the host.
 * It then hands the slower server setup to a one-shot timer, which either starts the rules engine
 * or pauses the service. The fax and DMS server fields serve the remote calls and are swapped
 * whenever a call brings other settings, while the rules engine holds its own pair of server
 * objects. Connected client channels are kept in a static set so rules engine activity can be
 * broadcast to every callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using Meldanix.Integrations.Fax.Interfaces;
using Meldanix.Integrations.Fax;

namespace FaxConnectorSvc
{
    /// <summary>
    /// Single instance mode is what lets the ServiceHost be built around this already-created
    /// object. Reentrant mode lets an operation call back to its client, as MarkFaxes does in its
    /// finally block, while the single instance is still busy with that call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class FaxConnectorSvc : ServiceBase, IRemoteConfiguraiton
    {
        /// <summary>
        /// Fax server used by the remote calls. GetConfiguration, TestConnections,
        /// ImportConfiguration and initializeServiceObjects each dispose it and put a new one in
        /// its place.
        /// </summary>
        private IFaxServer _faxServer = null;
        /// <summary>
        /// Static CreateFaxServer method found in the adapter assembly during OnStart. Every fax
        /// server object is built by invoking it with a configuration and a null target, so it must
        /// be set before any of those calls run.
        /// </summary>
        private MethodInfo _factoryMethod = null;
        /// <summary>
        /// DMS server used by the remote metadata calls; it is swapped by the same methods that
        /// swap _faxServer.
        /// </summary>
        private OnBaseServer _dmsServer = null;
        /// <summary>
        /// Null until initializeServiceObjects runs against a configuration that is not new.
        /// OnContinue checks it to tell a set-up service from one that never finished setup.
        /// </summary>
        private RulesEngine _rulesEngine = null;
        /// <summary>
        /// Null when the stored configuration string could not be parsed. initializeServiceObjects
        /// then throws on its IsNew check, reports failure, and the service stays paused.
        /// </summary>
        private FaxConnectorServiceConfiguration _configuration = null;
        private ServiceHost _serviceHost = null;
        /// <summary>
        /// One-shot timer that runs serviceLoaded after start; OnContinue rearms it to retry setup.
        /// </summary>
        private System.Threading.Timer _serviceStartedTimer = null;
        /// <summary>
        /// Decides in serviceLoaded whether processing starts. It only becomes true by copying
        /// ProcessOnStart after a successful setup.
        /// </summary>
        private bool _processOnStart = false;
        /// <summary>
        /// Set when the object is constructed rather than in OnStart, so GetUptime counts from
        /// construction.
        /// </summary>
        private DateTime _startTime = DateTime.Now;

        /// <summary>
        /// Controller for this same service. Its pause and continue requests go to the service
        /// control manager and come back in through OnPause and OnContinue.
        /// </summary>
        private ServiceController _sc = null;
        /// <summary>
        /// Last known server and service status returned to clients. TestConnections and
        /// ImportConfiguration replace it with a fresh instance.
        /// </summary>
        private ServiceStatus _serviceStatus = new ServiceStatus();
        private IContainer components = null;

        #region WCF Callback Tracking
        /// <summary>
        /// Shared by every channel of the host and guarded by locking on the set itself. A sender
        /// that is not an IClientCallback is stored as null, which the HashSet accepts once and
        /// ActivityChanged skips.
        /// </summary>
        static HashSet<IClientCallback> _callBackSet = new HashSet<IClientCallback>();
        /// <summary>
        /// Channel initializer that adds each incoming client channel to _callBackSet when it opens
        /// and removes it when it ends.
        /// </summary>
        public class WCFEventHook : IChannelInitializer
        {
            /// <summary>
            /// Runs once per new channel. Faulted shares the Closed handler, so a broken connection
            /// leaves the set just as a clean close does.
            /// </summary>
            public void Initialize(IClientChannel channel)
            {
                channel.Opened += new EventHandler(channel_Opened);
                channel.Closed += new EventHandler(channel_Closed);
                channel.Faulted += new EventHandler(channel_Closed);
            }

            void channel_Closed(object sender, EventArgs e)
            {
                IClientCallback callback = sender as IClientCallback;
                lock (_callBackSet)
                {
                    _callBackSet.Remove(callback);
                }
            }

            void channel_Opened(object sender, EventArgs e)
            {
                IClientCallback callback = sender as IClientCallback;
                lock (_callBackSet)
                {
                    _callBackSet.Add(callback);
                }
            }

        }

        #region Channel Tracker

        /// <summary>
        /// Endpoint behavior that adds a WCFEventHook to the endpoint's channel dispatcher so every
        /// channel accepted there is tracked; the other interface members need no work.
        /// </summary>
        class ClientTrackerEndpointBehavior : IEndpointBehavior
        {
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
                endpointDispatcher.ChannelDispatcher.ChannelInitializers.Add(new WCFEventHook());
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }

        #endregion

        #endregion

        #region ServiceBase

        /// <summary>
        /// ServiceName and the event log name must equal SERVICENAME and LOGNAME in
        /// WindowsServiceInstaller, which registers that log and source.
        /// </summary>
        public FaxConnectorSvc()
        {
            this.ServiceName = "Meldanix Fax Connector Service";
            this.EventLog.Log = "Meldanix Fax Connector";
            // The integration library's diagnostics share this service's event log object, so its
            // entries land in the same log.
            Meldanix.Integrations.Fax.Diagnostics.EventLog = this.EventLog;

            this.EventLog.Source = this.ServiceName;
            // Pausing is enabled because the service pauses itself when setup fails or
            // ProcessOnStart is off, and clients drive it through PauseService and RunService.
            CanPauseAndContinue = true;
            InitializeComponent();
            _sc = new ServiceController(this.ServiceName);
        }

        /// <summary>
        /// Failures to load the adapter are rethrown, so the service fails to start. Configuration
        /// failures are only logged and leave _configuration null.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Assembly adapterAssembly = Assembly.Load("Meldanix.Integrations.Fax.Adapter");
                // GetType is asked to throw when the type is missing and to ignore case. GetMethod
                // returns null when there is no public CreateFaxServer, so that case is turned
                // into an exception too.
                Type factory = adapterAssembly.GetType("Meldanix.Integrations.Fax.Adapter.Factory", true, true);
                _factoryMethod = factory.GetMethod("CreateFaxServer");
                if(_factoryMethod == null)
                {
                    throw new Exception();
                }
            }
            catch
            {
                // Any failure in the loading steps, including the null method, is reported with
                // this one message.
                throw new Exception("Failed to load required Meldanix.Integrations.Fax.Adapter.dll assembly.");
            }
            
     
            // The result is not checked here; a null configuration is dealt with later through
            // serviceLoaded and OnContinue.
            loadConfiguration();

            // The host opens before any server is contacted, so a client can connect and correct a
            // bad configuration while the service sits paused.
            startWCFServiceHost();

            // A due time of 2000 ms with an infinite period fires serviceLoaded once on a
            // thread-pool thread. OnStart therefore returns to the service control manager without
            // waiting on server connections.
            _serviceStartedTimer = new System.Threading.Timer(serviceLoaded, null, 2000, Timeout.Infinite);
        }


        /// <summary>
        /// After a successful setup, copies ProcessOnStart from the configuration. A failed setup
        /// leaves _processOnStart false, since it starts false and OnContinue clears it before
        /// rearming the timer, so the service then pauses.
        /// </summary>
        private void serviceLoaded(object state)
        {
            if (initializeServiceObjects() == true)
            {
                _processOnStart = _configuration.ProcessOnStart;
            }

            if (_processOnStart)
            {
                this.StartProcessing();
            }
            else
            {
                // The request goes through the service control manager, which calls OnPause. This
                // is how a service that cannot or should not process yet ends up paused.
                _sc.Pause();
            }
        }

        /// <summary>
        /// Builds a net.tcp endpoint on a fixed port for the IRemoteConfiguraiton contract,
        /// implemented by this instance, and opens it. Failures are logged and rethrown so that
        /// OnStart fails.
        /// </summary>
        private void startWCFServiceHost()
        {
            try
            {
                Uri baseAddress = new Uri("net.tcp://localhost:8008/FaxConfigurationSvc");
                _serviceHost = new ServiceHost(this, new Uri[] { baseAddress });
                NetTcpBinding binding = new NetTcpBinding();
                // Raising the string and message quotas to Int32.MaxValue lets large configuration
                // XML, fax XML and metadata lists pass in a single message without quota faults.
                binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                binding.MaxReceivedMessageSize = Int32.MaxValue;

                // The empty relative address puts the endpoint at the base address itself.
                ServiceEndpoint endPoint = _serviceHost.AddServiceEndpoint(typeof(IRemoteConfiguraiton), binding, "");
                endPoint.Behaviors.Add(new ClientTrackerEndpointBehavior());

                // Every operation's serializer gets an unlimited object count, so large graphs
                // such as keyword maps can be returned.
                var operations = endPoint.Contract.Operations;
                foreach (var operation in operations)
                {
                    var serializerBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    if (serializerBehavior != null)
                        serializerBehavior.MaxItemsInObjectGraph = int.MaxValue;
                }
                _serviceHost.Open();
            }
            catch (Exception ex)
            {
                Diagnostics.Log.WriteEntry("FaxConnector Service failed to start WCF ServiceHost.", EventLogEntryType.Error, 9);
                throw ex;
            }
        }

        /// <summary>
        /// Reached both from outside and from the service's own _sc.Pause calls. It only asks the
        /// rules engine to stop and does not wait for it to become idle.
        /// </summary>
        protected override void OnPause()
        {
            StopProcessing();
        }

        protected override void OnContinue()
        {
            // Both objects exist only after a successful initializeServiceObjects on a saved
            // configuration, so processing can resume directly.
            if (_configuration != null && _rulesEngine != null)
            {
              StartProcessing();
            }
            else
            {            
                // Clearing the flag and rearming the timer for one second reruns serviceLoaded. If
                // setup now succeeds, ProcessOnStart decides whether to start; otherwise the
                // service pauses itself again.
                _processOnStart = false;
                _serviceStartedTimer.Change(1000, Timeout.Infinite);                
                if (_configuration == null)
                {
                    Diagnostics.Log.WriteEntry("Configuration is missing or invalid. Pausing Service.", EventLogEntryType.Warning, 10);
                }
                else
                {
                    Diagnostics.Log.WriteEntry("Configuration is invalid. Verify configuration credentials and that the DMS and Fax server are running. Pausing Service.", EventLogEntryType.Warning, 11);
                }
            }

        }
        /// <summary>
        /// Stops the rules engine and spins, pumping messages, until it reports Idle. Only then are
        /// the fax server disposed and the WCF host closed. The loop has no timeout, so stopping
        /// lasts as long as the engine stays busy.
        /// </summary>
        protected override void OnStop()
        {
            if (_rulesEngine != null)
            {
                _rulesEngine.Stop();
                while (_rulesEngine.Status.Action != RulesEngineAction.Idle)
                {
                    Application.DoEvents();
                }
            }
            if (_faxServer != null)
            {
                _faxServer.Dispose();
            }
            if (_serviceHost != null)
            {
                _serviceHost.Close();
            }



        }
        /// <summary>
        /// Parses the stored configuration string into _configuration. On any exception it logs the
        /// error, sets the field to null and returns false.
        /// </summary>
        private bool loadConfiguration()
        {
            bool retVal = false;
            try
            {
                _configuration = new FaxConnectorServiceConfiguration(LocalConfiguration.Configuration);
                retVal = true;
            }
            catch (Exception ex)
            {
                Diagnostics.Log.WriteEntry(String.Format("FaxConnector Service failed to load configuration.\nMessage:\n{0}\nInner Exception:'{1}'\nStack Trace:\n{2}", ex.Message, ex.InnerException, ex.StackTrace), EventLogEntryType.Error, 12);
                _configuration = null;
            }
            return retVal;
        }

        /// <summary>
        /// Returns true without creating anything while the configuration is still new, which
        /// leaves StartProcessing with no engine to start. A null _configuration throws on IsNew
        /// and is reported as false.
        /// </summary>
        private bool initializeServiceObjects()
        {
            bool retVal = true;
            try
            {
                if (_configuration.IsNew == false)
                {
                    // Two DMS servers and two fax servers are built. One pair serves the remote
                    // calls; the other pair goes to the new rules engine, so the engine never
                    // shares instances with those calls.
                    _dmsServer = new OnBaseServer(_configuration);
                    OnBaseServer dmsServerRulesEngine = new OnBaseServer(_configuration);
                    IFaxServer faxServerRulesEngine = (IFaxServer)_factoryMethod.Invoke(null, new object[] { _configuration }); 
                    // The old fax server is disposed just before its replacement is created.
                    disposeFaxServer();
                    _faxServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { _configuration });
                    // Ping results are stored in the shared status so GetServiceStatus can report
                    // them, even though setup continues when a server is down.
                    _serviceStatus.DMSStatus = _dmsServer.Ping();
                    _serviceStatus.FaxStatus = _faxServer.Ping();
                    // The old engine is unhooked before disposal so its events no longer reach
                    // clients.
                    if (_rulesEngine != null)
                    {
                        _rulesEngine.ActivityChanged -= ActivityChanged;
                        _rulesEngine.Dispose();
                    }
                    _rulesEngine = new RulesEngine(faxServerRulesEngine, dmsServerRulesEngine, _configuration);
                    _rulesEngine.ActivityChanged += ActivityChanged;

                    // Unreachable servers are logged but do not make the method return false. The
                    // engine is still built and the caller still applies ProcessOnStart.
                    if (_serviceStatus.DMSStatus != ServerStatus.Valid || _serviceStatus.FaxStatus != ServerStatus.Valid)
                    {
                        string connectionErrors = string.Empty;
                        // With both servers down the message holds two lines, the fax line first
                        // and then the DMS line.
                        if (_serviceStatus.FaxStatus != ServerStatus.Valid)
                        {
                            connectionErrors += "Failed to connect to Fax Server\n";
                        }
                        if (_serviceStatus.DMSStatus != ServerStatus.Valid)
                        {
                            connectionErrors += "Failed to connect to DMS Server\n";
                        }
                        Diagnostics.Log.WriteEntry(String.Format("FaxConnector Service failed to initialize service objects.\n{0}\nVerify Server Configuration Settings.", connectionErrors), EventLogEntryType.Error, 13);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with its inner exception and stack and reported as
                // false, including failures wrapped by the reflective factory call.
                Diagnostics.Log.WriteEntry(String.Format("FaxConnector Service failed to initialize service objects.\nMessage:\n{0}\nInner Exception:'{1}'\nStack Trace:\n{2}", ex.Message, ex.InnerException, ex.StackTrace), EventLogEntryType.Error, 14);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Closes the connection of the fax server that is about to be replaced.
        /// </summary>
        private void disposeFaxServer()
        {
            if (_faxServer != null)
            {
                _faxServer.Dispose();
            }
        }
        #endregion

        /// <summary>
        ///  Gets the <see cref="FaxConnectorServiceConfiguration"/> currently used by the service.
        /// </summary>
        /// <returns><see cref="FaxConnectorServiceConfiguration"/></returns>
        public FaxConnectorServiceConfiguration GetConfiguration()
        {
            try
            {
                // refresh the DMS and Fax servers with the current configuration
                // we have to do this because the configuration could have been 
                // modified from the remote client (configuration control)
                if (_rulesEngine != null)
                {
                    _dmsServer = new OnBaseServer(_rulesEngine.Configuration);
                    disposeFaxServer();
                    _faxServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { _rulesEngine.Configuration });
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetConfiguration() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }

            // The configuration is returned whether or not the refresh above succeeded. Without a
            // rules engine no refresh takes place.
            return _configuration;
        }
        /// <summary>
        /// Used for testing servers. This should be called to verify that the 
        /// connections are valid before saving the configuration.
        /// </summary>
        /// <param name="dmsURI">The DMS URI web api endpoint</param>
        /// <param name="dmsUserName">The DMS user name to login with</param>
        /// <param name="dmsPassword">The DMS password to login with</param>
        /// <param name="rightFaxServerName">The Fax Server Name to connect to</param>
        /// <param name="rightFaxUserName">Fax user name to connect with (this may not be used depending on Fax Server type)</param>
        /// <param name="rightFaxPassword">The password to use when connecting with (this may not be used depending on Fax Server type)</param>
        /// <param name="useNTAuthentication">Not used.</param>
        /// <returns><see cref="ServiceStatus"/></returns>
        public ServiceStatus TestConnections(string dmsURI, string dmsUserName, string dmsPassword, string rightFaxServerName, string rightFaxUserName, string rightFaxPassword, bool useNTAuthentication)
        {
            // A fresh status object replaces the shared one. Fields not reached before an
            // exception keep their defaults, both in what is returned and in later
            // GetServiceStatus calls.
            _serviceStatus = new ServiceStatus();
            try
            {
                _serviceStatus.Status = _sc.Status;
                // The tested servers replace the fields used by the metadata calls, so
                // GetDocumentTypes and similar calls afterwards query these servers rather than
                // the saved configuration.
                _dmsServer = new OnBaseServer(dmsURI, dmsUserName, dmsPassword);
                // Only the fax server name and credentials are filled in; every other setting
                // keeps the configuration's default.
                FaxConnectorServiceConfiguration faxConfig = new FaxConnectorServiceConfiguration()
                {
                    ServerName = rightFaxServerName,
                    RightFaxUserName = rightFaxUserName,
                    RightFaxPassword = rightFaxPassword,
                };
                disposeFaxServer();
                _faxServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { faxConfig });
                _serviceStatus.FaxStatus = _faxServer.Ping();
                _serviceStatus.DMSStatus = _dmsServer.Ping();
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("TestConnections() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return _serviceStatus;
        }

        /// <summary>
        /// This saves the service configuration to disk.
        /// </summary>
        /// <param name="config"><see cref="FaxConnectorServiceConfiguration"/></param>
        /// <returns>True if successfully saved</returns>
        public bool SaveConfiguration(FaxConnectorServiceConfiguration config)
        {
            // Pauses a running service and waits for the rules engine to go idle. It then writes
            // the XML to disk, reparses it as the live configuration, rebuilds the servers and
            // engine, and continues only if the service had been running.
            bool retVal = false;
            bool bWasRunning = false;
            try
            {
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Running)
                {
                    // The pause goes through the service control manager and arrives in OnPause,
                    // which asks the engine to stop.
                    _sc.Pause();
                    bWasRunning = true;
                }

                // wait for the rules engine to stop.
                if(_rulesEngine != null)
                {
                    // Waits with no timeout, pumping messages, until the engine reports Idle.
                    while (_rulesEngine.Status.Action != RulesEngineAction.Idle)
                    {
                        Application.DoEvents();
                    }
                }

                // The saved string is what loadConfiguration parses next, so the live
                // configuration is the round-tripped XML rather than the object passed in.
                LocalConfiguration.Configuration = config.SaveToXML();
                LocalConfiguration.Save();
                Diagnostics.Log.WriteEntry("Configuration Saved.", EventLogEntryType.Information, 15);
                // True is returned once the new configuration parses, even if
                // initializeServiceObjects then fails. If parsing fails, a service that was
                // running stays paused.
                if (loadConfiguration())
                {
                    retVal = true;
                    initializeServiceObjects();
                    if(bWasRunning == true)
                    {
                        _sc.Continue();
                    }                    
                }

            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to Save Configuration:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 16);
            }
            return retVal;
        }
        /// <summary>
        /// This returns an xml document to the client of the configuration being tested
        /// without touching the existing configuration
        /// </summary>
        /// <param name="configToExport"><see cref="FaxConnectorServiceConfiguration"/></param>
        /// <returns></returns>
        public string ExportConfiguration(FaxConnectorServiceConfiguration configToExport)
        {
            // Null input yields an empty string. Nothing in the service's state is read or
            // changed.
            string retVal = string.Empty;
            try
            {
                if (configToExport != null)
                {
                    retVal = configToExport.SaveToXML();
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("ExportConfiguration() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }
        /// <summary>
        /// Imports a configuration obtain by <see cref="ExportConfiguration"/> and returns a  <see cref="FaxConnectorServiceConfiguration"/>
        /// to the client.
        /// </summary>
        /// <param name="configXML">The configuration xml to import</param>
        /// <returns><see cref="FaxConnectorServiceConfiguration"/></returns>
        public FaxConnectorServiceConfiguration ImportConfiguration(string configXML)
        {
            FaxConnectorServiceConfiguration retVal = null;
            try
            {
                // Parsing comes first and sets the return value. A later server failure still
                // returns the parsed configuration, while a parse failure returns null.
                retVal = new FaxConnectorServiceConfiguration(configXML);
                // it is already an xml doc
                _serviceStatus = new ServiceStatus();
                // As in TestConnections, the servers used by the metadata calls are replaced with
                // ones built from the imported settings. Nothing is saved and the rules engine is
                // left alone.
                _dmsServer = new OnBaseServer(retVal);
                disposeFaxServer();
                _faxServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { retVal });
                _serviceStatus.DMSStatus = _dmsServer.Ping();
                _serviceStatus.FaxStatus = _faxServer.Ping();
                _serviceStatus.Status = _sc.Status;
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("ImportConfiguration() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 17);
            }
            return retVal;
        }
        /// <summary>
        /// Returns a List of <see cref="OnBaseServer.DocumentType"/> available
        /// from the DMS server.
        /// </summary>
        /// <returns>A List<OnBaseServer.DocumentType></returns>
        public List<OnBaseServer.DocumentType> GetDocumentTypes()
        {
            // Null both when no DMS server exists and when the call fails.
            List<OnBaseServer.DocumentType> retVal = null;
            try
            {
                if (_dmsServer != null)
                {
                    retVal = _dmsServer.DocumentTypes;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetDocumentTypes() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }

        /// <summary>
        /// Returns a List of <see cref="OnBaseServer.DocumentType"/> available
        /// from the DMS server for a given scanQueueID.
        /// </summary>
        /// <returns>A List<OnBaseServer.DocumentType></returns>
        public List<OnBaseServer.DocumentType> GetDocumentTypesForScanQueue(long scanQueueID)
        {
            // Null when no DMS server exists or the lookup for this queue fails.
            List<OnBaseServer.DocumentType> retVal = null;
            try
            {
                if (_dmsServer != null)
                {
                    retVal = _dmsServer.GetDocumentTypesForScanQueue(scanQueueID);
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetDocumentTypesForScanQueue() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }
        /// <summary>
        /// Returns a HashSet of <see cref="PermissionObject"/> that are available from the
        /// Fax server.
        /// </summary>
        /// <returns>A HashSet of (PermissionObject</returns>
        public HashSet<PermissionObject> GetPermissionObjects()
        {
            // Starts as an empty set, so a missing fax server or a failure returns an empty set
            // rather than null, unlike the DMS list calls.
            HashSet<PermissionObject> retVal = new HashSet<PermissionObject>();
            try
            {
                if (_faxServer != null)
                {
                    retVal =  _faxServer.PermissionObjects;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetPermissionObjects() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the scan queues from the DMS system
        /// </summary>
        /// <returns>A List of <see cref="OnBaseServer.ScanQueue"/></returns>
        public List<OnBaseServer.ScanQueue> GetScanQueues()
        {
            // Null when no DMS server exists or reading the queues fails.
            List<OnBaseServer.ScanQueue> retVal = null;
            try
            {
                if (_dmsServer != null)
                {
                    retVal = _dmsServer.ScanQueues;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetScanQueues() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }

        /// <summary>
        /// Returns a Dictionary of Keywords with Keyword ID as the Key and
        /// <see cref="OnBaseServer.KeywordRecord"/> as the object. The Keywords are 
        /// limited by the document type ID.
        /// </summary>
        /// <param name="docTypeID">Document Type ID</param>
        /// <returns>A Dictionary of Keyword ID (long) as key and <see cref="OnBaseServer.KeywordRecord"/> as listKey Values.</returns>
        public Dictionary<long, OnBaseServer.KeywordRecord> GetKeywordRecordMapForDocumentType(long docTypeID)
        {
            // Null when no DMS server exists or the lookup for this document type fails.
            Dictionary<long, OnBaseServer.KeywordRecord> retVal = null;
            try
            {
                if (_dmsServer != null)
                {
                    retVal = _dmsServer.GetKeywordRecordMapForDocumentType(docTypeID);
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetKeywordRecordMapForDocumentType() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return retVal;
        }

        /// <summary>
        /// Returns a List of Fax Property Names the current Fax Server supports.
        /// </summary>
        /// <returns>A List of string Fax Property Names</returns>
        public List<string> GetFaxProperties()
        {
            // Null when no fax server exists or reading its property names fails.
            List<string> retVal = null;

            try
            {
                if (_faxServer != null)
                {
                    retVal = _faxServer.FaxPropertiesList;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetFaxProperties() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }

            return retVal;
        }
        /// <summary>
        /// Returns the <see cref="FaxServerType"/> for the current Fax Server.
        /// </summary>
        /// <returns><see cref="FaxServerType"/></returns>
        public FaxServerType GetFaxServerType()
        {
            // Unknown is returned when no fax server exists or reading its type fails.
            FaxServerType retVal = FaxServerType.Unknown;

            try
            {
                if (_faxServer != null)
                {
                    retVal = _faxServer.FaxServerType;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetFaxServerType() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }


            return retVal;
        }

        /// <summary>
        /// Starts the rules engine.
        /// </summary>
        public void StartProcessing()
        {
            // Does nothing when setup never built an engine, for example while the configuration
            // is new or could not be loaded.
            if (_rulesEngine != null)
            {
                _rulesEngine.Start();
            }
        }

        /// <summary>
        /// Stops the rules engine.
        /// </summary>
        public void StopProcessing()
        {
            if (_rulesEngine != null)
            {
                _rulesEngine.Stop();
            }
        }

        /// <summary>
        /// Broadcast to all callbacks the text of the sender
        /// </summary>
        /// <param name="sender"></param>
        public void ActivityChanged(object sender, EventArgs e)
        {
            // The lock is held through every callback call, so channels opening or closing wait
            // until the broadcast ends. The sender's ToString text is the message, and null
            // entries are skipped.
            lock (_callBackSet)
            {
                foreach (var callback in _callBackSet)
                {
                    if (callback != null && sender != null)
                    {
                        callback.SetActivity(sender.ToString());
                    }                                                      
                }
            }

        }
        /// <summary>
        /// Returns a <see cref="RulesEngineStatus"/> describing what the rules
        /// engine is currently doing.
        /// </summary>
        /// <returns>The current <see cref="RulesEngineStatus"/></returns>
        public RulesEngineStatus GetRulesEngineStatus()
        {
            // Null when no engine exists or reading its status fails.
            RulesEngineStatus retVal = null;
            try
            {
                if (_rulesEngine != null)
                {
                    retVal = _rulesEngine.Status;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("GetRulesEngineStatus() Call Failed:{0}", e.ToString()), EventLogEntryType.Error, 35);
            }
            return retVal;

        }

        /// <summary>
        /// Returns the process up time
        /// </summary>
        /// <returns></returns>
        public long GetUptime()
        {
            // Ticks are 100 ns each, so one minute after construction this returns 600,000,000.
            return (System.DateTime.Now - _startTime).Ticks;
        }

        /// <summary>
        /// Requests that the service be paused.
        /// </summary>
        /// <returns></returns>
        public bool PauseService()
        {
            // True only when the service was Running and a pause request was sent.
            // ServiceController.Pause does not wait for the pause to complete.
            bool retVal = false;
            try
            {
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Running)
                {
                    _sc.Pause();
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to Pause Service.\nInner Exception:{0}\nStackTrace:\n{1}", e.Message, e.StackTrace), EventLogEntryType.Error, 25);
            }
            return retVal;
        }

        /// <summary>
        /// Requests that the service be continued.
        /// </summary>
        /// <returns></returns>
        public bool RunService()
        {
            // True only when the service was Paused and a continue request was sent. OnContinue
            // then decides whether processing actually resumes.
            bool retVal = false;
            try
            {
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Paused)
                {
                    _sc.Continue();
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to Run Service.\nInner Exception:{0}\nStackTrace:\n{1}", e.Message, e.StackTrace), EventLogEntryType.Error, 25);
            }
            return retVal;

        }

        /// <summary>
        /// This utility function resets/marks all faxes in the desired range as imported/not imported. 
        /// </summary>
        /// <param name="markFax">True = mark fax as imported <br/> False = mark all faxes for reimport</param>
        /// <param name="permissionObject">A <see cref="PermissionObject"/> to filter on. This is only used for RightFax.</param>
        /// <param name="startTime">The start date for the date range</param>
        /// <param name="endTime">The end date for the date range</param>
        public void MarkFaxes(bool markFax, PermissionObject permissionObject, DateTime startTime, DateTime endTime)
        {
            // Stays -1 when there is no fax server or the marking throws, and that is the value
            // the client receives.
            int retVal = -1; //this way we can tell if the utility blew up
            try
            {
                if (_faxServer != null)
                {
                    // A separate fax server is built from the current one's configuration and
                    // disposed after the call, so the marking never runs on the shared _faxServer.
                    using (IFaxServer utilityServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { _faxServer.Configuration }))
                    {
                        retVal = utilityServer.MarkFaxes(markFax, permissionObject, startTime, endTime);
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to mark faxes.\nInner Exception:{0}\nStackTrace:\n{1}", e.Message, e.StackTrace), EventLogEntryType.Error, 26);
            }
            finally
            {
                // Runs even after a failure, so the calling client always gets a completion
                // callback. Calling back from inside an operation relies on the reentrant
                // concurrency mode.
                IClientCallback callback = OperationContext.Current.GetCallbackChannel<IClientCallback>();
                if (callback != null)
                {
                    callback.FaxResetCompleted(retVal);
                }
            }
               
        }

        /// <summary>
        /// This utility function resets/marks faxes in specific faxes by fax handle as imported/not imported. 
        /// </summary>
        /// <param name="markFax">True = mark fax as imported <br/> False = mark all faxes for reimport</param>
        /// <param name="faxesToMark"></param>
        public void MarkFaxesByHandles(bool markFax, List<Object> faxesToMark)
        {
            // Follows the same pattern as MarkFaxes: a short-lived fax server built from the
            // current configuration, and -1 reported back on any failure.
            int retVal = -1; //this way we can tell if the utility blew up
            try
            {
                if (_faxServer != null)
                {
                    using (IFaxServer utilityServer = (IFaxServer)_factoryMethod.Invoke(null, new object[] { _faxServer.Configuration }))
                    {
                        retVal = utilityServer.MarkFaxesByHandles(markFax, faxesToMark);
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to mark faxes by handle.\nInner Exception:{0}\nStackTrace:\n{1}", e.Message, e.StackTrace), EventLogEntryType.Error, 26);
            }
            finally
            {
                IClientCallback callback = OperationContext.Current.GetCallbackChannel<IClientCallback>();
                if (callback != null)
                {
                    callback.FaxResetCompleted(retVal);
                }
            }

        }

        /// <summary>
        /// This returns the ServiceStatus. This includes the service status
        /// where the service is running or not. The remote client uses this to 
        /// determine what it should do with the service.
        /// </summary>
        /// <returns><see cref="ServiceStatus"/></returns>
        public ServiceStatus GetServiceStatus()
        {
            // Refreshes the controller so the reported state is current, and reuses the server
            // ping results last stored in _serviceStatus.
            ServiceControllerStatus status = ServiceControllerStatus.Stopped;
            if (_sc != null)
            {
                _sc.Refresh();
                status = _sc.Status;
            }
            _serviceStatus.Status = status;

            return _serviceStatus;
        }
        /// <summary>
        /// Returns the list of Fax Users. The service does not retrieve
        /// fax users, so this always returns null.
        /// </summary>
        /// <returns>null</returns>
        public List<string> GetFaxUsers()
        {
            return null;
        }
        /// <summary>
        /// Returns the xml for a given fax. This is called from the GUI to 
        /// retrieve the xml for display purposes from a fax handle we don't 
        /// have access to.
        /// </summary>
        /// <param name="faxHandle">Fax Handle</param>
        /// <returns>xml describing the fax.</returns>
        public string GetFaxXML(object faxHandle)
        {
            // Empty when there is no fax server, the handle finds no fax, or retrieval fails. The
            // fax object is disposed once its XML has been read.
            string retVal = string.Empty;
            try
            {
                if (_faxServer != null)
                {
                    IFax fax = _faxServer.GetFax(faxHandle);
                    if (fax != null)
                    {
                        retVal = fax.XML;
                        fax.Dispose();
                    }

                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(String.Format("Could not retrieve fax XML for: {0}.\n Inner Exception:'{1}'", faxHandle, e.Message), EventLogEntryType.Warning, 18);
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing; a call that returns without a fault tells the client the host is
        /// reachable.
        /// </summary>
        public void Ping() { }

        /// <summary>
        /// Returns an IEnumerable Event Log entry for the service.
        /// This is the last 100 records that are available for the current event log.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<EventLogEntry> GetEventLog()
        {
        IEnumerable<EventLogEntry> iTop100Descending = null;

            try
            {
                // Finds the log by display name, taking the first match and throwing when none
                // exists. Entries are ordered by Index descending so the newest 100 come first,
                // and the ordering and Take run only when the result is enumerated.
                iTop100Descending = EventLog.GetEventLogs().Where(log => log.LogDisplayName == "Meldanix Fax Connector").First().Entries.Cast<EventLogEntry>().OrderByDescending(entry => entry.Index).Take(100);
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(String.Format("GetEventLog() Call Failed:\nMessage:\n{0}\nInner Exception\n{1}\n\nStack Trace:\n{2}", e.Message, e.InnerException, e.StackTrace), EventLogEntryType.Error, 35);
            }
            return iTop100Descending;
        }

        /// <summary>
        /// The start timer is disposed whether or not disposing is true, so no further
        /// serviceLoaded call is scheduled afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_serviceStartedTimer != null)
                _serviceStartedTimer.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();

            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
