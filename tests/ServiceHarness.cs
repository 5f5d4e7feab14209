using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Meldanix.Integrations.Fax;

namespace FaxConnector.Tests
{
    /// <summary>
    /// FaxConnectorSvc.exe as it runs here (see service.sh): a copy of its output folder under
    /// mono-service in Xvfb, with the DMS stand-in in a process of its own and a copy of the fax
    /// server stand-in's sample data. Start writes config.xml when given a configuration.
    /// </summary>
    public sealed class ServiceHarness : IDisposable
    {
        public const string Address = "net.tcp://localhost:8008/FaxConfigurationSvc";
        private static readonly string _baseFolder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Process _dms;
        private readonly List<ICommunicationObject> _channels = new List<ICommunicationObject>();
        private Process _process;

        public ServiceHarness()
        {
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            copy(Path.GetFullPath(Path.Combine(_baseFolder, "../../../../Meldanix/src/FaxConnectorSvc/bin/Debug/net48")), ServiceFolder);
            File.Delete(Path.Combine(ServiceFolder, "config.xml"));
            copy(Path.Combine(_baseFolder, "FaxServerSample"), FaxFolder);
            DmsPort = FreePort();
            _dms = Process.Start(new ProcessStartInfo("mono", string.Format("DmsServer.exe {0} dms.xml {1}", DmsPort, DmsFolder)) { WorkingDirectory = _baseFolder, UseShellExecute = false });
            WaitFor(() => Listening(DmsPort));
        }

        public string Folder { get; private set; }
        public int DmsPort { get; private set; }
        public string DmsUrl { get { return string.Format("http://127.0.0.1:{0}/", DmsPort); } }
        public string ServiceFolder { get { return Path.Combine(Folder, "service"); } }
        public string FaxFolder { get { return Path.Combine(Folder, "faxserver"); } }
        public string DmsFolder { get { return Path.Combine(Folder, "dms"); } }
        public string EventLogFolder { get { return Path.Combine(Folder, "eventlog"); } }

        /// <summary>
        /// A configuration for the stand-ins with one rule: status 6 faxes of the Sales group and of
        /// Carol go into scan queue 7 as Fax Image documents, with the sender's number, a static
        /// department and an XML copy.
        /// </summary>
        public FaxConnectorServiceConfiguration Configuration(bool processOnStart)
        {
            FaxConnectorServiceConfiguration config = new FaxConnectorServiceConfiguration
            {
                OnBaseURL = DmsUrl, OnBaseUserName = "admin", OnBasePassword = "secret",
                ServerName = "FAXSERVER", RightFaxUserName = "ADMIN", RightFaxPassword = "secret",
                PollingInterval = 10, ProcessOnStart = processOnStart
            };
            FaxRule rule = ConfigurationTests.NewRule("Sales and Carol");
            rule.Permissions.AddPermission(new PermissionObject("Sales", "SALES", ""));
            rule.Permissions.AddPermission(new PermissionObject("Carol Cole", "CAROL", "SUPPORT"));
            rule.ArchivalInfo.ScanQueue = new FaxRule.ArchivalSettings.OnBaseScanQueue { ID = 7, InitialStatus = 2 };
            rule.ArchivalInfo.KeywordMappings.Add(new FaxRule.ArchivalSettings.KeywordMapping { Type = FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty, FaxProperty = "FromFaxNumber", RecordID = -1, ID = 11 });
            rule.ArchivalInfo.KeywordMappings.Add(new FaxRule.ArchivalSettings.KeywordMapping { Type = FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static, FaxProperty = "Billing", RecordID = 3, ID = 13 });
            config.Rules.Add(rule);
            return config;
        }

        /// <summary>
        /// Starts the service and connects to it with the callback (a new one when null); returns
        /// once the service has built its servers, two seconds after its start, and has paused
        /// unless it processes on start.
        /// </summary>
        public IRemoteConfiguraiton Start(FaxConnectorServiceConfiguration config, IClientCallback callback = null)
        {
            if (config != null)
            {
                File.WriteAllText(Path.Combine(ServiceFolder, "config.xml"), config.SaveToXML());
            }
            // setsid: xvfb-run, Xvfb and mono-service form one process group whose id is the
            // started process's.
            ProcessStartInfo start = new ProcessStartInfo("setsid", string.Format("xvfb-run -a mono-service --no-daemon -l:{0} -d:{1} FaxConnectorSvc.exe", LockFile, ServiceFolder))
            {
                WorkingDirectory = ServiceFolder,
                UseShellExecute = false
            };
            start.EnvironmentVariables["FAXSERVER_STUB_DATA"] = FaxFolder;
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLogFolder;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_THREADS_PER_CPU"] = "20";
            _process = Process.Start(start);
            WaitFor(() => Listening(8008));
            IRemoteConfiguraiton service = Connect(callback ?? new NoCallback());
            WaitFor(() => service.GetServiceStatus().Status == System.ServiceProcess.ServiceControllerStatus.Paused || service.GetRulesEngineStatus() != null);
            return service;
        }

        private class NoCallback : IClientCallback
        {
            public void FaxResetCompleted(int numberOfFaxesMarked)
            {
            }

            public void SetActivity(string activityDetail)
            {
            }
        }

        public IRemoteConfiguraiton Connect(IClientCallback callback)
        {
            NetTcpBinding binding = new NetTcpBinding { MaxReceivedMessageSize = int.MaxValue };
            DuplexChannelFactory<IRemoteConfiguraiton> factory = new DuplexChannelFactory<IRemoteConfiguraiton>(new InstanceContext(callback), binding, new EndpointAddress(Address));
            _channels.Add(factory);
            return factory.CreateChannel();
        }

        /// <summary>
        /// Stops the service as its host does (SIGTERM to mono-service) and waits for it to end.
        /// </summary>
        public bool Stop()
        {
            foreach (ICommunicationObject channel in _channels)
            {
                channel.Abort();
            }
            _channels.Clear();
            if (_process == null || _process.HasExited)
            {
                return true;
            }
            if (File.Exists(LockFile))
            {
                Process.Start("kill", File.ReadAllText(LockFile).Trim()).WaitForExit();
            }
            return _process.WaitForExit(30000);
        }

        public string EventLogText()
        {
            return !Directory.Exists(EventLogFolder) ? "" : string.Join("\n", Directory.GetFiles(EventLogFolder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public void Dispose()
        {
            if (!Stop())
            {
                Process.Start("kill", "-KILL -- -" + _process.Id).WaitForExit();
                _process.WaitForExit();
            }
            _dms.Kill();
            _dms.WaitForExit();
            Directory.Delete(Folder, true);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Whether a socket listens on the port, read from the kernel's table without connecting:
        /// a probe connection would count as a client session of the service.
        /// </summary>
        public static bool Listening(int port)
        {
            return File.ReadAllLines("/proc/net/tcp").Any(line => line.Contains(string.Format(":{0:X4} 00000000:0000 0A", port)));
        }

        /// <summary>
        /// A loopback port that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private string LockFile { get { return Path.Combine(Folder, "service.lock"); } }

        private static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
        }
    }
}
