#pragma warning disable 1591

namespace TALLENIA.ALF.GUI.PTS900StationRegistration {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public enum ServiceFaultType {
        
        /// <remarks/>
        SenderFault,
        
        /// <remarks/>
        ReceiverFault,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02", ConfigurationName="PTS900StationRegistration.IALFService")]
    public interface IALFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgement", ReplyAction="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServiceFault), Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request);
    }
}

namespace TALLENIA.ALF.GUI.PTS900StationRegistration {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public class ServiceFault : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string errorMessageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string ErrorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
                this.RaisePropertyChanged("ErrorMessage");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public class SubmitLodgementResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string responseCodeField;
        
        private System.Guid correlationIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ResponseCode {
            get {
                return this.responseCodeField;
            }
            set {
                this.responseCodeField = value;
                this.RaisePropertyChanged("ResponseCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid CorrelationId {
            get {
                return this.correlationIdField;
            }
            set {
                this.correlationIdField = value;
                this.RaisePropertyChanged("CorrelationId");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public class SubmitLodgementRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string emailAddressField;
        
        private byte[] payloadField;
        
        private string oneTimeTokenField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string EmailAddress {
            get {
                return this.emailAddressField;
            }
            set {
                this.emailAddressField = value;
                this.RaisePropertyChanged("EmailAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=1)]
        public byte[] Payload {
            get {
                return this.payloadField;
            }
            set {
                this.payloadField = value;
                this.RaisePropertyChanged("Payload");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string OneTimeToken {
            get {
                return this.oneTimeTokenField;
            }
            set {
                this.oneTimeTokenField = value;
                this.RaisePropertyChanged("OneTimeToken");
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


#pragma warning restore 1591
