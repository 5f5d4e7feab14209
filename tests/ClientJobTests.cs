/*
 * Each test runs one job of the client's FaxServiceMachine and checks the result either in the
 * machine's own state or in the service's saved config.xml, read through the service's own types.
 * The fixture's machine and service are shared, so a saved rule, a run or marked faxes stay in
 * place for the tests that run after. mark turns the callback-based marking jobs into blocking
 * calls that return the reported count.
 */
extern alias client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meldanix.Integrations.Fax;
using Xunit;
using Client = client::Meldanix.Integrations.Fax;
using FaxServiceMachine = client::FaxConnectorConfig.FaxServiceMachine;
using ServiceControllerStatus = client::System.ServiceProcess.ServiceControllerStatus;

namespace FaxConnector.Tests
{
    /// <summary>
    /// The configuration client's jobs as its FaxServiceMachine does them, against the service
    /// running with a saved configuration that points at the DMS and fax server stand-ins. The
    /// service starts paused (the configuration does not process on start). The tests share one
    /// connection: on Mono, closing a client's session waits until it times out, and the service
    /// takes only a few open sessions.
    /// </summary>
    public class ClientJobTests : IClassFixture<ClientJobTests.Connection>
    {
        private readonly ServiceHarness _service;
        private readonly FaxServiceMachine _machine;

        public ClientJobTests(Connection connection)
        {
            this._service = connection.Service;
            this._machine = connection.Machine;
        }

        public sealed class Connection : IDisposable
        {
            public Connection()
            {
                this.Service = new ServiceHarness();
                FaxConnectorServiceConfiguration config = this.Service.Configuration(false);
                // The first rule is replaced by a fresh one named Received, which
                // ConnectLoadsTheSavedConfigurationAndAValidStatus looks for after the service
                // loads it.
                config.Rules[0] = ConfigurationTests.NewRule("Received");
                try
                {
                    this.Service.Start(config);
                    // The shared machine connects once, before any test, so its configuration and
                    // lookup lists are already loaded when the tests read them.
                    this.Machine = new FaxServiceMachine("localhost");
                    this.Machine.Connect();
                }
                catch
                {
                    // xunit disposes no fixture whose constructor failed.
                    this.Service.Dispose();
                    throw;
                }
            }

            public ServiceHarness Service { get; private set; }

            public FaxServiceMachine Machine { get; private set; }

            public void Dispose()
            {
                this.Service.Dispose();
            }
        }

        /// <summary>
        /// The callback stores the count it is given and sets the event. The test fails if the
        /// callback does not come within 30 seconds, so a job that never reports cannot hang the
        /// run.
        /// </summary>
        private static int mark(Action<FaxServiceMachine.CallBackDelegate> call)
        {
            int count = -2;
            ManualResetEvent done = new ManualResetEvent(false);
            call(marked => { count = marked; done.Set(); });
            Assert.True(done.WaitOne(30000));
            return count;
        }

        [Fact]
        public void ConnectLoadsTheSavedConfigurationAndAValidStatus()
        {
            // Uses a separate machine rather than the shared one, so the test sees Connect's own
            // return value and a fresh load of the saved configuration.
            FaxServiceMachine machine = new FaxServiceMachine("localhost");
            Assert.True(machine.Connect());

            Assert.Equal(this._service.DmsUrl, machine.Configuration.OnBaseURL);
            Assert.Equal("Received", machine.Configuration.Rules[0].Name);
            Assert.True(machine.IsServiceStatusValid);
            // The machine was created with "localhost", yet it reports its name in upper case.
            Assert.Equal("LOCALHOST", machine.Name);
        }

