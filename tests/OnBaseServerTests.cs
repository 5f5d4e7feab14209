/*
 * Runs the document server client against an in-process ApplicationServer started on a free local
 * port. The server reads its definitions from dms.xml beside the test binaries and writes stored
 * documents to a fresh temp folder. Tests cover login through Ping, the lookup lists, and how
 * ArchiveFaxes uploads faxes: one shared batch or one batch per document, the extra XML document,
 * keyword values, marking, and what comes back when a fax cannot be archived. Each archive test
 * checks its results by loading the index.xml that the server writes into its storage folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DmsServer;
using Meldanix.Integrations.Fax;
using Meldanix.Integrations.Fax.Interfaces;
using Xunit;

namespace FaxConnector.Tests
{
    public class OnBaseServerTests : IDisposable
    {
        /// <summary>
        /// Each test instance has its own storage folder, which Dispose removes with its contents.
        /// </summary>
        private readonly string _storage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly ApplicationServer _server;
        private readonly string _url;

        public OnBaseServerTests()
        {
            // OnBaseServer logs its failures through Diagnostics.Log, which is null until the
            // service sets the event log.
            Diagnostics.EventLog = new System.Diagnostics.EventLog("Application");
            int port = ServiceHarness.FreePort();
            _server = new ApplicationServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dms.xml"), _storage);
            _server.Start(port);
            // The URL uses the same port the server was started on.
            _url = string.Format("http://127.0.0.1:{0}/", port);
        }

        public void Dispose()
        {
            // The server is stopped before its storage folder is deleted.
            _server.Stop();
            Directory.Delete(_storage, true);
        }

        [Fact]
        public void PingIsValidOnlyWithTheRightPassword()
        {
            Assert.Equal(ServerStatus.Valid, new OnBaseServer(_url, "admin", "secret").Ping());
            Assert.Equal(ServerStatus.Invalid, new OnBaseServer(_url, "admin", "wrong").Ping());
        }

        [Fact]
        public void LookUpsReadTheServersData()
        {
            OnBaseServer dms = new OnBaseServer(_url, "admin", "secret");

            // Each document type is flattened to its ID, name and rendition flag, so the whole
            // list is compared in order in one assertion.
            Assert.Equal(new[] { "101 Fax Image True", "102 Fax XML False", "103 Correspondence True" }, dms.DocumentTypes.Select(t => t.ID + " " + t.Name + " " + t.Renditionable));
            Assert.Equal(new[] { "7 Fax Intake", "8 Mail Room" }, dms.ScanQueues.Select(q => q.ID + " " + q.Name));
            // Queue 8 lists only types 101 and 103, and an unknown queue such as 99 throws instead
            // of giving an empty list.
            Assert.Equal(new long[] { 101, 103 }, dms.GetDocumentTypesForScanQueue(8).Select(t => t.ID));
            Assert.Throws<InvalidOperationException>(() => dms.GetDocumentTypesForScanQueue(99));
            Dictionary<long, OnBaseServer.KeywordRecord> records = dms.GetKeywordRecordMapForDocumentType(101);
            // The keys are record IDs, with -1 next to 3. The mappings in archivalSettings use
            // RecordID -1 for keyword 11.
            Assert.Equal(new long[] { -1, 3 }, records.Keys);
            Assert.Equal(new[] { "11 Fax Number 20", "12 Sender 50" }, records[-1].Keywords.Select(k => k.ID + " " + k.Name + " " + k.Length));
        }

        [Fact]
        public void ArchivedFaxesShareOneBatchThatIsClosedAfterwards()
        {
            byte[] image = new byte[40000];
            new Random(1).NextBytes(image);
            TestFax first = new TestFax("F1", image), second = new TestFax("F2", new byte[] { 1, 2, 3 });
            // No separate batches are requested, so both faxes share one batch. Type 102 adds an
            // XML document for each fax.
            FaxRule.ArchivalSettings settings = archivalSettings(new FaxRule.ArchivalSettings.OnBaseScanQueue { ID = 7, InitialStatus = 2 }, 102);

            // An empty list back means every fax was archived.
            Assert.Empty(new OnBaseServer(_url, "admin", "secret").ArchiveFaxes(engine(), settings, new List<IFax> { first, second }));

            Assert.True(first.Marked && second.Marked);
            XElement index = XElement.Load(Path.Combine(_storage, "index.xml"));
            XElement batch = Assert.Single(index.Elements("batch"));
            // The shared batch takes the queue's ID and initial status, and after the upload it is
            // closed and transitioned.
            Assert.Equal(new[] { "7", "2", "true", "true" }, new[] { "scanQueue", "status", "closed", "transitioned" }.Select(a => batch.Attribute(a).Value));
            // F1 yields a type 101 document in batch 1 with status 0. Its keyword 11 holds
            // GetPropertyValue of ToFaxNumber and sits under record id 0, even though the mapping
            // says -1, while the static text goes under record 3. F1 then yields a type 102
            // document with no batch or status, whose keyword 24 holds the handle.
            Assert.Equal(new[] { "101 1 0 0/11=ToFaxNumber of F1 3/13=Billing", "102   0/24=F1", "101 1 0 0/11=ToFaxNumber of F2 3/13=Billing", "102   0/24=F2" },
                index.Elements("document").Select(d => string.Join(" ", new[] { (string)d.Attribute("documentType"), (string)d.Attribute("batch"), (string)d.Attribute("status") }
                    .Concat(d.Descendants("keyword").Select(k => k.Parent.Attribute("id").Value + "/" + k.Attribute("id").Value + "=" + k.Value)))));
            // Page files are taken in document order, so index 0 is the first fax's image and
            // index 1 is its XML.
            string[] pages = index.Descendants("page").Select(p => Path.Combine(_storage, p.Attribute("file").Value)).ToArray();
            Assert.Equal(image, File.ReadAllBytes(pages[0]));
            Assert.Equal(first.XML, File.ReadAllText(pages[1]));
        }

        [Fact]
        public void SeparateBatchesAreClosedAsTheyAreCreated()
        {
            // With separate batches and an XML document type of 0, each fax gets its own batch and
            // no XML document.
            FaxRule.ArchivalSettings settings = archivalSettings(new FaxRule.ArchivalSettings.OnBaseScanQueue { ID = 7, AddDocumentsToSeparateBatches = true }, 0);

            new OnBaseServer(_url, "admin", "secret").ArchiveFaxes(engine(), settings, new List<IFax> { new TestFax("F1", new byte[] { 1 }), new TestFax("F2", new byte[] { 2 }) });

            XElement index = XElement.Load(Path.Combine(_storage, "index.xml"));
            // Batches are numbered 1 and 2, each at status 0 because InitialStatus is left unset,
            // and both are closed and transitioned.
            Assert.Equal(new[] { "1 0 true true", "2 0 true true" }, index.Elements("batch").Select(b => string.Join(" ", new[] { "id", "status", "closed", "transitioned" }.Select(a => b.Attribute(a).Value))));
            // Each document points to its own batch and has status 1, whereas the documents in the
            // shared batch had status 0.
            Assert.Equal(new[] { "1 1", "2 1" }, index.Elements("document").Select(d => d.Attribute("batch").Value + " " + d.Attribute("status").Value));
        }

        [Fact]
        public void AFaxWithoutImagesOrWhoseUploadFailsIsNotArchived()
        {
            // A null image gives a fax with no attachments at all.
            TestFax empty = new TestFax("F1", null);
            BreakingStream breaking = new BreakingStream();
            TestFax broken = new TestFax("F3", null) { Attachment = breaking };
            FaxRule.ArchivalSettings settings = archivalSettings(new FaxRule.ArchivalSettings.OnBaseScanQueue(), 0);

            // F2 comes last, so failures earlier in the list do not stop the faxes after them.
            List<IFax> notArchived = new OnBaseServer(_url, "admin", "secret").ArchiveFaxes(engine(), settings, new List<IFax> { empty, broken, new TestFax("F2", new byte[] { 2 }) });

            // Faxes that fail come back in input order and stay unmarked, and the broken stream is
            // still disposed.
            Assert.Equal(new IFax[] { empty, broken }, notArchived);
            Assert.False(empty.Marked || broken.Marked);
            Assert.True(breaking.Disposed);
            XElement document = Assert.Single(XElement.Load(Path.Combine(_storage, "index.xml")).Elements("document"));
            // With a default scan queue, the single stored document, from F2, has no batch
            // attribute.
            Assert.Null(document.Attribute("batch"));
        }

        private static RulesEngine engine()
        {
            // The engine has no fax server, a null second argument and an empty configuration.
            RulesEngine engine = new RulesEngine(null, null, new FaxConnectorServiceConfiguration());
            // An empty handler is subscribed, so any activity reported during archiving is
            // received and ignored.
            engine.ActivityChanged += (sender, e) => { };
            return engine;
        }

        private static FaxRule.ArchivalSettings archivalSettings(FaxRule.ArchivalSettings.OnBaseScanQueue queue, long faxXMLDocumentTypeID)
        {
            // Documents are always archived as type 101. Keyword 11 takes the fax's ToFaxNumber
            // property under record -1, and keyword 13 takes the static text in FaxProperty under
            // record 3.
            return new FaxRule.ArchivalSettings
            {
                ArchiveDocumentTypeID = 101,
                FaxXMLDocumentTypeID = faxXMLDocumentTypeID,
                ScanQueue = queue,
                KeywordMappings = new List<FaxRule.ArchivalSettings.KeywordMapping>
                {
                    new FaxRule.ArchivalSettings.KeywordMapping { Type = FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty, FaxProperty = "ToFaxNumber", RecordID = -1, ID = 11 },
                    new FaxRule.ArchivalSettings.KeywordMapping { Type = FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static, FaxProperty = "Billing", RecordID = 3, ID = 13 }
                }
            };
        }

        /// <summary>
        /// Property values are built from the property name and the handle, so each stored keyword
        /// shows which fax and property it came from. Mark only sets Marked.
        /// </summary>
        private class TestFax : IFax
        {
            public TestFax(string handle, byte[] image)
            {
                Handle = handle;
                Attachment = image == null ? null : new MemoryStream(image);
            }

            public object Handle { get; private set; }
            public Stream Attachment { get; set; }
            /// <summary>
            /// Each access builds a new list, which holds the attachment only when one is set.
            /// </summary>
            public List<Stream> Attachments { get { return Attachment == null ? new List<Stream>() : new List<Stream> { Attachment }; } }
            public string XML { get { return "<fax handle=\"" + Handle + "\" />"; } }
            public bool Marked { get; private set; }
            public void Mark() { Marked = true; }
            public string GetPropertyValue(string propertyName) { return propertyName + " of " + Handle; }
            public DateTime Date { get { return DateTime.Today; } }
            public int Status { get { return 6; } }
            public void Dispose() { }
        }

        /// <summary>
        /// An image whose reading breaks off after its first chunk.
        /// </summary>
        private class BreakingStream : MemoryStream
        {
            public BreakingStream() : base(new byte[40000]) { }

            public bool Disposed { get; private set; }

            /// <summary>
            /// The first read at position zero succeeds, and any read after the position has moved
            /// throws IOException.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (Position > 0)
                {
                    throw new IOException("The connection to the image share was lost.");
                }
                return base.Read(buffer, offset, count);
            }

            /// <summary>
            /// Disposal is recorded so the test can check that archiving released the stream of a
            /// fax that failed.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
