#pragma warning disable 1591

namespace Meldanix.Integrations.Fax {

    /// <summary>
    ///  The configuration status for the associated RightFax fax server.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerStatus", Namespace="http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax")]
    public enum ServerStatus : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Invalid = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Valid = 2,
    }

    /// <summary>
    ///  The Action Status of the Rules Engine.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RulesEngineAction", Namespace="http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax")]
    public enum RulesEngineAction : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Uninitialized = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Idle = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProcessingFaxes = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ArchivingFaxes = 3,
    }
}

namespace Meldanix.Integrations.Fax.Interfaces {

    /// <summary>
    ///  The supported fax servers.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FaxServerType", Namespace="http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax.Interfaces")]
    public enum FaxServerType : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        RightFax = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Esker = 3,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Biscom = 4,
    }
}

namespace System.ServiceProcess {

    /// <summary>
    ///  Represents the current state of a service on the local computer.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceControllerStatus", Namespace="http://schemas.datacontract.org/2004/07/System.ServiceProcess")]
    public enum ServiceControllerStatus : int {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContinuePending = 5,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 7,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        PausePending = 6,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Running = 4,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartPending = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopped = 1,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        StopPending = 3,
    }
}

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IRemoteConfiguraiton", CallbackContract=typeof(IRemoteConfiguraitonCallback))]
    public interface IRemoteConfiguraiton {

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetConfiguration", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetConfigurationResponse")]
        Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration GetConfiguration();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/TestConnections", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/TestConnectionsResponse")]
        Meldanix.Integrations.Fax.ServiceStatus TestConnections(string dmsURI, string dmsUserName, string dmsPassword, string rightFaxServerName, string rightFaxUserName, string rightFaxPassword, bool useNTAuthentication);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/SaveConfiguration", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/SaveConfigurationResponse")]
        bool SaveConfiguration(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration config);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/ExportConfiguration", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/ExportConfigurationResponse")]
        string ExportConfiguration(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration configToExport);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/ImportConfiguration", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/ImportConfigurationResponse")]
        Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration ImportConfiguration(string configXML);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetDocumentTypesForScanQueue", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetDocumentTypesForScanQueueResponse")]
        System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType> GetDocumentTypesForScanQueue(long scanQueueID);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetDocumentTypes", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetDocumentTypesResponse")]
        System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType> GetDocumentTypes();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetPermissionObjects", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetPermissionObjectsResponse")]
        System.Collections.Generic.List<Meldanix.Integrations.Fax.PermissionObject> GetPermissionObjects();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetScanQueues", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetScanQueuesResponse")]
        System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerScanQueue> GetScanQueues();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetFaxProperties", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetFaxPropertiesResponse")]
        System.Collections.Generic.List<string> GetFaxProperties();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetFaxUsers", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetFaxUsersResponse")]
        System.Collections.Generic.List<string> GetFaxUsers();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetKeywordRecordMapForDocumentType", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetKeywordRecordMapForDocumentTypeResp" +
            "onse")]
        System.Collections.Generic.Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord> GetKeywordRecordMapForDocumentType(long docTypeID);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetFaxXML", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetFaxXMLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.Interfaces.FaxServerType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping.PropertyType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.OnBaseScanQueue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.RuleCondition>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.RuleCondition.CompareValue>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition.CompareValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition.RuleOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RulePermissions))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.PermissionObject>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.PermissionObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.ServiceStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.ServerStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerScanQueue>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerScanQueue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerKeywordRecord))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerKeywordType>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerKeywordType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.RulesEngineStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.RulesEngineAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<int>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<object>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<System.Diagnostics.EventLogEntry>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Diagnostics.EventLogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.ServiceProcess.ServiceControllerStatus))]
        string GetFaxXML(object faxHandle);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetUptime", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetUptimeResponse")]
        long GetUptime();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetServiceStatus", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetServiceStatusResponse")]
        Meldanix.Integrations.Fax.ServiceStatus GetServiceStatus();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetRulesEngineStatus", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetRulesEngineStatusResponse")]
        Meldanix.Integrations.Fax.RulesEngineStatus GetRulesEngineStatus();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetFaxServerType", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetFaxServerTypeResponse")]
        Meldanix.Integrations.Fax.Interfaces.FaxServerType GetFaxServerType();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/PauseService", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/PauseServiceResponse")]
        bool PauseService();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/RunService", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/RunServiceResponse")]
        bool RunService();

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IRemoteConfiguraiton/MarkFaxes")]
        void MarkFaxes(bool markFax, Meldanix.Integrations.Fax.PermissionObject permissionObject, System.DateTime startTime, System.DateTime endTime);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IRemoteConfiguraiton/MarkFaxesByHandles")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.Interfaces.FaxServerType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.KeywordMapping.PropertyType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.ArchivalSettings.OnBaseScanQueue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.RuleCondition>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.FaxRule.RuleCondition.CompareValue>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition.CompareValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RuleCondition.RuleOperator))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.FaxRule.RulePermissions))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.PermissionObject>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.PermissionObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.ServiceStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.ServerStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerDocumentType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerScanQueue>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerScanQueue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerKeywordRecord))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerKeywordType>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.OnBaseServerKeywordType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.RulesEngineStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldanix.Integrations.Fax.RulesEngineAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<int>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<string>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<object>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.List<System.Diagnostics.EventLogEntry>))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Diagnostics.EventLogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.ServiceProcess.ServiceControllerStatus))]
        void MarkFaxesByHandles(bool markFax, System.Collections.Generic.List<object> faxesToMark);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/Ping", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/PingResponse")]
        void Ping();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteConfiguraiton/GetEventLog", ReplyAction="http://tempuri.org/IRemoteConfiguraiton/GetEventLogResponse")]
        System.Collections.Generic.List<System.Diagnostics.EventLogEntry> GetEventLog();
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IRemoteConfiguraitonCallback {

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IRemoteConfiguraiton/FaxResetCompleted")]
        void FaxResetCompleted(int numberOfFaxesMarked);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IRemoteConfiguraiton/SetActivity")]
        void SetActivity(string activityDetail);
    }

#pragma warning restore 1591
