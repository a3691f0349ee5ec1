namespace TALLENIA.ALF.Client.ALFServices {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public enum ServiceFaultType {
        
        SenderFault,
        
        ReceiverFault,
    }
}

namespace TALLENIA.ALF.Client.ALFServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public class ServiceFault : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string correlationIdField;
        
        private string errorMessageField;
        
        private string[] exceptionDataField;
        
        private ServiceFaultType faultTypeField;
        
        private bool faultTypeFieldSpecified;
        
        private string _exceptionTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CorrelationId {
            get {
                return this.correlationIdField;
            }
            set {
                this.correlationIdField = value;
                this.RaisePropertyChanged("CorrelationId");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true, Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        public string[] ExceptionData {
            get {
                return this.exceptionDataField;
            }
            set {
                this.exceptionDataField = value;
                this.RaisePropertyChanged("ExceptionData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public ServiceFaultType FaultType {
            get {
                return this.faultTypeField;
            }
            set {
                this.faultTypeField = value;
                this.RaisePropertyChanged("FaultType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaultTypeSpecified {
            get {
                return this.faultTypeFieldSpecified;
            }
            set {
                this.faultTypeFieldSpecified = value;
                this.RaisePropertyChanged("FaultTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string _exceptionType {
            get {
                return this._exceptionTypeField;
            }
            set {
                this._exceptionTypeField = value;
                this.RaisePropertyChanged("_exceptionType");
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

namespace TALLENIA.ALF.Client.ALFServices {
    
    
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
}

namespace TALLENIA.ALF.Client.ALFServices {
    
    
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

namespace TALLENIA.ALF.Client.ALFServices {
    using System.ServiceModel;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02", ConfigurationName="ALFServices.IALFService")]
    public interface IALFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgement", ReplyAction="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALLENIA.ALF.Client.ALFServices.ServiceFault), Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TALLENIA.ALF.Client.ALFServices.SubmitLodgementResponse SubmitLodgement(TALLENIA.ALF.Client.ALFServices.SubmitLodgementRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ALFServiceClient : System.ServiceModel.ClientBase<IALFService>, IALFService {
        private X509Certificate2 _certificate;
        private System.IdentityModel.Tokens.SecurityToken _token;

        public ALFServiceClient(X509Certificate2 certificate)
        {
            _certificate = certificate;
            _token = TALLENIA.ALF.Core.Security.SecurityTokenManager.GetSecurityToken(_certificate);
        }

        protected override IALFService CreateChannel()
        {
            ChannelFactory<IALFService> factory = new ChannelFactory<IALFService>(
                "WS2007FederationHttpBinding_IUSIService");
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode =
                System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;

            Microsoft.IdentityModel.Protocols.WSTrust.ChannelFactoryOperations.ConfigureChannelFactory<IALFService>(factory);

            factory.Credentials.SupportInteractive = false;

            return factory.CreateChannelWithIssuedToken(_token);
        }

        public ALFServiceClient() {
        }
        
        public ALFServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ALFServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ALFServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ALFServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request) {
            return base.Channel.SubmitLodgement(request);
        }
    }
}
