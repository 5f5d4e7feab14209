/*
 * Checks that a service configuration survives being saved to XML and read back, that null or
 * empty XML gives a fresh configuration, and that the processing date range reaches each rule and
 * filters faxes by date. NewRule builds a minimal enabled rule and SampleConfiguration fills one
 * such rule with every kind of setting. Both helpers are internal so the other test classes can
 * reuse them. Every round trip passes the output of SaveToXML to the constructor that takes an XML
 * string.
 */
using System;
using System.Collections.Generic;
using Meldanix.Integrations.Fax;
using Xunit;

namespace FaxConnector.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Every collection and nested settings object is created here, so callers can add
        /// conditions, permissions and mappings without null checks. The only status listed to
        /// archive is 6, and the two document type IDs are fixed at 101 and 102.
        /// </summary>
        internal static FaxRule NewRule(string name)
        {
            FaxRule rule = new FaxRule
            {
                Name = name,
                Enabled = true,
                FaxStatusesToArchive = new List<int> { 6 },
                Conditions = new List<FaxRule.RuleCondition>(),
                Permissions = new FaxRule.RulePermissions(),
                ArchivalInfo = new FaxRule.ArchivalSettings
                {
                    ArchiveDocumentTypeID = 101,
                    FaxXMLDocumentTypeID = 102,
                    ScanQueue = new FaxRule.ArchivalSettings.OnBaseScanQueue(),
                    KeywordMappings = new List<FaxRule.ArchivalSettings.KeywordMapping>()
                }
            };
            return rule;
        }

        /// <summary>
        /// A configuration with one rule that has a condition, a group permission, a scan queue
        /// and a static keyword mapping.
        /// </summary>
        internal static FaxConnectorServiceConfiguration SampleConfiguration()
        {
            FaxConnectorServiceConfiguration config = new FaxConnectorServiceConfiguration
            {
                OnBaseURL = "http://127.0.0.1:8090/", OnBaseUserName = "admin", OnBasePassword = "pw",
                ServerName = "FAXSERVER", RightFaxUserName = "sysadmin", RightFaxPassword = "fx", UseNTAuthentication = true,
                PollingInterval = 5, ProcessOnStart = true, Name = "Main"
            };
            FaxRule rule = NewRule("Invoices");
            FaxRule.RuleCondition condition = new FaxRule.RuleCondition { Operator = FaxRule.RuleCondition.RuleOperator.PhoneNumber, RightFaxProperty = "ToFaxNumber" };
            condition.CompareValues.Add(new FaxRule.RuleCondition.CompareValue("555-0100"));
            rule.Conditions.Add(condition);
            // The grant names a group, with an empty third argument. The round-trip test then
            // allows a user whose third argument is that group, so a user's membership is taken
            // from that field.
            rule.Permissions.AddPermission(new PermissionObject("Sales", "SALES", ""));
            // This replaces the empty queue from NewRule. TransitionBatch is never set here, yet
            // the round-trip test expects it to read back as true.
            rule.ArchivalInfo.ScanQueue = new FaxRule.ArchivalSettings.OnBaseScanQueue { ID = 7, InitialStatus = 2, AddDocumentsToSeparateBatches = true };
            rule.ArchivalInfo.KeywordMappings.Add(new FaxRule.ArchivalSettings.KeywordMapping { Type = FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static, FaxProperty = "Fax", ID = 11, RecordID = 3 });
            config.Rules.Add(rule);
            return config;
        }

        [Fact]
        public void XmlRoundTripKeepsTheConfigurationAndItsRules()
        {
            FaxConnectorServiceConfiguration config = SampleConfiguration();

            // The configuration that is read is a separate instance, so every value checked below
            // must have passed through the serialised text.
            FaxConnectorServiceConfiguration read = new FaxConnectorServiceConfiguration(config.SaveToXML());

            // A configuration parsed from non-empty XML is not new, unlike the null and empty
            // cases in the next test.
            Assert.False(read.IsNew);
            // Two object arrays are compared so that all ten connection and polling values are
            // checked in one assertion, and both arrays must list them in the same order.
            Assert.Equal(new object[] { "http://127.0.0.1:8090/", "admin", "pw", "FAXSERVER", "sysadmin", "fx", true, 5, true, "Main" },
                new object[] { read.OnBaseURL, read.OnBaseUserName, read.OnBasePassword, read.ServerName, read.RightFaxUserName, read.RightFaxPassword, read.UseNTAuthentication, read.PollingInterval, read.ProcessOnStart, read.Name });
            // Single also fails if reading duplicated the rule, and it returns that rule for the
            // checks below.
            FaxRule back = Assert.Single(read.Rules);
            Assert.Equal("Invoices", back.Name);
            Assert.Equal(new List<int> { 6 }, back.FaxStatusesToArchive);
            Assert.Equal(FaxRule.RuleCondition.RuleOperator.PhoneNumber, back.Conditions[0].Operator);
            Assert.Equal("555-0100", back.Conditions[0].CompareValues[0].Value);
            Assert.True(back.Permissions.HasPermission(new PermissionObject("Ann", "ANN", "SALES")));
            Assert.Equal(7, back.ArchivalInfo.ScanQueue.ID);
            Assert.True(back.ArchivalInfo.ScanQueue.TransitionBatch);
            Assert.Equal(FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static, back.ArchivalInfo.KeywordMappings[0].Type);
            Assert.Equal(3, back.ArchivalInfo.KeywordMappings[0].RecordID);
        }

        [Fact]
        public void EmptyXmlGivesANewConfiguration()
        {
            // Null and the empty string are both read as no stored configuration, and both give an
            // empty rule list.
            foreach (string xml in new[] { null, "" })
            {
                FaxConnectorServiceConfiguration config = new FaxConnectorServiceConfiguration(xml);
                Assert.True(config.IsNew);
                Assert.Empty(config.Rules);
            }
        }

        [Fact]
        public void TheProcessingDateRangeReachesEachRule()
        {
            // Only the start is set, and the rule reads back DateTime.MaxValue as its end, so the
            // range is open-ended.
            FaxConnectorServiceConfiguration config = new FaxConnectorServiceConfiguration { ProcessStartDate = new DateTime(2026, 1, 1) };
            FaxRule rule = NewRule("Dated");
            // The rule opts in to the range, and the filter checked below runs with this flag set.
            rule.HonorProcessDateRange = true;
            config.Rules.Add(rule);

            // The range is read from the rule that came back from XML, not from the configuration.
            FaxRule read = new FaxConnectorServiceConfiguration(config.SaveToXML()).Rules[0];

            Assert.Equal(new DateTime(2026, 1, 1), read.ProcessStartDate);
            Assert.Equal(DateTime.MaxValue, read.ProcessEndDate);
            List<Meldanix.Integrations.Fax.Interfaces.IFax> faxes = new List<Meldanix.Integrations.Fax.Interfaces.IFax>
            {
                new DatedFax(new DateTime(2025, 12, 31)), new DatedFax(new DateTime(2026, 1, 1)), new DatedFax(new DateTime(2030, 1, 1))
            };
            // The engine is given no fax server and a null second argument; Execute is called with
            // only the configuration and the rule behind it.
            RulesEngine engine = new RulesEngine(null, null, config);
            // The fax dated one day before the start is dropped and the fax dated on the start is
            // kept, so the lower bound is inclusive. The late fax passes because the end is
            // DateTime.MaxValue. The kept faxes come back in input order.
            Assert.Equal(new[] { faxes[1], faxes[2] }, read.Execute(engine, faxes));
        }

        /// <summary>
        /// A minimal fax whose only varying value is its date, which also serves as its handle. It
        /// always reports status 6, the one status NewRule lists to archive.
        /// </summary>
        private class DatedFax : Meldanix.Integrations.Fax.Interfaces.IFax
        {
            public DatedFax(DateTime date) { Date = date; }
            public DateTime Date { get; private set; }
            public int Status { get { return 6; } }
            public object Handle { get { return Date; } }
            public List<System.IO.Stream> Attachments { get { return null; } }
            public string XML { get { return null; } }
            public void Mark() { }
            public string GetPropertyValue(string propertyName) { return null; }
            public void Dispose() { }
        }
    }
}
