[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class RemoteConfiguraitonClient : System.ServiceModel.DuplexClientBase<IRemoteConfiguraiton>, IRemoteConfiguraiton {
    
    public RemoteConfiguraitonClient(System.ServiceModel.InstanceContext callbackInstance) : 
            base(callbackInstance) {
    }
    
    public RemoteConfiguraitonClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
            base(callbackInstance, endpointConfigurationName) {
    }
    
    public RemoteConfiguraitonClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
            base(callbackInstance, endpointConfigurationName, remoteAddress) {
    }
    
    public RemoteConfiguraitonClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(callbackInstance, endpointConfigurationName, remoteAddress) {
    }
    
    public RemoteConfiguraitonClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(callbackInstance, binding, remoteAddress) {
    }
    
    public Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration GetConfiguration() {
        return base.Channel.GetConfiguration();
    }

    public Meldanix.Integrations.Fax.ServiceStatus TestConnections(string dmsURI, string dmsUserName, string dmsPassword, string rightFaxServerName, string rightFaxUserName, string rightFaxPassword, bool useNTAuthentication) {
        return base.Channel.TestConnections(dmsURI, dmsUserName, dmsPassword, rightFaxServerName, rightFaxUserName, rightFaxPassword, useNTAuthentication);
    }
    
    public bool SaveConfiguration(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration config) {
        return base.Channel.SaveConfiguration(config);
    }
    
    public string ExportConfiguration(Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration configToExport) {
        return base.Channel.ExportConfiguration(configToExport);
    }
    
    public Meldanix.Integrations.Fax.FaxConnectorServiceConfiguration ImportConfiguration(string configXML) {
        return base.Channel.ImportConfiguration(configXML);
    }
    
    public System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType> GetDocumentTypesForScanQueue(long scanQueueID) {
        return base.Channel.GetDocumentTypesForScanQueue(scanQueueID);
    }

    public System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerDocumentType> GetDocumentTypes() {
        return base.Channel.GetDocumentTypes();
    }
    
    public System.Collections.Generic.List<Meldanix.Integrations.Fax.PermissionObject> GetPermissionObjects() {
        return base.Channel.GetPermissionObjects();
    }

    public System.Collections.Generic.List<Meldanix.Integrations.Fax.OnBaseServerScanQueue> GetScanQueues() {
        return base.Channel.GetScanQueues();
    }
    
    public System.Collections.Generic.List<string> GetFaxProperties() {
        return base.Channel.GetFaxProperties();
    }
    
    public System.Collections.Generic.List<string> GetFaxUsers() {
        return base.Channel.GetFaxUsers();
    }
    
    public System.Collections.Generic.Dictionary<long, Meldanix.Integrations.Fax.OnBaseServerKeywordRecord> GetKeywordRecordMapForDocumentType(long docTypeID) {
        return base.Channel.GetKeywordRecordMapForDocumentType(docTypeID);
    }
    
    public string GetFaxXML(object faxHandle) {
        return base.Channel.GetFaxXML(faxHandle);
    }
    
    public long GetUptime() {
        return base.Channel.GetUptime();
    }

    public Meldanix.Integrations.Fax.ServiceStatus GetServiceStatus() {
        return base.Channel.GetServiceStatus();
    }
    
    public Meldanix.Integrations.Fax.RulesEngineStatus GetRulesEngineStatus() {
        return base.Channel.GetRulesEngineStatus();
    }
    
    public Meldanix.Integrations.Fax.Interfaces.FaxServerType GetFaxServerType() {
        return base.Channel.GetFaxServerType();
    }
    
    public bool PauseService() {
        return base.Channel.PauseService();
    }
    
    public bool RunService() {
        return base.Channel.RunService();
    }
    
    public void MarkFaxes(bool markFax, Meldanix.Integrations.Fax.PermissionObject permissionObject, System.DateTime startTime, System.DateTime endTime) {
        base.Channel.MarkFaxes(markFax, permissionObject, startTime, endTime);
    }
    
    public void MarkFaxesByHandles(bool markFax, System.Collections.Generic.List<object> faxesToMark) {
        base.Channel.MarkFaxesByHandles(markFax, faxesToMark);
    }
    
    public void Ping() {
        base.Channel.Ping();
    }
    
    public System.Collections.Generic.List<System.Diagnostics.EventLogEntry> GetEventLog() {
        return base.Channel.GetEventLog();
    }
}
