// Stand-in for the DMS application server that OnBaseServer reaches at the configuration's
// OnBaseURL. It listens on http://127.0.0.1:PORT/, reads the request lists written in the XML form
// of stubs/Meldanix.Types and answers the requests OnBaseServer sends from a data file of users,
// document types with their keyword records, and scan queues (dms.xml). Uploaded files, stored
// documents and batches go into a storage folder: uploads/, documents/ and index.xml, the index
// of every document (type, keyword values, batch, pages) and batch (queue, status, closed).
//
//   mono DmsServer.exe PORT [DATAFILE] [STORAGEFOLDER]
//
// The data file and the storage folder default to dms.xml and storage/ next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Meldanix.Types;

namespace DmsServer
{
    public class ApplicationServer
    {
        private readonly XElement _data;
        private readonly string _storage;
        private readonly string _indexFile;
        private readonly XElement _index;
        private HttpListener _listener;

        public ApplicationServer(string dataFile, string storageFolder)
        {
            _data = XElement.Load(dataFile);
            _storage = storageFolder;
            Directory.CreateDirectory(Path.Combine(storageFolder, "uploads"));
            Directory.CreateDirectory(Path.Combine(storageFolder, "documents"));
            _indexFile = Path.Combine(storageFolder, "index.xml");
            _index = File.Exists(_indexFile) ? XElement.Load(_indexFile) : new XElement("index");
        }

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: DmsServer.exe PORT [DATAFILE] [STORAGEFOLDER]");
                return;
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string storage = args.Length > 2 ? args[2] : Path.Combine(folder, "storage");
            ApplicationServer server = new ApplicationServer(args.Length > 1 ? args[1] : Path.Combine(folder, "dms.xml"), storage);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("DMS stand-in on http://127.0.0.1:{0}/, storage in {1}. Ctrl+C ends it.", args[0], Path.GetFullPath(storage));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (HttpListenerResponse http = context.Response)
                {
                    // Mono's listener closes a kept-alive connection by a pool timer 15 s after its
                    // answer, even when the next request came in before and waits for a pool
                    // thread; so each answer closes its connection.
                    http.KeepAlive = false;
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        ResponseList responses = new ResponseList();
                        responses.AddRange(WireFormat.ReadRequests(XElement.Parse(body)).Select(answer));
                        byte[] answerBytes = Encoding.UTF8.GetBytes(WireFormat.Write(responses).ToString());
                        http.ContentType = "text/xml; charset=utf-8";
                        http.OutputStream.Write(answerBytes, 0, answerBytes.Length);
                    }
                    catch (Exception)
                    {
                        http.StatusCode = 400;
                    }
                }
            }
        }

        private Response answer(Request request)
        {
            Response response = new Response { Name = request.Name };
            try
            {
                Dictionary<string, object> token = request.AuthenticationToken.Parameters.Values;
                object user, password;
                token.TryGetValue("username", out user);
                token.TryGetValue("password", out password);
                if (!_data.Element("users").Elements("user").Any(u => (string)u.Attribute("name") == user as string && (string)u.Attribute("password") == password as string))
                {
                    throw new InvalidOperationException("Invalid user name or password.");
                }
                Dictionary<string, object> p = request.Parameters.Values;
                switch (request.Name)
                {
                    case "Ping":
                        break;
                    case "GetDocumentTypes":
                        response.AddParameter("documentTypes", documentTypes(_data.Element("documentTypes").Elements("documentType")));
                        break;
                    case "GetScanQueues":
                        response.AddParameter("scanQueues", list("scanQueues", _data.Element("scanQueues").Elements("scanQueue").Select(q => element("scanQueue", "ID", (long)q.Attribute("id"), "Name", (string)q.Attribute("name")))));
                        break;
                    case "GetDocumentTypesForScanQueue":
                        response.AddParameter("documentTypes", documentTypes(find("scanQueue", p["ScanQueueID"]).Elements("documentType").Select(d => find("documentType", (long)d.Attribute("id")))));
                        break;
                    case "GetKeywordTypeRecordsForDocumentType":
                        response.AddParameter("keywordRecordList", list("keywordRecords", find("documentType", p["docTypeID"]).Elements("keywordRecord").Select(r =>
                            element("keywordRecord", "ID", (long)r.Attribute("id"), "Name", (string)r.Attribute("name"), "KeywordTypes", list("keywordTypes", r.Elements("keywordType").Select(k =>
                                element("keywordType", "ID", (long)k.Attribute("id"), "Name", (string)k.Attribute("name"), "DataLength", (long)k.Attribute("length"))))))));
                        break;
                    case "UploadFileData":
                        string handle = (string)p["fhId"];
                        if (string.IsNullOrEmpty(handle))
                        {
                            handle = Guid.NewGuid().ToString("N") + Path.GetExtension((string)p["fName"]);
                        }
                        else
                        {
                            uploadedFile(handle);
                        }
                        byte[] data = Convert.FromBase64String((string)p["fd"]);
                        using (FileStream file = new FileStream(Path.Combine(_storage, "uploads", handle), FileMode.Append))
                        {
                            file.Write(data, 0, data.Length);
                        }
                        response.AddParameter("fhId", handle);
                        break;
                    case "StoreDocument":
                        storeDocument(p, response);
                        break;
                    case "CloseBatch":
                        XElement batch = openBatch(p["batchID"]);
                        batch.SetAttributeValue("closed", true);
                        batch.SetAttributeValue("transitioned", Convert.ToBoolean(p["trnbtch"]));
                        _index.Save(_indexFile);
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("Unknown request '{0}'.", request.Name));
                }
            }
            catch (Exception e)
            {
                response.Error = e.Message;
            }
            return response;
        }

        /// <summary>
        /// Stores a document of the behaviors' type (dtID) with the uploaded files of pdList as its
        /// pages and the keyword values of krList; with a scan queue (sqID) it joins a batch.
        /// Everything is checked before any file is moved or the index changed.
        /// </summary>
        private void storeDocument(Dictionary<string, object> p, Response response)
        {
            Dictionary<string, object> behaviors = ((Element)p["behaviors"]).Properties;
            XElement type = find("documentType", behaviors["dtID"]);
            long docId = nextID("document");
            XElement document = new XElement("document", new XAttribute("id", docId), new XAttribute("documentType", type.Attribute("id").Value),
                new XAttribute("documentTypeName", type.Attribute("name").Value), new XAttribute("fileType", behaviors["ftID"]), new XAttribute("stored", DateTime.Now));
            foreach (Element record in (ElementList)p["krList"])
            {
                // A record ID of 0 (the standalone keywords) is sent as -1.
                long recordID = Convert.ToInt64(record.Properties["gID"]);
                XElement recordType = type.Elements("keywordRecord").FirstOrDefault(r => (long)r.Attribute("id") == (recordID == -1 ? 0 : recordID))
                    ?? throw new InvalidOperationException(string.Format("Unknown keyword record {0} of document type {1}.", recordID, docTypeID(type)));
                XElement stored = new XElement("keywordRecord", new XAttribute("id", recordType.Attribute("id").Value), new XAttribute("name", recordType.Attribute("name").Value));
                foreach (Element keyword in (ElementList)record.Properties["kList"])
                {
                    long id = Convert.ToInt64(keyword.Properties["id"]);
                    XElement keywordType = recordType.Elements("keywordType").FirstOrDefault(k => (long)k.Attribute("id") == id)
                        ?? throw new InvalidOperationException(string.Format("Unknown keyword type {0} in keyword record {1}.", id, recordID));
                    stored.Add(new XElement("keyword", new XAttribute("id", id), new XAttribute("name", keywordType.Attribute("name").Value), Convert.ToString(keyword.Properties["value"])));
                }
                document.Add(stored);
            }
            List<string> pages = ((ElementList)p["pdList"]).Select(page => uploadedFile((string)page.Properties["fhId"])).ToList();

            XElement batch = null;
            object queueID;
            if (behaviors.TryGetValue("sqID", out queueID))
            {
                XElement queue = find("scanQueue", queueID);
                if (!queue.Elements("documentType").Any(d => (long)d.Attribute("id") == docTypeID(type)))
                {
                    throw new InvalidOperationException(string.Format("Document type {0} does not belong to scan queue {1}.", docTypeID(type), queueID));
                }
                object batchID;
                if (behaviors.TryGetValue("btchID", out batchID))
                {
                    batch = openBatch(batchID);
                    if ((long)batch.Attribute("scanQueue") != Convert.ToInt64(queueID))
                    {
                        throw new InvalidOperationException(string.Format("Batch {0} belongs to another scan queue.", batchID));
                    }
                }
                else if (flag(behaviors, "crbtch"))
                {
                    batch = new XElement("batch", new XAttribute("id", nextID("batch")), new XAttribute("scanQueue", queueID), new XAttribute("scanQueueName", queue.Attribute("name").Value),
                        new XAttribute("status", behaviors["btchsts"]), new XAttribute("closed", flag(behaviors, "clbtch")), new XAttribute("transitioned", flag(behaviors, "trnbtch")));
                    _index.Add(batch);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("No batch given for scan queue {0}.", queueID));
                }
                document.Add(new XAttribute("batch", batch.Attribute("id").Value), new XAttribute("status", behaviors["dcsts"]));
            }

            for (int i = 0; i < pages.Count; i++)
            {
                string file = string.Format("{0}-{1}{2}", docId, i + 1, Path.GetExtension(pages[i]));
                File.Move(pages[i], Path.Combine(_storage, "documents", file));
                document.Add(new XElement("page", new XAttribute("file", "documents/" + file)));
            }
            _index.Add(document);
            _index.Save(_indexFile);
            response.AddParameter("docId", docId);
            response.AddParameter("btchID", batch == null ? 0L : (long)batch.Attribute("id"));
        }

        private ElementList documentTypes(IEnumerable<XElement> types)
        {
            return list("documentTypes", types.Select(t => element("documentType", "ID", docTypeID(t), "Name", (string)t.Attribute("name"), "Renditionable", (bool)t.Attribute("renditionable"))));
        }

        private static long docTypeID(XElement type)
        {
            return (long)type.Attribute("id");
        }

        private XElement find(string kind, object id)
        {
            return _data.Element(kind + "s").Elements(kind).FirstOrDefault(e => (long)e.Attribute("id") == Convert.ToInt64(id))
                ?? throw new InvalidOperationException(string.Format("Unknown {0} ID {1}.", kind, id));
        }

        private XElement openBatch(object id)
        {
            XElement batch = _index.Elements("batch").FirstOrDefault(b => (long)b.Attribute("id") == Convert.ToInt64(id));
            if (batch == null || (bool)batch.Attribute("closed"))
            {
                throw new InvalidOperationException(string.Format("Batch {0} is unknown or closed.", id));
            }
            return batch;
        }

        private string uploadedFile(string handle)
        {
            string path = Path.Combine(_storage, "uploads", Path.GetFileName(handle ?? ""));
            if (string.IsNullOrEmpty(handle) || Path.GetFileName(handle) != handle || !File.Exists(path))
            {
                throw new InvalidOperationException(string.Format("Unknown file handle '{0}'.", handle));
            }
            return path;
        }

        private long nextID(string kind)
        {
            return _index.Elements(kind).Select(e => (long)e.Attribute("id")).DefaultIfEmpty().Max() + 1;
        }

        private static bool flag(Dictionary<string, object> values, string name)
        {
            object value;
            return values.TryGetValue(name, out value) && Convert.ToBoolean(value);
        }

        private static ElementList list(string type, IEnumerable<Element> elements)
        {
            ElementList result = new ElementList { CollectionType = type };
            result.AddRange(elements);
            return result;
        }

        private static Element element(string name, params object[] properties)
        {
            Element result = new Element { Name = name };
            for (int i = 0; i < properties.Length; i += 2)
            {
                result.Properties.Add((string)properties[i], properties[i + 1]);
            }
            return result;
        }
    }
}