        [Fact]
        public void TestConnectionsReportsEachServerAndTheLookUpsFollowTheTestedServers()
        {
            Client.FaxConnectorServiceConfiguration config = this._machine.Configuration;
            // Before the test the fax server gives seven users. After a test with a wrong password
            // the list shrinks to "All" alone. The parameterless test, which uses the saved
            // settings, restores all seven in sorted order.
            Assert.Equal(7, this._machine.FaxUserList.Count);

            Client.ServiceStatus status = this._machine.TestConnections(config.OnBaseURL, config.OnBaseUserName, "wrong", config.ServerName, config.RightFaxUserName, "wrong", false);
            List<string> users = this._machine.FaxUserList.Select(user => user.Name).ToList();
            Client.ServiceStatus valid = this._machine.TestConnections();

            Assert.Equal(new[] { Client.ServerStatus.Invalid, Client.ServerStatus.Invalid }, new[] { status.DMSStatus, status.FaxStatus });
            Assert.Equal(new[] { "All" }, users);
            Assert.Equal(new[] { Client.ServerStatus.Valid, Client.ServerStatus.Valid }, new[] { valid.DMSStatus, valid.FaxStatus });
            Assert.Equal(new[] { "All", "Alice Archer", "Bob Baker", "Carol Cole", "Fax Administrator", "Sales", "Support" }, this._machine.FaxUserList.Select(user => user.Name));
        }

        [Fact]
        public void SaveStoresANewRuleAndTheSettingsInTheServicesConfiguration()
        {
            Client.FaxRule rule = new Client.FaxRule { Name = "Sales faxes", Enabled = true, HonorProcessDateRange = true, FaxStatusesToArchive = new List<int> { 6 } };
            rule.ArchivalInfo = new Client.FaxRule.ArchivalSettings { ArchiveDocumentTypeID = 103, KeywordMappings = new List<Client.FaxRule.ArchivalSettings.KeywordMapping>() };
            rule.ArchivalInfo.ScanQueue = new Client.FaxRule.ArchivalSettings.OnBaseScanQueue { ID = 8 };
            rule.Permissions = new Client.FaxRule.RulePermissions { PermissionObjects = new List<Client.PermissionObject> { this._machine.FaxUserMap.First(user => user.ID == "SALES") } };
            rule.Conditions = new List<Client.FaxRule.RuleCondition>();
            this._machine.Configuration.Rules.Add(rule);
            this._machine.Configuration.PollingInterval = 15;
            this._machine.IsConfigurationDirty = true;

            Assert.True(this._machine.SaveConfiguration());

            Assert.False(this._machine.IsConfigurationDirty);
            // Reads config.xml straight from the service folder with the service's types. This
            // proves the save reached the service's file and not only the client's copy.
            FaxConnectorServiceConfiguration saved = new FaxConnectorServiceConfiguration(System.IO.File.ReadAllText(System.IO.Path.Combine(this._service.ServiceFolder, "config.xml")));
            Assert.Equal(15, saved.PollingInterval);
            FaxRule savedRule = saved.Rules.Single(r => r.Name == "Sales faxes");
            Assert.Equal(8, savedRule.ArchivalInfo.ScanQueue.ID);
            // In FaxUserMap Bob Baker's parent is SALES, so the group permission given to the rule
            // covers him as a member.
            Assert.True(savedRule.Permissions.HasPermission(new PermissionObject("Bob Baker", "BOB", "SALES")));
        }

        [Fact]
        public void ExportGivesTheClientsConfigurationAsXmlAndImportTakesItBackUnsaved()
        {
            string xml = this._machine.ExportConfiguration();
            Assert.Equal(this._machine.Configuration.Rules.Select(rule => rule.Name), new FaxConnectorServiceConfiguration(xml).Rules.Select(rule => rule.Name));

            FaxServiceMachine other = new FaxServiceMachine("localhost");
            other.Connect();
            // The rules are cleared first, so a matching rule count afterwards can only come from
            // the import replacing the configuration.
            other.Configuration.Rules.Clear();
            Client.FaxConnectorServiceConfiguration imported = other.ImportConfiguration(xml);
            Assert.Same(imported, other.Configuration);
            Assert.Equal(this._machine.Configuration.Rules.Count, imported.Rules.Count);
            Assert.True(other.IsConfigurationDirty);
            Assert.True(other.IsServiceStatusValid);
            // Assert.Throws<Exception> passes only when the thrown type is exactly Exception; a
            // subclass would fail the test.
            Assert.Throws<Exception>(() => other.ImportConfiguration("<no configuration/>"));
        }

        [Fact]
        public void DiscardReplacesLocalEditsWithTheServicesConfiguration()
        {
            string name = this._machine.Configuration.Rules[0].Name;
            this._machine.Configuration.Rules.Clear();
            this._machine.IsConfigurationDirty = true;

            // The shared machine's rules were cleared locally and the machine marked dirty.
            // Discarding must bring back the service's first rule and clear the flag.
            this._machine.DiscardConfiguration();

            Assert.Equal(name, this._machine.Configuration.Rules[0].Name);
            Assert.False(this._machine.IsConfigurationDirty);
            Assert.Equal("LOCALHOST", this._machine.Name);
        }

