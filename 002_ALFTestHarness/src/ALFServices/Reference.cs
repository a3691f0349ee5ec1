namespace ALF.TestHarness.ALFServices {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02", ConfigurationName="ALFServices.IALFService")]
    public interface IALFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgement", ReplyAction="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ALF.TestHarness.ALFServices.ServiceFault), Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ALF.TestHarness.ALFServices.SubmitLodgementResponse SubmitLodgement(ALF.TestHarness.ALFServices.SubmitLodgementRequest request);
    }
}
namespace ALF.TestHarness.ALFServices {
    using System.Xml.Serialization;
    
    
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
}
