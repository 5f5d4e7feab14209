/*
 * Drives the fax server adapter through the IFaxServer interface against a private copy of sample
 * fax data. The tests cover pinging, running rules, marking faxes, fetching single faxes and
 * listing permission objects. The constructor copies the FaxServerSample folder next to the test
 * binaries into a random temp folder and points an environment variable at it, so marks written by
 * one test stay in its own copy; Dispose deletes that copy. Create loads the adapter assembly by
 * name and calls its factory through reflection. Poll opens a server, runs the rules once through
 * a new RulesEngine and returns the handles of the faxes the server reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Meldanix.Integrations.Fax;
using Meldanix.Integrations.Fax.Interfaces;
using Xunit;

namespace FaxConnector.Tests
{
    /// <summary>
    /// The fax server adapter, created as the service creates it, working on a copy of the fax
    /// server stand-in's sample data.
    /// </summary>
    public class FaxAdapterTests : IDisposable
    {
        /// <summary>
        /// GetRandomFileName gives each test instance its own folder name, and the constructor
        /// creates the folder.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FaxAdapterTests()
        {
            Directory.CreateDirectory(this._data);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FaxServerSample")))
            {
                File.Copy(file, Path.Combine(this._data, Path.GetFileName(file)));
            }
            // The environment variable is set for the whole process, not just for this test
            // instance.
            Environment.SetEnvironmentVariable("FAXSERVER_STUB_DATA", this._data);
        }

        public void Dispose()
        {
            Directory.Delete(this._data, true);
        }

        /// <summary>
        /// Only the server name and credentials are set. The default password is the one the sample
        /// data accepts, and passing another one gives an invalid configuration.
        /// </summary>
        internal static FaxConnectorServiceConfiguration Config(string password = "secret")
        {
            return new FaxConnectorServiceConfiguration { ServerName = "FAXSERVER", RightFaxUserName = "ADMIN", RightFaxPassword = password };
        }

        internal static IFaxServer Create(FaxConnectorServiceConfiguration config)
        {
            // The two true arguments make GetType throw if the type is missing and ignore case
            // when matching its name.
            Type factory = Assembly.Load("Meldanix.Integrations.Fax.Adapter").GetType("Meldanix.Integrations.Fax.Adapter.Factory", true, true);
            // CreateFaxServer is called on a null target, so it must be static; its single
            // argument is the configuration.
            return (IFaxServer)factory.GetMethod("CreateFaxServer").Invoke(null, new object[] { config });
        }

        private static List<object> Poll(FaxConnectorServiceConfiguration config, out RulesEngine engine)
        {
            using (IFaxServer server = Create(config))
            {
                // The engine goes back through the out parameter, so callers can inspect its queue
                // and status after the server is disposed.
                engine = new RulesEngine(server, null, config);
                // ToList runs the query inside the using block, while the server is still open.
                return server.ExecuteRules(engine).Select(fax => fax.Handle).ToList();
            }
        }

        [Fact]
        public void PingIsValidOnlyWithTheServersNameAndCredentials()
        {
            FaxConnectorServiceConfiguration otherServer = Config();
            otherServer.ServerName = "OTHER";
            // Each tuple pairs a configuration with the status it should give: the right
            // credentials are valid, while a wrong password or another server name is invalid.
            foreach (var pair in new[] { Tuple.Create(Config(), ServerStatus.Valid), Tuple.Create(Config("wrong"), ServerStatus.Invalid), Tuple.Create(otherServer, ServerStatus.Invalid) })
            {
                using (IFaxServer server = Create(pair.Item1))
                {
                    Assert.Equal(pair.Item2, server.Ping());
                    // The server type is the same whether or not the ping succeeds.
                    Assert.Equal(FaxServerType.RightFax, server.FaxServerType);
                }
            }
        }

        [Fact]
        public void ExecuteRulesQueuesEachFaxForTheFirstPermittedRuleThatMatches()
        {
            FaxConnectorServiceConfiguration config = Config();
            FaxRule office = ConfigurationTests.NewRule("Main office");
            FaxRule.RuleCondition fromOffice = new FaxRule.RuleCondition { Operator = FaxRule.RuleCondition.RuleOperator.PhoneNumber, RightFaxProperty = "FromFaxNumber" };
            fromOffice.CompareValues.Add(new FaxRule.RuleCondition.CompareValue("555-0100"));
            office.Conditions.Add(fromOffice);
            // The first rule admits a whole group by its ID, and the next line admits one user
            // from the other group.
            office.Permissions.AddPermission(new PermissionObject("Sales", "SALES", ""));
            office.Permissions.AddPermission(new PermissionObject("Carol Cole", "CAROL", "SUPPORT"));
            FaxRule received = ConfigurationTests.NewRule("Received");
            // A replaced permission set leaves none of its groups behind.
            received.Permissions.PermissionObjects = new HashSet<PermissionObject> { new PermissionObject("Support", "SUPPORT", "") };
            received.Permissions.PermissionObjects = new HashSet<PermissionObject>();
            received.Permissions.AddPermission(new PermissionObject("Sales", "SALES", ""));
            // With NotEquals and two compare values, a fax from the first listed sender fails the
            // condition, as fax 102 shows below.
            FaxRule.RuleCondition notFrom = new FaxRule.RuleCondition { Operator = FaxRule.RuleCondition.RuleOperator.NotEquals, RightFaxProperty = "FromName" };
            notFrom.CompareValues.Add(new FaxRule.RuleCondition.CompareValue("Northwind Supplies"));
            notFrom.CompareValues.Add(new FaxRule.RuleCondition.CompareValue("Contoso Ltd"));
            received.Conditions.Add(notFrom);
            config.Rules.Add(office);
            config.Rules.Add(received);

            RulesEngine engine;
            // 103 is already imported; 104 has status 3; CAROL's 106 matches only the rule that
            // does not grant her; 102 is from Northwind Supplies.
            Assert.Equal(new object[] { 101, 102, 108, 104, 107, 105, 106 }, Poll(config, out engine));

            // The archive queue is private, so it is read through reflection. Its keys are the
            // ArchivalInfo objects of the rules.
            var queue = (Dictionary<FaxRule.ArchivalSettings, List<IFax>>)typeof(RulesEngine).GetField("_archiveQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
            Assert.Equal(2, queue.Count);
            // The first rule that matches wins. Fax 105's FromFaxNumber is "555 0100", yet it
            // matches "555-0100", so the phone comparison ignores separators, and 105 never
            // reaches the second rule.
            Assert.Equal(new object[] { 101, 107, 105 }, queue[office.ArchivalInfo].Select(fax => fax.Handle));
            // ExecuteRules returns every unmarked fax it read, while the queue holds only those
            // that were matched and permitted. Here that is 4 of the 7 handles returned.
            Assert.Equal(new object[] { 108 }, queue[received.ArchivalInfo].Select(fax => fax.Handle));
            // The status counts four users, both in total and currently, and seven processed
            // faxes, the same as the number of handles returned, queued or not.
            Assert.Equal(new long[] { 4, 4, 7 }, new[] { engine.Status.TotalUserCount, engine.Status.CurrentUserCount, engine.Status.FaxesProcessed });
        }

        [Fact]
        public void AMarkedFaxIsSkippedByTheNextPoll()
        {
            FaxConnectorServiceConfiguration config = Config();
            RulesEngine engine;
            using (IFaxServer server = Create(config))
            {
                // Mark is called while the server is still open, so the mark is written to the
                // data copy before Dispose.
                IFax fax = server.ExecuteRules(new RulesEngine(server, null, config)).First(f => (int)f.Handle == 101);
                fax.Mark();
            }

            // A fresh server leaves out 101, which shows the mark was saved in the data and not
            // only in memory.
            Assert.Equal(new object[] { 102, 108, 104, 107, 105, 106 }, Poll(config, out engine));
        }

        [Fact]
        public void MarkFaxesChangesTheMarksOfAUserOrGroupInTheRangeAndOfTheGivenHandles()
        {
            RulesEngine engine;
            using (IFaxServer server = Create(Config()))
            {
                // The call returns 2, and the next poll loses exactly 101 and 102, the user's
                // faxes in that window.
                Assert.Equal(2, server.MarkFaxes(true, new PermissionObject("Alice Archer", "ALICE", "SALES"), new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
                Assert.Equal(new object[] { 108, 104, 107, 105, 106 }, Poll(Config(), out engine));

                // The count is of faxes whose mark actually changed. The group adds three to the
                // three already marked (101, 102 and the imported 103), and clearing all of them
                // then returns 6.
                Assert.Equal(3, server.MarkFaxes(true, new PermissionObject("Sales", "SALES", ""), DateTime.MinValue, DateTime.MaxValue));
                Assert.Equal(6, server.MarkFaxes(false, null, DateTime.MinValue, DateTime.MaxValue));
                // Handles may be int, long or string, and all three forms resolve to faxes.
                Assert.Equal(3, server.MarkFaxesByHandles(true, new List<object> { 101, 104L, "106" }));
                // Only 104 of the two was marked, so clearing both changes one.
                Assert.Equal(1, server.MarkFaxesByHandles(false, new List<object> { 104, 105 }));
            }
            // The final poll leaves out only 101 and 106, the two still marked, and now includes
            // 103, whose mark the clear-all removed.
            Assert.Equal(new object[] { 102, 108, 103, 104, 107, 105 }, Poll(Config(), out engine));
        }

        [Fact]
        public void GetFaxGivesTheFaxByAnyHandleTypeWithItsPropertiesXmlAndImage()
        {
            using (IFaxServer server = Create(Config()))
            {
                // int, long and string handles all find the same fax, and its Handle always comes
                // back as an int.
                foreach (object handle in new object[] { 105, 105L, "105" })
                {
                    using (IFax fax = server.GetFax(handle))
                    {
                        Assert.Equal(105, fax.Handle);
                    }
                }
                using (IFax fax = server.GetFax(105))
                {
                    Assert.Equal(new object[] { new DateTime(2024, 3, 8, 16, 55, 0), 6, "555 0100" }, new object[] { fax.Date, fax.Status, fax.GetPropertyValue("FromFaxNumber") });
                    Assert.Equal("105", XElement.Parse(fax.XML).Attribute("handle").Value);
                    byte[] header = new byte[4];
                    // Single also returns the only attachment stream, and its first four bytes are
                    // read.
                    Assert.Single(fax.Attachments).Read(header, 0, 4);
                    Assert.Equal(new byte[] { 0x49, 0x49, 0x2A, 0 }, header);
                }
                Assert.Equal(new[] { "FromName", "FromFaxNumber", "ToFaxNumber", "Pages" }, server.FaxPropertiesList);
                // An unknown handle gives null rather than an exception.
                Assert.Null(server.GetFax(999));
            }
        }

        [Fact]
        public void PermissionObjectsAreTheGroupsAndTheirUsers()
        {
            using (IFaxServer server = Create(Config()))
            {
                // SetEquals ignores order. Groups have an empty third argument, while users have
                // an empty first argument and their group ID as the third.
                Assert.True(server.PermissionObjects.SetEquals(new[]
                {
                    new PermissionObject("Sales", "SALES", ""), new PermissionObject("Support", "SUPPORT", ""),
                    new PermissionObject("", "ALICE", "SALES"), new PermissionObject("", "BOB", "SALES"),
                    new PermissionObject("", "CAROL", "SUPPORT"), new PermissionObject("", "ADMIN", "SUPPORT")
                }));
                // UserList holds only user IDs, and they are compared in a fixed order.
                Assert.Equal(new[] { "ALICE", "BOB", "CAROL", "ADMIN" }, server.UserList);
            }
        }
    }
}
