/*
 * Drives the fax connector service end to end through its WCF contract, the way a remote client
 * does. Each test starts the service in a fresh ServiceHarness, optionally with a configuration,
 * and then calls the contract. It judges the results from the service's replies and from files the
 * harness exposes: the DMS index, the fax server's XML store and the event log. Polls are
 * asynchronous, so tests block in waitForPoll until the engine reports a poll count and is idle
 * again. Fax marking completes through the duplex callback, which mark waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using Meldanix.Integrations.Fax;
using Meldanix.Integrations.Fax.Interfaces;
using Xunit;

namespace FaxConnector.Tests
{
    /// <summary>
    /// The service's jobs through its own WCF contract, as a remote client calls them, with the
    /// service running under mono-service.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// One harness per test instance; xUnit builds a new instance for every test, so each test
        /// gets its own service, folders and ports.
        /// </summary>
        private readonly ServiceHarness _harness = new ServiceHarness();
        /// <summary>
        /// Shared by every mark call in a test and handed to the harness as the duplex callback
        /// endpoint.
        /// </summary>
        private readonly Callback _callback = new Callback();
        /// <summary>
        /// Null until start runs, so every test must call start before using it.
        /// </summary>
        private IRemoteConfiguraiton _service;

        public void Dispose()
        {
            _harness.Dispose();
        }

        /// <summary>
        /// Callbacks are not posted to a synchronization context, so they can arrive while the test
        /// thread is blocked in WaitOne.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false)]
        private class Callback : IClientCallback
        {
            /// <summary>
            /// Auto-reset, so each signal releases exactly one WaitOne and the next mark waits for
            /// its own completion.
            /// </summary>
            public readonly AutoResetEvent Completed = new AutoResetEvent(false);
            public int Marked;

            public void FaxResetCompleted(int numberOfFaxesMarked)
            {
                // Written before Set, so the thread released by WaitOne reads this completion's
                // count.
                Marked = numberOfFaxesMarked;
                Completed.Set();
            }

            public void SetActivity(string activityDetail)
            {
            }
        }

        private void start(FaxConnectorServiceConfiguration config)
        {
            // A null config starts the service unconfigured.
            _service = _harness.Start(config, _callback);
        }

        private RulesEngineStatus waitForPoll(long pollCount)
        {
            // Status is null while the service has no configuration. Requiring Idle as well as the
            // count avoids reading counters in the middle of a poll.
            ServiceHarness.WaitFor(() => { RulesEngineStatus s = _service.GetRulesEngineStatus(); return s != null && s.PollCount >= pollCount && s.Action == RulesEngineAction.Idle; });
            return _service.GetRulesEngineStatus();
        }

        private List<XElement> archivedDocuments()
        {
            string index = Path.Combine(_harness.DmsFolder, "index.xml");
            // Counts only documents of type 101. A missing index means nothing has been archived
            // yet, so it yields an empty list.
            return File.Exists(index) ? XElement.Load(index).Elements("document").Where(d => (string)d.Attribute("documentType") == "101").ToList() : new List<XElement>();
        }

        private List<string> importedFaxes()
        {
            // Returns the handles the fax store flags imported="true", whether or not they were
            // archived.
            return XElement.Load(Path.Combine(_harness.FaxFolder, "faxserver.xml")).Elements("fax").Where(f => (string)f.Attribute("imported") == "true").Select(f => (string)f.Attribute("handle")).ToList();
        }

        private int mark(Action call)
        {
            call();
            // Fails the test if the completion callback does not arrive within 30 seconds.
            Assert.True(_callback.Completed.WaitOne(30000));
            return _callback.Marked;
        }

        [Fact]
        public void SaveConfigurationWritesReloadsAndBuildsTheServers()
        {
            start(null);
            Assert.True(_service.GetConfiguration().IsNew);
            Assert.Null(_service.GetRulesEngineStatus());

            // The false argument leaves the service Paused after saving, as the final assert
            // confirms.
            Assert.True(_service.SaveConfiguration(_harness.Configuration(false)));

            Assert.True(File.Exists(Path.Combine(_harness.ServiceFolder, "config.xml")));
            FaxConnectorServiceConfiguration saved = _service.GetConfiguration();
            Assert.False(saved.IsNew);
            Assert.Equal("Sales and Carol", Assert.Single(saved.Rules).Name);
            ServiceStatus status = _service.GetServiceStatus();
            // Saving builds both server connections, and both are valid.
            Assert.Equal(new[] { ServerStatus.Valid, ServerStatus.Valid }, new[] { status.DMSStatus, status.FaxStatus });
            Assert.Equal(RulesEngineAction.Idle, _service.GetRulesEngineStatus().Action);
            Assert.Equal(ServiceControllerStatus.Paused, status.Status);
        }

        [Fact]
        public void SavingWhileRunningContinuesWithTheNewConfiguration()
        {
            start(_harness.Configuration(true));
            waitForPoll(1);
            FaxConnectorServiceConfiguration config = _harness.Configuration(true);
            config.Rules.Clear();
            // Unmarking across the full date range with no user returns all 7 faxes.
            Assert.Equal(7, mark(() => _service.MarkFaxes(false, null, DateTime.MinValue, DateTime.MaxValue)));

            // The new configuration has no rules, so the unmarked faxes have nothing to match.
            Assert.True(_service.SaveConfiguration(config));

            Assert.Equal(ServiceControllerStatus.Running, _service.GetServiceStatus().Status);
            RulesEngineStatus status = waitForPoll(1);
            Assert.Equal(0, status.SinceLastPollFaxesArchived);
            // Still the 6 documents from the first poll; the reload added none.
            Assert.Equal(6, archivedDocuments().Count);
        }

        [Fact]
        public void TestConnectionsTellsEachServerApart()
        {
            start(null);
            string dms = string.Format("http://127.0.0.1:{0}/", _harness.DmsPort);

            // Each later call changes only one server's details, so only that server should turn
            // Invalid.
            ServiceStatus valid = _service.TestConnections(dms, "admin", "secret", "FAXSERVER", "ADMIN", "secret", false);
            ServiceStatus wrongDmsPassword = _service.TestConnections(dms, "admin", "wrong", "FAXSERVER", "ADMIN", "secret", false);
            ServiceStatus wrongFaxServer = _service.TestConnections(dms, "admin", "secret", "NOSUCHSERVER", "ADMIN", "secret", false);

            Assert.Equal(new[] { ServerStatus.Valid, ServerStatus.Valid }, new[] { valid.DMSStatus, valid.FaxStatus });
            Assert.Equal(new[] { ServerStatus.Invalid, ServerStatus.Valid }, new[] { wrongDmsPassword.DMSStatus, wrongDmsPassword.FaxStatus });
            Assert.Equal(new[] { ServerStatus.Valid, ServerStatus.Invalid }, new[] { wrongFaxServer.DMSStatus, wrongFaxServer.FaxStatus });
        }

        [Fact]
        public void ImportTestsAnExportedConfigurationWithoutSavingIt()
        {
            start(null);
            FaxConnectorServiceConfiguration config = _harness.Configuration(false);
            // A bad DMS password makes it visible that importing tests the connections.
            config.OnBasePassword = "wrong";

            string xml = _service.ExportConfiguration(config);
            FaxConnectorServiceConfiguration imported = _service.ImportConfiguration(xml);

            Assert.Equal("Sales and Carol", Assert.Single(imported.Rules).Name);
            ServiceStatus status = _service.GetServiceStatus();
            Assert.Equal(new[] { ServerStatus.Invalid, ServerStatus.Valid }, new[] { status.DMSStatus, status.FaxStatus });
            // Importing neither replaces the live configuration nor writes config.xml.
            Assert.True(_service.GetConfiguration().IsNew);
            Assert.False(File.Exists(Path.Combine(_harness.ServiceFolder, "config.xml")));
            // Truncated XML yields null rather than a fault.
            Assert.Null(_service.ImportConfiguration("<FaxConnectorServiceConfiguration"));
        }

        [Fact]
        public void LookUpsAnswerFromTheConfiguredServers()
        {
            start(_harness.Configuration(false));

            // The expected IDs and names come from the harness's servers.
            Assert.Equal(new long[] { 101, 102, 103 }, _service.GetDocumentTypes().Select(t => t.ID));
            Assert.Equal(new[] { "Fax Intake", "Mail Room" }, _service.GetScanQueues().Select(q => q.Name));
            Assert.Equal(new long[] { 101, 103 }, _service.GetDocumentTypesForScanQueue(8).Select(t => t.ID));
            Assert.Equal(new[] { "Standalone", "Routing" }, _service.GetKeywordRecordMapForDocumentType(101).Values.Select(r => r.Name));
            Assert.Contains(_service.GetPermissionObjects(), p => p.ID == "CAROL" && p.ParentID == "SUPPORT");
            Assert.Contains("FromFaxNumber", _service.GetFaxProperties());
            Assert.Equal(FaxServerType.RightFax, _service.GetFaxServerType());
            Assert.Contains("Northwind Supplies", _service.GetFaxXML(102));
        }

        [Fact]
        public void PauseAndRunServiceSwitchProcessing()
        {
            start(_harness.Configuration(false));
            ServiceHarness.WaitFor(() => _service.GetServiceStatus().Status == ServiceControllerStatus.Paused);
            _service.Ping();
            Assert.True(_service.GetUptime() > 0);
            // RunService returns true when it changes the state and false when the service is
            // already running.
            Assert.True(_service.RunService());
            Assert.False(_service.RunService());

            RulesEngineStatus status = waitForPoll(1);
            Assert.Equal(ServiceControllerStatus.Running, _service.GetServiceStatus().Status);
            // 4 users, 7 faxes processed, 6 of them archived.
            Assert.Equal(new long[] { 4, 7, 6 }, new[] { status.TotalUserCount, status.FaxesProcessed, status.TotalFaxesArchived });

            Assert.True(_service.PauseService());
            Assert.Equal(ServiceControllerStatus.Paused, _service.GetServiceStatus().Status);
            // A second pause reports no change.
            Assert.False(_service.PauseService());
        }

        [Fact]
        public void PollingArchivesTheMatchedFaxesOnce()
        {
            start(_harness.Configuration(true));
            waitForPoll(1);

            List<XElement> documents = archivedDocuments();
            Assert.Equal(6, documents.Count);
            // One document must carry exactly these keyword values in this order.
            Assert.Contains(documents, d => d.Descendants("keyword").Select(k => k.Value).SequenceEqual(new[] { "(555) 0100", "Billing" }));
            // Seven handles are flagged imported: the six archived plus 103. The tests with no
            // rules or a bad password show 103 is flagged even when nothing is archived.
            Assert.Equal(new[] { "101", "102", "103", "105", "106", "107", "108" }, importedFaxes().OrderBy(h => h));
            Assert.Contains("Polling interval 0 complete.\n6 faxes were imported.", _harness.EventLogText());

            // Pausing and resuming brings on a second poll, which must not archive any fax again.
            _service.PauseService();
            _service.RunService();
            Assert.Equal(0, waitForPoll(2).SinceLastPollFaxesArchived);
            Assert.Equal(6, archivedDocuments().Count);
        }

        [Fact]
        public void UnmarkedFaxesAreArchivedAgain()
        {
            start(_harness.Configuration(true));
            waitForPoll(1);
            PermissionObject alice = _service.GetPermissionObjects().Single(p => p.ID == "ALICE");

            // Alice's faxes between 1 and 31 March 2024: 2 are unmarked.
            Assert.Equal(2, mark(() => _service.MarkFaxes(false, alice, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31))));
            // Of 107 and 999, only one fax is unmarked.
            Assert.Equal(1, mark(() => _service.MarkFaxesByHandles(false, new List<object> { 107, 999 })));
            // 107 is already unmarked, so repeating it counts 0.
            Assert.Equal(0, mark(() => _service.MarkFaxesByHandles(false, new List<object> { 107 })));

            _service.PauseService();
            _service.RunService();
            // The 2 + 1 unmarked faxes are archived again, so 6 + 3 = 9 documents.
            Assert.Equal(3, waitForPoll(2).SinceLastPollFaxesArchived);
            Assert.Equal(9, archivedDocuments().Count);
        }

        [Fact]
        public void AConfigurationWithoutRulesArchivesNothing()
        {
            FaxConnectorServiceConfiguration config = _harness.Configuration(true);
            config.Rules.Clear();
            start(config);

            RulesEngineStatus status = waitForPoll(1);

            // All 7 faxes are still processed, but with no rules none is archived.
            Assert.Equal(new long[] { 7, 0 }, new[] { status.FaxesProcessed, status.TotalFaxesArchived });
            Assert.Empty(archivedDocuments());
            Assert.Equal(new[] { "103" }, importedFaxes());
        }

        [Fact]
        public void WrongCredentialsLeaveTheServersInvalidAndArchiveNothing()
        {
            FaxConnectorServiceConfiguration config = _harness.Configuration(true);
            config.OnBasePassword = "wrong";
            start(config);

            // No poll status to wait on here; the failure shows up only in the event log.
            ServiceHarness.WaitFor(() => _harness.EventLogText().Contains("Could not archive the following faxes"));

            ServiceStatus status = _service.GetServiceStatus();
            // Only the DMS is Invalid; the fax server credentials are still right.
            Assert.Equal(new[] { ServerStatus.Invalid, ServerStatus.Valid }, new[] { status.DMSStatus, status.FaxStatus });
            Assert.Empty(archivedDocuments());
            Assert.Equal(new[] { "103" }, importedFaxes());
            Assert.Contains("Failed to connect to DMS Server", _harness.EventLogText());
        }

        [Fact]
        public void StopEndsTheEngineAndClosesTheHost()
        {
            start(_harness.Configuration(true));
            waitForPoll(1);

            // Stop reports success, after which a new client cannot reach the host at all.
            Assert.True(_harness.Stop());

            Assert.ThrowsAny<Exception>(() => _harness.Connect(_callback).Ping());
        }
    }
}
