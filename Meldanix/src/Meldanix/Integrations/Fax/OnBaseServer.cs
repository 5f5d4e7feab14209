/*
 * Talks to an OnBase Application Server through SoapServiceClient. Every call is a single Request
 * built by createRequest and run by executeRequest, which carry the stored URL and credentials.
 * ArchiveFaxes drives the main path: for each fax it collects the image streams, uploads them in
 * 32768-byte base64 chunks through uploadFilesAndDispose, builds keyword records from the rule's
 * mappings, stores the document with storeDocument, optionally stores the fax XML, and finally
 * closes the shared batch. The lookup members fetch document types, scan queues and keyword
 * records, and the two properties cache their first complete result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Meldanix.Types;
using System.IO;
using Meldanix.Integrations.Fax.Interfaces;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// Encapsulates communication with OnBase server using HTTP POST
    /// </summary>
    public class OnBaseServer
    {
        /// <summary>
        /// Each upload chunk holds at most this many raw bytes. Base64 makes the sent text larger,
        /// so 32768 bytes become ceil(32768/3)*4 = 43692 characters.
        /// </summary>
        const int BUFFER_SIZE = 32768;
        /// <summary>
        /// One buffer is reused for every chunk of every upload, so an instance must not run two
        /// uploads at the same time.
        /// </summary>
        byte[] _buffer = new byte[BUFFER_SIZE];
        string _URI = String.Empty;
        string _userName = String.Empty;
        string _password = String.Empty;
        /// <summary>
        /// Stays null until DocumentTypes first parses a full response, and from then on caches
        /// that list for the life of the instance.
        /// </summary>
        List<DocumentType> _DocumentTypes = null;
        /// <summary>
        /// Follows the same rule as _DocumentTypes, but is filled by ScanQueues.
        /// </summary>
        List<ScanQueue> _scanQueueList = null;

        #region Constructors

        /// <summary>
        /// The connection settings are copied once, so later changes to config are not seen by this
        /// instance.
        /// </summary>
        public OnBaseServer(FaxConnectorServiceConfiguration config)
        {
            _URI = config.OnBaseURL;
            _userName = config.OnBaseUserName;
            _password = config.OnBasePassword;
        }

        public OnBaseServer(string serviceURI, string userName, string password)
        {
            _URI = serviceURI;
            _userName = userName;
            _password = password;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an AppSrver Request object
        /// </summary>
        /// <param name="requestName">Name of the request (i.e. "UploadFile")</param>
        /// <returns>A request object from Meldanix.Types to be passed to OnBase Application Server</returns>
        private Request createRequest(string requestName)
        {
            // The token is rebuilt for every request, so each call carries the user name and
            // password itself.
            AuthenticationToken oToken = new AuthenticationToken();
            oToken.AddParameter("username", _userName);
            oToken.AddParameter("password", _password);
            oToken.AddParameter("trustedAPI", "ServiceLogin:true");
            Request request = new Request();
            request.AuthenticationToken = oToken;
            // Every request goes to the same service provider, and only Name selects the
            // operation.
            request.ServiceProvider = "FaxIntegration";
            request.Name = requestName;
            return request;
        }

        /// <summary>
        /// Executes a request against the OnBase Application Server
        /// </summary>
        /// <param name="request">The request to execute</param>
        /// <returns>The response from the server</returns>
        private Response executeRequest(Request request)
        {
            // The server call takes a list, but only one request is sent and only the first
            // response is read.
            RequestList reqList = new RequestList();
            reqList.Add(request);
            // A new client with a fresh DesktopClientState is obtained for each call.
            SoapServiceClient client = SoapServiceClient.GetServiceClient(_URI, new DesktopClientState(), "");
            ResponseList respList = (ResponseList)client.Execute(reqList);
            Response response = (Response)respList[0];
            // Validate runs before any caller reads parameters from the response.
            response.Validate();
            return response;
        }

        /// <summary>
        /// Uploads a collection of files incrementally, returning an ElementList filled with file handles
        /// </summary>
        private ElementList uploadFilesAndDispose(List<System.IO.Stream> fileStreamList, string extension)
        {
            // Create a document data element to pass along to the appropriate archiving request
            ElementList docData = new ElementList();
            // The fileHandles collection type and the fileHandle element names form the list that
            // storeDocument sends as pdList.
            docData.CollectionType = "fileHandles";
            // One Guid value is created for the whole call and sent with every chunk of every
            // file.
            Guid g = new Guid();
            try
            {
                foreach (System.IO.Stream fileStream in fileStreamList)
                {
                    // The handle starts empty and is replaced by the fhId from each response, so
                    // every chunk after the first sends the handle the server returned for the one
                    // before it. Example: a 70000-byte file goes out as 32768, 32768 and 4464
                    // bytes in three requests.
                    string fileHandle = string.Empty;
                    Int32 bytesRead;
                    // Read may return fewer bytes than asked for, so only bytesRead bytes are
                    // encoded. The loop ends when Read returns 0.
                    while ((bytesRead = fileStream.Read(_buffer, 0, _buffer.Length)) > 0)
                    {
                        Request uploadRequest = createRequest("UploadFileData");
                        uploadRequest.AddParameter("fhId", fileHandle);
                        uploadRequest.AddParameter("gId", g.ToString());
                        // Only the extension of this name varies, and the callers here pass tiff
                        // or xml.
                        uploadRequest.AddParameter("fName", "temp." + extension);
                        string b64 = Convert.ToBase64String(_buffer, 0, bytesRead);
                        uploadRequest.AddParameter("fd", b64);
                        Response uploadResponse = executeRequest(uploadRequest);
                        fileHandle = ((((ParameterizedObject)uploadResponse).Parameters.Values["fhId"]) as String);
                    }
                    // A stream that yields no bytes still adds an element, with an empty fhId.
                    Element docElement = new Element();
                    docElement.Properties.Add("fhId", fileHandle);
                    docElement.Name = "fileHandle";
                    docData.Add(docElement);
                    // Each stream is freed as soon as it is uploaded. The finally block disposes
                    // it again, which a Stream allows.
                    fileStream.Dispose();
                }
            }
            finally
            {
                // A failed upload leaves no stream of the list open.
                foreach (System.IO.Stream fileStream in fileStreamList)
                {
                    // This also runs after success, so the caller never gets any of its streams
                    // back open.
                    fileStream.Dispose();
                }
            }
            return docData;
        }

        /// <summary>
        /// Internal structure used for tracking important OnBase information about a stored document
        /// </summary>
        private class ArchivedDocument
        {
            /// <summary>
            /// Zero means the store failed, and ArchiveFaxes checks it to decide whether the fax
            /// counts as archived.
            /// </summary>
            public Int64 ID
            {
                get;
                set;
            }

            /// <summary>
            /// Stays zero unless a document was stored with a scan queue set.
            /// </summary>
            public Int64 BatchID
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Creates a document using the OnBase "StoreDocument" Request.
        /// </summary>
        /// <param name="fileHandles">ElementList of file handles to submit as pages to OnBase</param>
        /// <param name="keywordRecordElementList">The element list representing the keyword records used for indexing</param>
        /// <param name="settings">FaxRule.AchivalSettings object featuring Document Type and ScanQueue settings </param>
        /// <param name="batchID">ID of the batch used to store the document, if applicable</param>
        /// <param name="history">Whether the fax xml file is stored instead of the fax images</param>
        private ArchivedDocument storeDocument(ElementList fileHandles, ElementList keywordRecordElementList, FaxRule.ArchivalSettings settings, Int64 batchID, bool history)
        {
            // This object is returned even when the store throws, so a failure shows up as ID 0
            // rather than as an exception.
            ArchivedDocument result = new ArchivedDocument();
            try
            {
                Request storeRequest = createRequest("StoreDocument");
                storeRequest.AddParameter("pdList", fileHandles);
                storeRequest.AddParameter("krList", keywordRecordElementList);
                Element behaviorsElement = new Element();
                behaviorsElement.Name = "behaviors";
                // Every store uses the New action, and the other StorageAction values are not sent
                // here.
                StorageAction action = StorageAction.New;
                if (!history)
                {
                    behaviorsElement.Properties.Add("dtID", settings.ArchiveDocumentTypeID);
                    behaviorsElement.Properties.Add("ftID", 2); //pdftPDF
                    // With no scan queue (ID 0), none of the scan queue or batch properties are
                    // sent.
                    if (settings.ScanQueue.ID != 0)
                    {
                        behaviorsElement.Properties.Add("sqID", settings.ScanQueue.ID);
                        behaviorsElement.Properties.Add("btchsts", settings.ScanQueue.InitialStatus);

                        
                        // A store joins an existing batch only when an earlier store returned one
                        // and documents share batches. Otherwise it sends crbtch, and adds clbtch
                        // and trnbtch when each document gets its own batch. Example: the first
                        // fax sends crbtch, the response returns btchID 57, and the next fax sends
                        // btchID 57.
                        if (batchID != 0 && !settings.ScanQueue.AddDocumentsToSeparateBatches)
                        {
                            behaviorsElement.Properties.Add("btchID", batchID);
                        }
                        else
                        {
                            behaviorsElement.Properties.Add("crbtch", true);
                            if (settings.ScanQueue.AddDocumentsToSeparateBatches)
                            {
                                behaviorsElement.Properties.Add("clbtch", true);
                                behaviorsElement.Properties.Add("trnbtch", true);
                            }
                        }

                        // The document status is set from the batch status: an initial status of 0
                        // sends dcsts 1, and any other value sends dcsts 0.
                        if (settings.ScanQueue.InitialStatus == 0)
                        {
                            behaviorsElement.Properties.Add("dcsts", 1);
                        }
                        else
                        {
                            behaviorsElement.Properties.Add("dcsts", 0);
                        }
                    }
                }
                else
                {
                    // The history branch sends no scan queue or batch properties, so the XML copy
                    // never joins a batch.
                    behaviorsElement.Properties.Add("dtID", settings.FaxXMLDocumentTypeID);
                    behaviorsElement.Properties.Add("ftID", 32); //pdftAlphaMarkXMLAndIndexes
                }
                behaviorsElement.Properties.Add("action", (Int64)action);
                behaviorsElement.Properties.Add("expKs", true);
                storeRequest.AddParameter("behaviors", behaviorsElement);
                Response storeResponse = executeRequest(storeRequest);
                // If docId comes back null, Convert.ToInt64 gives 0, which callers read as a
                // failure.
                result.ID = Convert.ToInt64(storeResponse.Parameters.Values["docId"]);
                // The batch ID is read only when a document was stored and a scan queue is set;
                // otherwise it stays 0.
                if (result.ID != 0 && settings.ScanQueue.ID != 0)
                {
                    result.BatchID = Convert.ToInt64(storeResponse.Parameters.Values["btchID"]);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with event ID 1 and swallowed, so the caller sees only ID 0.
                Diagnostics.Log.WriteEntry(string.Format("Failed to Archive Document to DMS. Check DMS Diagnostics for additional information.\nInner Exception:\n{0}\nStack Trace{1}", ex.Message, ex.StackTrace), System.Diagnostics.EventLogEntryType.Error, 1);
            }
            return result;
        }

        /// <summary>
        /// Archives faxes to OnBase
        /// </summary>
        /// <param name="engine">The rules engine processing the faxes</param>
        /// <param name="settings">Archival settings</param>
        /// <param name="faxList">Faxes to archive</param>
        /// <returns>Faxes that were unable to be archived</returns>
        public List<Meldanix.Integrations.Fax.Interfaces.IFax> ArchiveFaxes(RulesEngine engine, FaxRule.ArchivalSettings settings, List<Meldanix.Integrations.Fax.Interfaces.IFax> faxList)
        {
            // Carries the batch returned by each successful store into the next store. With shared
            // batches, the faxes of this call therefore land in one batch, which is closed at the
            // end.
            Int64 batchID = 0;
            List<IFax> faxesNotProcessed = new List<IFax>();

            foreach (IFax fax in faxList)
            {
                // Once the engine asks to abort, each remaining fax is added to the returned list
                // without any server call.
                if (!engine.AbortProcessing)
                {
                    List<System.IO.Stream> streamList = new List<System.IO.Stream>();

                    // Get streams for fax image files
                    try
                    {
                        // If enumerating Attachments throws part way through, the catch disposes
                        // the streams already collected.
                        foreach (Stream fs in fax.Attachments)
                        {
                            streamList.Add(fs);
                        }
                        
                        // A fax with no attachments is treated like an open failure and is not
                        // archived.
                        if (streamList.Count == 0)
                        {
                            throw new InvalidOperationException("No images present in fax");
                        }
                    }
                    catch (Exception e)
                    {
                        // Event ID 2 marks open failures. Activity is also set so that the
                        // engine's status names the failed handle.
                        Diagnostics.Log.WriteEntry(string.Format("Failed to open fax image for fax handle '{0}'. Fax was not archived. \nInner Exception:{1}\nStack Trace:{2}",
                            fax.Handle, e.InnerException, e.StackTrace), System.Diagnostics.EventLogEntryType.Error, 2);
                        engine.Activity = string.Format("Failed to open fax image for fax handle '{0}'. Fax was not archived. See Event Log for details.", fax.Handle);
                        foreach (Stream fs in streamList)
                        {
                            fs.Dispose();
                        }
                        faxesNotProcessed.Add(fax);
                        continue;
                    }

                    // Upload fax image files
                    ElementList fileHandles;
                    try
                    {
                        // uploadFilesAndDispose disposes every stream whether it succeeds or
                        // fails, so this catch needs no cleanup.
                        fileHandles = uploadFilesAndDispose(streamList, "tiff");
                    }
                    catch (Exception e)
                    {
                        Diagnostics.Log.WriteEntry(string.Format("Failed to upload fax image for fax handle '{0}'. Fax was not archived. \nMessage:{1}\nStack Trace:{2}",
                            fax.Handle, e.Message, e.StackTrace), System.Diagnostics.EventLogEntryType.Error, 3);
                        faxesNotProcessed.Add(fax);
                        continue;
                    }

                    // Create structure for keyword records
                    ElementList keywordRecords = new ElementList();
                    keywordRecords.CollectionType = "keywordRecord";
                    // Mappings that share a RecordID are grouped into one keywordRecord element
                    // keyed by that ID. Example: mappings (record 5, keyword 10) and (record 5,
                    // keyword 11) give one record 5 holding two keywords.
                    Dictionary<long, Element> dictionaryKRs = new Dictionary<long, Element>();
                    // With no archive document type set, no keywords are built and an empty record
                    // list is sent.
                    if (settings.ArchiveDocumentTypeID != 0)
                    {
                        foreach (FaxRule.ArchivalSettings.KeywordMapping keyMap in settings.KeywordMappings)
                        {
                            Element krElement = null;

                            if (!dictionaryKRs.TryGetValue(keyMap.RecordID, out krElement))
                            {
                                krElement = new Element();
                                krElement.Name = "keywordRecord";
                                krElement.Properties.Add("gID", keyMap.RecordID);
                                dictionaryKRs.Add(keyMap.RecordID, krElement);
                                ElementList keywordList = new ElementList();
                                keywordList.CollectionType = "keywordList";
                                krElement.Properties.Add("kList", keywordList);
                            }

                            ElementList recordKeywordList = krElement.Properties["kList"] as ElementList;
                            Element element = new Element();
                            element.Name = "keyword";
                            element.Properties.Add("id", keyMap.ID);
                            string value = String.Empty;
                            // A FaxProperty mapping reads its value from the fax. Any other type
                            // sends the mapping's own text as a fixed value.
                            if (keyMap.Type == FaxRule.ArchivalSettings.KeywordMapping.PropertyType.FaxProperty)
                            {
                                value = fax.GetPropertyValue(keyMap.FaxProperty);
                            }
                            else
                            {
                                value = keyMap.FaxProperty;
                            }
                            element.Properties.Add("value", value);
                            recordKeywordList.Add(element);
                        }
                    }

                    // Records are added only after all mappings are grouped, one element for each
                    // distinct RecordID.
                    foreach (KeyValuePair<long, Element> pair in dictionaryKRs)
                    {
                        keywordRecords.Add(pair.Value);
                    }

                    // batchID is the batch from the previous successful fax, or 0 for the first
                    // fax.
                    ArchivedDocument archivedDoc = storeDocument(fileHandles, keywordRecords, settings, batchID, false);
                    
                    // Archive fax xml
                    if (settings.FaxXMLDocumentTypeID > 0)
                    {
                        // The XML copy is stored whether or not the image store succeeded, and its
                        // outcome does not change whether the fax is returned as unprocessed.
                        storeFaxXMLFile(fax, settings);
                    }

                    if (archivedDoc.ID != 0)
                    {
                        // A store outside a scan queue returns BatchID 0, which resets batchID for
                        // the next fax.
                        batchID = archivedDoc.BatchID;
                        // Mark is called only after the image store returned a document ID.
                        fax.Mark();
                    }
                    else
                    {
                        faxesNotProcessed.Add(fax);
                    }
                }
                else
                {
                    faxesNotProcessed.Add(fax);
                }
            }

            // Close batch
            if (!settings.ScanQueue.AddDocumentsToSeparateBatches)
            {
                // closeBatch skips an ID of 0, so no request is made when no fax joined a batch.
                // Only the batch from the last successful fax is closed.
                closeBatch(batchID, settings.ScanQueue.TransitionBatch);
            }

            // The returned list holds both the faxes that failed and those skipped after an abort,
            // in input order.
            return faxesNotProcessed;
        }

        /// <summary>
        /// Attempts to close a batch of the given ID. 
        /// </summary>
        /// <param name="batchID">ID of the batch to close</param>
        /// <param name="transitionBatch">Whether the batch is transitioned when closed</param>
        /// <remarks>If the batch fails to close, it will drift out of the client over the course of a day.</remarks>
        private void closeBatch(Int64 batchID, bool transitionBatch)
        {
            try
            {
                // A zero ID means no batch was opened, so no request is made.
                if (batchID != 0)
                {
                    Request closeBatchRequest = createRequest("CloseBatch");
                    closeBatchRequest.AddParameter("batchID", batchID);
                    closeBatchRequest.AddParameter("trnbtch", transitionBatch);
                    executeRequest(closeBatchRequest);
                }
            }
            catch (Exception e)
            {
                // The failure is logged as a warning with event ID 4 and not rethrown, so
                // ArchiveFaxes still returns its list.
                Diagnostics.Log.WriteEntry(string.Format("Failed to close batch ID {0}.\nMessage:{1}\nStack Trace{2}", batchID, e.Message, e.StackTrace), System.Diagnostics.EventLogEntryType.Warning, 4);
            }
        }

        /// <summary>
        /// Stores the xml file that this fax was initially built from.  It is archived with a different document type
        /// </summary>
        /// <param name="fax">A Fax object</param>
        private void storeFaxXMLFile(IFax fax, FaxRule.ArchivalSettings settings)
        {
            // Convert fax xml into streams
            List<System.IO.Stream> streamList = new List<System.IO.Stream>();
            // The XML text is encoded as UTF-8 bytes without a byte order mark and uploaded as one
            // in-memory file.
            MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(fax.XML));
            streamList.Add(stream);

            // Upload the files to the server
            ElementList fileHandles;
            try
            {
                // The memory stream is disposed inside this call, whatever its outcome.
                fileHandles = this.uploadFilesAndDispose(streamList, "xml");
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry(string.Format("Failed to upload the XML of fax handle '{0}'.\nMessage:{1}\nStack Trace{2}", fax.Handle, e.Message, e.StackTrace), System.Diagnostics.EventLogEntryType.Error, 3);
                // An upload failure skips the store, and the image archive of the fax is not
                // affected.
                return;
            }

            // Store document - do not set batch ID
            ElementList keywordRecords = new ElementList();
            keywordRecords.CollectionType = "keywordRecord";
            // The record ID and keyword id here are fixed values rather than values from the
            // rule's mappings, and the fax handle is the only per-fax value sent.
            Element krElement = new Element();
            krElement.Name = "keywordRecord";
            krElement.Properties.Add("gID", -1);
            ElementList keywordList = new ElementList();
            keywordList.CollectionType = "keywordList";
            Element element = new Element();
            element.Name = "keyword";
            element.Properties.Add("id", 24);
            element.Properties.Add("value", fax.Handle);
            keywordList.Add(element);
            krElement.Properties.Add("kList", keywordList);
            keywordRecords.Add(krElement);
            // A batch ID of 0 with history set stores the XML outside any scan queue. The result
            // is ignored, and a failure is only logged, here or inside storeDocument.
            this.storeDocument(fileHandles, keywordRecords, settings, 0, true);
        }

        /// <summary>
        /// Gets a dictionary of KeywordRecord objects mapped by ID for a given document type
        /// </summary>
        /// <param name="docTypeID">ID to pull a list of keyword records for</param>
        /// <returns>List of KeywordRecord objects</returns>
        public Dictionary<Int64, KeywordRecord> GetKeywordRecordMapForDocumentType(Int64 docTypeID)
        {
            // Errors are only logged, so the map comes back empty, or holding only the records
            // parsed before the failure.
            var keywordRecordMap = new Dictionary<Int64, KeywordRecord>();

            try
            {
                Request keywordTypeRecordsForDocumentTypeRequest = createRequest("GetKeywordTypeRecordsForDocumentType");
                keywordTypeRecordsForDocumentTypeRequest.AddParameter("docTypeID", docTypeID);

                Response response = executeRequest(keywordTypeRecordsForDocumentTypeRequest);
                ElementList keywordRecordElements = (ElementList)response.Parameters.AccessList("keywordRecordList");
                foreach (Element keywordRecordElement in keywordRecordElements)
                {
                    KeywordRecord keywordRecord = new KeywordRecord();

                    Int64 id = Convert.ToInt64(keywordRecordElement.Properties["ID"]);
                    // A record ID of 0 is stored under -1, the same gID that storeFaxXMLFile
                    // sends.
                    keywordRecord.ID = id == 0 ? -1 : id;
                    keywordRecord.Name = keywordRecordElement.Properties["Name"].ToString();

                    List<KeywordType> refList = new List<KeywordType>();
                    ElementList keywordTypeElements = keywordRecordElement.Properties["KeywordTypes"] as ElementList;
                    foreach (Element keywordTypeElement in keywordTypeElements)
                    {
                        KeywordType keyword = new KeywordType();
                        keyword.ID = Convert.ToInt64(keywordTypeElement.Properties["ID"]);
                        keyword.Name = keywordTypeElement.Properties["Name"].ToString();
                        keyword.Length = Convert.ToInt64(keywordTypeElement.Properties["DataLength"]);
                        refList.Add(keyword);
                    }
                    keywordRecord.Keywords = refList;
                    // Add throws on a duplicate ID. That ends parsing through the catch and keeps
                    // the earlier records, and a record with ID 0 and one with ID -1 collide here.
                    keywordRecordMap.Add(keywordRecord.ID, keywordRecord);
                }
            }
            catch (Exception e)
            {
                Exception ex = new Exception("Failed retrieve KeywordRecordList from Document Management System. Verify DMS credentials are correct and that the application server is running.", e);
                Diagnostics.Log.WriteEntry(ex.Message + "\nMessage:\n" + e.Message, System.Diagnostics.EventLogEntryType.Error, 6);
            }
            return keywordRecordMap;
        }

        /// <summary>
        /// Gets a list of document types valid for a particular scan queue ID
        /// </summary>
        /// <param name="scanQueueID">ID of the scan queue</param>
        /// <returns>List of DocumentType objects</returns>
        public List<DocumentType> GetDocumentTypesForScanQueue(Int64 scanQueueID)
        {
            List<DocumentType> list = new List<DocumentType>();
            // Scan queue 0 means none, so an empty list is returned without a request.
            if (scanQueueID != 0)
            {
                Request refRequest = createRequest("GetDocumentTypesForScanQueue");
                refRequest.AddParameter("ScanQueueID", scanQueueID);
                // Unlike the other lookups, failures here are not caught and reach the caller.
                Response refResponse = executeRequest(refRequest);
                ElementList refElements = (ElementList)refResponse.Parameters.AccessList("documentTypes");
                foreach (Element refElement in refElements)
                {
                    DocumentType refInfo = new DocumentType();
                    refInfo.ID = Convert.ToInt64(refElement.Properties["ID"]);
                    refInfo.Name = refElement.Properties["Name"].ToString();
                    refInfo.Renditionable = Convert.ToBoolean(refElement.Properties["Renditionable"]);
                    list.Add(refInfo);
                }
            }
            return list;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a List of available document types
        /// </summary>
        public List<DocumentType> DocumentTypes
        {
            get
            {
                try
                {
                    // The list is built in a local and assigned only after every element parses,
                    // so a failure leaves the cache null and the next get tries again.
                    if (_DocumentTypes == null)
                    {
                        var list = new List<DocumentType>();
                        Request refRequest = createRequest("GetDocumentTypes");
                        Response refResponse = executeRequest(refRequest);
                        ElementList refElements = (ElementList)refResponse.Parameters.AccessList("documentTypes");
                        foreach (Element refElement in refElements)
                        {
                            DocumentType refInfo = new DocumentType();
                            refInfo.ID = Convert.ToInt64(refElement.Properties["ID"]);
                            refInfo.Name = refElement.Properties["Name"].ToString();
                            refInfo.Renditionable = Convert.ToBoolean(refElement.Properties["Renditionable"]);
                            list.Add(refInfo);
                        }
                        _DocumentTypes = list;
                    }
                }
                catch (Exception e)
                {
                    Exception ex = new Exception("Failed retrieve Document Types from Document Management System. Verify DMS credentials are correct and that the application server is running.", e);
                    Diagnostics.Log.WriteEntry(ex.Message + "\nMessage:\n" + e.Message, System.Diagnostics.EventLogEntryType.Error, 6);
                }
                // Returns null when the fetch fails and nothing was cached before.
                return _DocumentTypes;
            }
        }

        /// <summary>
        /// Gets a collection of Scan Queues
        /// </summary>
        public List<ScanQueue> ScanQueues
        {
            get
            {
                try
                {
                    if (_scanQueueList == null)
                    {
                        var list = new List<ScanQueue>();
                        Request refRequest = createRequest("GetScanQueues");
                        Response refResponse = executeRequest(refRequest);
                        ElementList refElements = (ElementList)refResponse.Parameters.AccessList("scanQueues");
                        foreach (Element refElement in refElements)
                        {
                            ScanQueue refInfo = new ScanQueue();
                            refInfo.ID = Convert.ToInt64(refElement.Properties["ID"]);
                            refInfo.Name = refElement.Properties["Name"].ToString();
                            list.Add(refInfo);
                        }
                        // Follows the same caching rule as DocumentTypes: the list is assigned
                        // only after a complete parse, and the property returns null after a
                        // failure.
                        _scanQueueList = list;
                    }
                }
                catch (Exception e)
                {
                    Exception ex = new Exception("Failed retrieve Scan Queues from Document Management System. Verify DMS credentials are correct and that the application server is running.", e);
                    Diagnostics.Log.WriteEntry(ex.Message + "\nMessage:\n" + e.Message, System.Diagnostics.EventLogEntryType.Error, 6);
                }
                return _scanQueueList;
            }
        }

        /// <summary>
        /// Sends a ping request to the DMS
        /// </summary>
        /// <returns>The status of the server</returns>
        public ServerStatus Ping()
        {
            // Invalid is returned both when no URL is set and when the request fails.
            ServerStatus status = ServerStatus.Invalid;
            try
            {
                if (!String.IsNullOrEmpty(_URI))
                {
                    Request pingRequest = createRequest("Ping");
                    executeRequest(pingRequest);
                    // Valid only means that the Ping request ran and its response validated
                    // without an exception.
                    status = ServerStatus.Valid;
                }
            }
            catch (Exception e)
            {
                Diagnostics.Log.WriteEntry("Failed to ping Document Management System. Service Exception Message:\n" + e.Message + "\n\nAdditional information may be found in the application server diagnostics console.",
                    System.Diagnostics.EventLogEntryType.Warning, 5);
            }
            return status;
        }

        #endregion

        /// <summary>
        /// An internal class of document type information
        /// </summary>
        public class DocumentType
        {
            /// <summary>
            /// OnBase generated ID
            /// </summary>
            public Int64 ID { get; set; }
           
            /// <summary>
            /// Name of the Document Type
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Renditionable
            /// </summary>
            public Boolean Renditionable { get; set; }
        }

        /// <summary>
        /// An internal class of keyword information
        /// </summary>
        public class KeywordType
        {
            /// <summary>
            /// OnBase generated ID
            /// </summary>
            public Int64 ID { get; set; }

            /// <summary>
            /// Name of the keyword type
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Data length of the keyword type
            /// </summary>
            public Int64 Length { get; set; }
        }

        /// <summary>
        /// An internal class of a keyword record
        /// </summary>
        public class KeywordRecord
        {
            /// <summary>
            /// OnBase generated ID
            /// </summary>
            public Int64 ID { get; set; }

            /// <summary>
            /// Name of the keyword record
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// A list of KeywordType objects
            /// </summary>
            public List<KeywordType> Keywords { get; set; }
        }

        /// <summary>
        /// Only ID and Name are filled, by the ScanQueues property.
        /// </summary>
        public class ScanQueue
        {
            /// <summary>
            /// OnBase generated ID
            /// </summary>
            public Int64 ID { get; set; }

            /// <summary>
            /// Name of the scan queue
            /// </summary>
            public string Name { get; set; }
        }

        /// <summary>
        /// These values are sent to the server as Int64 in the behaviors element, so changing a
        /// number changes what is sent.
        /// </summary>
        internal enum StorageAction
        {
            Unknown = 0,
            New = 1,
            AddPage = 2,
            Rendition = 3,
            Revision = 4,
            AppendRevision = 5,
            Overwrite = 6
        }
    }
}
