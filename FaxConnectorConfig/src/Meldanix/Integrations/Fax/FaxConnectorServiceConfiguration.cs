namespace Meldanix.Integrations.Fax
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FaxConnectorServiceConfiguration", Namespace="http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FaxConnectorServiceConfiguration : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool IsNewField;
        
        private string NameField;
        
        private string OnBasePasswordField;
        
        private string OnBaseURLField;
        
        private string OnBaseUserNameField;
        
        private int PollingIntervalField;
        
        private System.Nullable<System.DateTime> ProcessEndDateField;
        
        private bool ProcessOnStartField;
        
        private System.Nullable<System.DateTime> ProcessStartDateField;
        
        private string RightFaxPasswordField;
        
        private string RightFaxUserNameField;
        
        private System.Collections.Generic.List<FaxRule> RulesField;
        
        private string ServerNameField;
        
        private bool UseNTAuthenticationField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsNew {
            get {
                return this.IsNewField;
            }
            set {
                if ((this.IsNewField.Equals(value) != true)) {
                    this.IsNewField = value;
                    this.RaisePropertyChanged("IsNew");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OnBasePassword {
            get {
                return this.OnBasePasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.OnBasePasswordField, value) != true)) {
                    this.OnBasePasswordField = value;
                    this.RaisePropertyChanged("OnBasePassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OnBaseURL {
            get {
                return this.OnBaseURLField;
            }
            set {
                if ((object.ReferenceEquals(this.OnBaseURLField, value) != true)) {
                    this.OnBaseURLField = value;
                    this.RaisePropertyChanged("OnBaseURL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OnBaseUserName {
            get {
                return this.OnBaseUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.OnBaseUserNameField, value) != true)) {
                    this.OnBaseUserNameField = value;
                    this.RaisePropertyChanged("OnBaseUserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PollingInterval {
            get {
                return this.PollingIntervalField;
            }
            set {
                if ((this.PollingIntervalField.Equals(value) != true)) {
                    this.PollingIntervalField = value;
                    this.RaisePropertyChanged("PollingInterval");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ProcessEndDate {
            get {
                return this.ProcessEndDateField;
            }
            set {
                if ((this.ProcessEndDateField.Equals(value) != true)) {
                    this.ProcessEndDateField = value;
                    this.RaisePropertyChanged("ProcessEndDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProcessOnStart {
            get {
                return this.ProcessOnStartField;
            }
            set {
                if ((this.ProcessOnStartField.Equals(value) != true)) {
                    this.ProcessOnStartField = value;
                    this.RaisePropertyChanged("ProcessOnStart");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ProcessStartDate {
            get {
                return this.ProcessStartDateField;
            }
            set {
                if ((this.ProcessStartDateField.Equals(value) != true)) {
                    this.ProcessStartDateField = value;
                    this.RaisePropertyChanged("ProcessStartDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RightFaxPassword {
            get {
                return this.RightFaxPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.RightFaxPasswordField, value) != true)) {
                    this.RightFaxPasswordField = value;
                    this.RaisePropertyChanged("RightFaxPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RightFaxUserName {
            get {
                return this.RightFaxUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.RightFaxUserNameField, value) != true)) {
                    this.RightFaxUserNameField = value;
                    this.RaisePropertyChanged("RightFaxUserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<FaxRule> Rules {
            get {
                return this.RulesField;
            }
            set {
                if ((object.ReferenceEquals(this.RulesField, value) != true)) {
                    this.RulesField = value;
                    this.RaisePropertyChanged("Rules");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ServerNameField, value) != true)) {
                    this.ServerNameField = value;
                    this.RaisePropertyChanged("ServerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseNTAuthentication {
            get {
                return this.UseNTAuthenticationField;
            }
            set {
                if ((this.UseNTAuthenticationField.Equals(value) != true)) {
                    this.UseNTAuthenticationField = value;
                    this.RaisePropertyChanged("UseNTAuthentication");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
