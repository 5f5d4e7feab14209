using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DmsServer;
using Meldanix.Integrations.Fax;

namespace FaxConnector.Tests
{
    /// <summary>
    /// Runs FaxConnectorSvc.exe under mono-service (in Xvfb) from a temp copy of its output folder,
    /// with the DMS stand-in in-process and a copy of the fax server stand-in's sample data. The
    /// service listens on the fixed WCF port 8008, so only one harness may run at a time.
    /// </summary>
    public sealed class ServiceHarness : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly ApplicationServer _dms;
        private readonly Process _service;

        public ServiceHarness() : this(true)
        {
        }

        internal ServiceHarness(bool writeConfig)
        {
            if (accepts())
            {
                throw new InvalidOperationException("Another service already listens on port 8008.");
            }
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "FaxConnector.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            this.ServiceFolder = Path.Combine(this._temp, "service");
            copy(Path.Combine(root, "001_Meldanix/src/FaxConnectorSvc/bin/Debug/net48"), this.ServiceFolder);
            copy(Path.Combine(root, "stubs/RightFax/sample"), Path.Combine(this._temp, "faxserver"));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this._dms = new ApplicationServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dms.xml"), Path.Combine(this._temp, "dms"));
            this._dms.Start(port);
            this.DmsUrl = string.Format("http://127.0.0.1:{0}/", port);

            if (writeConfig)
            {
                FaxConnectorServiceConfiguration config = new FaxConnectorServiceConfiguration
                {
                    OnBaseURL = this.DmsUrl, OnBaseUserName = "admin", OnBasePassword = "secret",
                    ServerName = "FAXSERVER", RightFaxUserName = "ADMIN", RightFaxPassword = "secret", PollingInterval = 60
                };
                config.Rules.Add(ConfigurationTests.NewRule("Received"));
                File.WriteAllText(Path.Combine(this.ServiceFolder, "config.xml"), config.SaveToXML());
            }

            ProcessStartInfo start = new ProcessStartInfo("xvfb-run", "-a mono-service --no-daemon -l:" + Path.Combine(this._temp, "service.lock") + " -d:" + this.ServiceFolder + " FaxConnectorSvc.exe");
            start.UseShellExecute = false;
            start.WorkingDirectory = this.ServiceFolder;
            start.EnvironmentVariables["FAXSERVER_STUB_DATA"] = Path.Combine(this._temp, "faxserver");
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(this._temp, "eventlog");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            this._service = Process.Start(start);

            for (int i = 0; !accepts(); i++)
            {
                if (i == 300 || this._service.HasExited)
                {
                    throw new InvalidOperationException("The service did not open port 8008.");
                }
                Thread.Sleep(100);
            }
            // The service sets up its DMS and fax server 2 s after the start.
            Thread.Sleep(3000);
        }

        public string DmsUrl { get; private set; }

        public string ServiceFolder { get; private set; }

        public void Dispose()
        {
            string lockFile = Path.Combine(this._temp, "service.lock");
            if (File.Exists(lockFile))
            {
                Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
            }
            this._service.WaitForExit(30000);
            this._dms.Stop();
            Directory.Delete(this._temp, true);
        }

        private static bool accepts()
        {
            try
            {
                new TcpClient("127.0.0.1", 8008).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }
}