        [Fact]
        public void RunAndPauseChangeTheServicesStatus()
        {
            // The fixture's service starts paused, so this holds only if no other test has left it
            // running.
            Assert.Equal(ServiceControllerStatus.Paused, this._machine.GetServiceStatus().Status);
            Assert.True(this._machine.Run());
            Assert.Equal(ServiceControllerStatus.Running, this._machine.GetServiceStatus().Status);
            Assert.True(this._machine.Pause());
            Assert.Equal(ServiceControllerStatus.Paused, this._machine.GetServiceStatus().Status);
            // Running started a poll at once; the next tests need it finished.
            for (int i = 0; this._machine.GetRulesEngineStatus().Action != Client.RulesEngineAction.Idle; i++)
            {
                Assert.True(i < 300);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void TheStatusPanelReadsTheRulesEngineStatusAndUptime()
        {
            Assert.Equal(Client.RulesEngineAction.Idle, this._machine.GetRulesEngineStatus().Action);
            Assert.InRange(this._machine.Uptime, 0, 5);
        }

        [Fact]
        public void MarkingByAUserFromTheUserListAndByHandlesReportsTheCount()
        {
            Client.PermissionObject alice = this._machine.FaxUserList.Single(user => user.ID == "ALICE");
            // The first call, with false, runs to completion and its count is dropped. The second
            // call, with true, must report 3 of Alice's faxes over the widest date range.
            mark(done => this._machine.MarkFaxes(false, alice, DateTime.MinValue, DateTime.MaxValue, done));
            Assert.Equal(3, mark(done => this._machine.MarkFaxes(true, alice, DateTime.MinValue, DateTime.MaxValue, done)));
            // The handles are given as strings in a List<object>. The expected count of 2 is one
            // per handle.
            Assert.Equal(2, mark(done => this._machine.MarkFaxesByHandles(false, new List<object> { "101", "108" }, done)));
            Assert.Contains("handle=\"105\"", this._machine.GetFaxXML("105"));
        }

        [Fact]
        public void TheRulePanelsLookUpsComeFromTheDms()
        {
            Assert.Equal(new[] { "0 (None)", "7 Fax Intake", "8 Mail Room" }, this._machine.ScanQueues.Select(q => q.ID + " " + q.Name));
            Assert.Equal(new long[] { 101, 102, 103 }, this._machine.DocumentTypes.Select(t => t.ID));
            // Scan queue 8 gives the entry with ID 0 and document types 101 and 103, but not 102.
            Assert.Equal(new long[] { 0, 101, 103 }, this._machine.GetDocumentTypesForScanQueue(8).Select(t => t.ID));
            // An unknown scan queue gives null, not an empty list.
            Assert.Null(this._machine.GetDocumentTypesForScanQueue(99));
        }

        [Fact]
        public void TheKeywordAndConditionEditorsListTheFaxPropertiesAndKeywordTypes()
        {
            Assert.Equal(new[] { "FromName", "FromFaxNumber", "ToFaxNumber", "Pages" }, this._machine.FaxProperties);
            Dictionary<long, Client.OnBaseServerKeywordRecord> records = this._machine.GetKeywordRecordMapForDocumentType(101);
            Assert.Equal(new long[] { -1, 3 }, records.Keys);
            Assert.Equal(new long[] { 11, 12 }, records[-1].Keywords.Select(k => k.ID));
        }

        [Fact]
        public void ThePermissionSearchListsTheFaxServersGroupsAndUsers()
        {
            // Groups have no ParentID, which gives strings such as "SALES " with a trailing space.
            // Both sides are sorted because the map's order is not checked.
            Assert.Equal(new[] { "SALES ", "ALICE SALES", "BOB SALES", "SUPPORT ", "CAROL SUPPORT", "ADMIN SUPPORT" }.OrderBy(s => s), this._machine.FaxUserMap.Select(p => p.ID + " " + p.ParentID).OrderBy(s => s));
        }
    }
}
