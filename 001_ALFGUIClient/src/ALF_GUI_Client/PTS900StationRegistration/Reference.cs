#pragma warning disable 1591

namespace ALF_GUI_Client.PTS900StationRegistration {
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

#pragma warning restore 1591
