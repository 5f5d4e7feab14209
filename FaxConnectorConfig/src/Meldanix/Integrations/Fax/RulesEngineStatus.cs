namespace Meldanix.Integrations.Fax {
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RulesEngineStatus", Namespace="http://schemas.datacontract.org/2004/07/Meldanix.Integrations.Fax")]
    public class RulesEngineStatus : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private Meldanix.Integrations.Fax.RulesEngineAction ActionField;
        
        private long CurrentUserCountField;
        
        private long FaxesProcessedField;        

        private long PollCountField;
        
        private long SinceLastPollFaxesArchivedField;
        
        private long TotalFaxesArchivedField;
        
        private long TotalUserCountField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Meldanix.Integrations.Fax.RulesEngineAction Action {
            get {
                return this.ActionField;
            }
            set {
                if ((this.ActionField.Equals(value) != true)) {
                    this.ActionField = value;
                    this.RaisePropertyChanged("Action");
                }
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long CurrentUserCount {
            get {
                return this.CurrentUserCountField;
            }
            set {
                if ((this.CurrentUserCountField.Equals(value) != true)) {
                    this.CurrentUserCountField = value;
                    this.RaisePropertyChanged("CurrentUserCount");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long FaxesProcessed {
            get {
                return this.FaxesProcessedField;
            }
            set {
                if ((this.FaxesProcessedField.Equals(value) != true)) {
                    this.FaxesProcessedField = value;
                    this.RaisePropertyChanged("FaxesProcessed");
                }
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long PollCount {
            get {
                return this.PollCountField;
            }
            set {
                if ((this.PollCountField.Equals(value) != true)) {
                    this.PollCountField = value;
                    this.RaisePropertyChanged("PollCount");
                }
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long SinceLastPollFaxesArchived {
            get {
                return this.SinceLastPollFaxesArchivedField;
            }
            set {
                if ((this.SinceLastPollFaxesArchivedField.Equals(value) != true)) {
                    this.SinceLastPollFaxesArchivedField = value;
                    this.RaisePropertyChanged("SinceLastPollFaxesArchived");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalFaxesArchived {
            get {
                return this.TotalFaxesArchivedField;
            }
            set {
                if ((this.TotalFaxesArchivedField.Equals(value) != true)) {
                    this.TotalFaxesArchivedField = value;
                    this.RaisePropertyChanged("TotalFaxesArchived");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalUserCount {
            get {
                return this.TotalUserCountField;
            }
            set {
                if ((this.TotalUserCountField.Equals(value) != true)) {
                    this.TotalUserCountField = value;
                    this.RaisePropertyChanged("TotalUserCount");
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
