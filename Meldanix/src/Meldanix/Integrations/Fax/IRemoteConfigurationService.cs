/*
 * Defines the WCF duplex contract a configuration client uses with the service. Request-reply
 * operations read or change the configuration and look up server data. IClientCallback carries
 * notices back from the service to the client.
 */
using Meldanix.Integrations.Fax.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// Callback contract used by the service to notify connected clients.
    /// </summary>
    public interface IClientCallback
    {
        /// <summary>
        /// Notifies the client that marking faxes has completed.
        /// </summary>
        /// <param name="numberOfFaxesMarked">The number of faxes marked.</param>
        [OperationContract(IsOneWay = true)]
        void FaxResetCompleted(int numberOfFaxesMarked);
        /// <summary>
        /// Sends the current activity of the service to the client.
        /// </summary>
        /// <param name="activityDetail">The activity detail.</param>
        [OperationContract(IsOneWay = true)]
        void SetActivity(string activityDetail);
    }

    /// <summary>
    /// Because a callback contract is named, clients must connect over a binding that supports
    /// duplex communication and must supply an IClientCallback implementation.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IClientCallback))]
    public interface IRemoteConfiguraiton
    {
        [OperationContract]
        FaxConnectorServiceConfiguration GetConfiguration();

        /// <summary>
        /// Returns one ServiceStatus that holds separate DMSStatus and FaxStatus values, so each
        /// connection's result is reported on its own.
        /// </summary>
        [OperationContract]
        ServiceStatus TestConnections(string dmsURI, string dmsUserName, string dmsPassword, string rightFaxServerName, string rightFaxUserName, string rightFaxPassword, bool useNTAuthentication);

        [OperationContract]
        bool SaveConfiguration(FaxConnectorServiceConfiguration config);

        [OperationContract]
        string ExportConfiguration(FaxConnectorServiceConfiguration configToExport);

        [OperationContract]
        FaxConnectorServiceConfiguration ImportConfiguration(string configXML);

        [OperationContract]
        List<OnBaseServer.DocumentType> GetDocumentTypesForScanQueue(long scanQueueID);
        [OperationContract]
        List<OnBaseServer.DocumentType> GetDocumentTypes();
        /// <summary>
        /// Returns the same set type as RulePermissions.PermissionObjects, and its setter rebuilds
        /// the parent map from whatever set it is given.
        /// </summary>
        [OperationContract]
        HashSet<PermissionObject> GetPermissionObjects();
        [OperationContract]
        List<OnBaseServer.ScanQueue> GetScanQueues();
        [OperationContract]
        List<string> GetFaxProperties();
        [OperationContract]
        List<string> GetFaxUsers();
        [OperationContract]
        Dictionary<long, OnBaseServer.KeywordRecord> GetKeywordRecordMapForDocumentType(long docTypeID);
        [OperationContract]
        string GetFaxXML(object faxHandle);

        [OperationContract]
        long GetUptime();

        [OperationContract]
        ServiceStatus GetServiceStatus();

        [OperationContract]
        RulesEngineStatus GetRulesEngineStatus();

        [OperationContract]
        FaxServerType GetFaxServerType();

        [OperationContract]
        bool PauseService();

        [OperationContract]
        bool RunService();

        /// <summary>
        /// This call is one-way, so the caller gets no count or fault back. FaxResetCompleted on
        /// the callback takes a count of marked faxes.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MarkFaxes(bool markFax, PermissionObject permissionObject, System.DateTime startTime, System.DateTime endTime);
        [OperationContract(IsOneWay = true)]
        void MarkFaxesByHandles(bool markFax, List<object> faxesToMark);

        /// <summary>
        /// Ping is request-reply despite returning nothing, so a broken channel surfaces to the
        /// caller as an exception.
        /// </summary>
        [OperationContract]
        void Ping();

        [OperationContract]
        IEnumerable<EventLogEntry> GetEventLog();
    }
}
