/*
 * Data contracts the configuration client exchanges with the fax connector service: a FaxRule with
 * its conditions, permissions and archival settings, plus the service status and the document
 * types, scan queues and keyword records the server lists. Each contract's Name and Namespace must
 * equal the service's, nested names included, or the serializer will not match the types on the
 * wire. Of the rule's members only Name and Enabled raise PropertyChanged, so bound views see
 * those two change and nothing else.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// The client's side of the service's rule contract. Names and members match the service's
    /// FaxRule, PermissionObject, ServiceStatus and OnBaseServer classes on the wire.
    /// </summary>
    [DataContract(Name = "FaxRule", Namespace = FaxRule.ContractNamespace)]
    public class FaxRule : INotifyPropertyChanged
    {
        /// <summary>
        /// Every contract in this file uses this namespace, so changing it breaks matching with the
        /// service for all of them at once.
        /// </summary>
        internal const string ContractNamespace = "http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax";

        private string NameField;

        private bool EnabledField;

        /// <summary>
        /// No constructor here creates ArchivalInfo, Conditions or the other reference members, so
        /// a FaxRule made in code has them null until they are set.
        /// </summary>
        [DataMember]
        public ArchivalSettings ArchivalInfo { get; set; }

        [DataMember]
        public List<RuleCondition> Conditions { get; set; }

        [DataMember]
        public bool Enabled
        {
            get
            {
                return this.EnabledField;
            }
            set
            {
                // Setting the same value again raises no event, so bindings are not refreshed
                // needlessly.
                if (this.EnabledField != value)
                {
                    this.EnabledField = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }

        [DataMember]
        public List<int> FaxStatusesToArchive { get; set; }

        [DataMember]
        public bool HonorProcessDateRange { get; set; }

        [DataMember]
        public string Name
        {
            get
            {
                return this.NameField;
            }
            set
            {
                // String != compares by value here, so assigning an equal string held in a
                // different instance raises nothing.
                if (this.NameField != value)
                {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public RulePermissions Permissions { get; set; }

        /// <summary>
        /// The start and end dates are plain DateTime values, so an unset one is DateTime.MinValue
        /// rather than null, unlike the nullable dates of FaxConnectorServiceConfiguration.
        /// </summary>
        [DataMember]
        public System.DateTime ProcessEndDate { get; set; }

        [DataMember]
        public System.DateTime ProcessStartDate { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Named with the outer type's name so it matches the service's nested class rather than a
        /// top-level one.
        /// </summary>
        [DataContract(Name = "FaxRule.RulePermissions", Namespace = ContractNamespace)]
        public class RulePermissions
        {
            [DataMember]
            public List<PermissionObject> PermissionObjects { get; set; }
        }

        [DataContract(Name = "FaxRule.RuleCondition", Namespace = ContractNamespace)]
        public class RuleCondition
        {
            [DataMember]
            public List<CompareValue> CompareValues { get; set; }

            [DataMember]
            public RuleOperator Operator { get; set; }

            /// <summary>
            /// The fax property a condition tests, given by name; CompareValues holds the values it
            /// is set against through Operator.
            /// </summary>
            [DataMember]
            public string RightFaxProperty { get; set; }

            [DataContract(Name = "FaxRule.RuleCondition.CompareValue", Namespace = ContractNamespace)]
            public class CompareValue
            {
                [DataMember]
                public string Value { get; set; }
            }

            [DataContract(Name = "FaxRule.RuleCondition.RuleOperator", Namespace = ContractNamespace)]
            public enum RuleOperator
            {
                /// <summary>
                /// Members travel by name, so renaming one breaks the contract, while reordering
                /// changes only the local numeric values.
                /// </summary>
                [EnumMember] Equals,
                [EnumMember] Contains,
                [EnumMember] PhoneNumber,
                [EnumMember] LessThan,
                [EnumMember] GreaterThan,
                [EnumMember] LessThanOrEquals,
                [EnumMember] GreaterThanOrEquals,
                [EnumMember] NotEquals
            }
        }

        [DataContract(Name = "FaxRule.ArchivalSettings", Namespace = ContractNamespace)]
        public class ArchivalSettings
        {
            [DataMember]
            public long ArchiveDocumentTypeID { get; set; }

            [DataMember]
            public long FaxXMLDocumentTypeID { get; set; }

            [DataMember]
            public List<KeywordMapping> KeywordMappings { get; set; }

            [DataMember]
            public OnBaseScanQueue ScanQueue { get; set; }

            [DataContract(Name = "FaxRule.ArchivalSettings.KeywordMapping", Namespace = ContractNamespace)]
            public class KeywordMapping
            {
                [DataMember]
                public string FaxProperty { get; set; }

                [DataMember]
                public long ID { get; set; }

                [DataMember]
                public long RecordID { get; set; }

                [DataMember]
                public PropertyType Type { get; set; }

                [DataContract(Name = "FaxRule.ArchivalSettings.KeywordMapping.PropertyType", Namespace = ContractNamespace)]
                public enum PropertyType
                {
                    /// <summary>
                    /// Unknown is the first member and so the default: a KeywordMapping created
                    /// without setting Type holds Unknown.
                    /// </summary>
                    [EnumMember] Unknown,
                    [EnumMember] FaxProperty,
                    [EnumMember] Static
                }
            }

            [DataContract(Name = "FaxRule.ArchivalSettings.OnBaseScanQueue", Namespace = ContractNamespace)]
            public class OnBaseScanQueue
            {
                [DataMember]
                public bool AddDocumentsToSeparateBatches { get; set; }

                [DataMember]
                public long ID { get; set; }

                [DataMember]
                public long InitialStatus { get; set; }
            }
        }
    }

    [DataContract(Name = "PermissionObject", Namespace = FaxRule.ContractNamespace)]
    public class PermissionObject
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ParentID { get; set; }
    }

    [DataContract(Name = "ServiceStatus", Namespace = FaxRule.ContractNamespace)]
    public class ServiceStatus
    {
        /// <summary>
        /// A new status reads Stopped until it is filled in, as on the service.
        /// </summary>
        public ServiceStatus()
        {
            // DataContractSerializer does not run constructors, so this default holds only for
            // statuses made in code; a status read from the wire carries whatever value the
            // service sent.
            this.Status = System.ServiceProcess.ServiceControllerStatus.Stopped;
        }

        [DataMember]
        public ServerStatus DMSStatus { get; set; }

        [DataMember]
        public ServerStatus FaxStatus { get; set; }

        [DataMember]
        public System.ServiceProcess.ServiceControllerStatus Status { get; set; }
    }

    /// <summary>
    /// The contract name puts this flat client class in the place of the service's nested
    /// OnBaseServer.DocumentType; the other OnBaseServer classes below do the same.
    /// </summary>
    [DataContract(Name = "OnBaseServer.DocumentType", Namespace = FaxRule.ContractNamespace)]
    public class OnBaseServerDocumentType
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Renditionable { get; set; }
    }

    [DataContract(Name = "OnBaseServer.ScanQueue", Namespace = FaxRule.ContractNamespace)]
    public class OnBaseServerScanQueue
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Name = "OnBaseServer.KeywordRecord", Namespace = FaxRule.ContractNamespace)]
    public class OnBaseServerKeywordRecord
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public List<OnBaseServerKeywordType> Keywords { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Name = "OnBaseServer.KeywordType", Namespace = FaxRule.ContractNamespace)]
    public class OnBaseServerKeywordType
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long Length { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
