namespace TALLENIA.ALF.GUI.SiteReference {
    using System.ServiceModel;
    
    
    /// <summary>
    ///Provides ability to submit a lodgement of a licensing application, initial unique frequency assignment, 
    ///   or frequency assignment transfer
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02", ConfigurationName="SiteReference.IALFService")]
    public interface IALFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgement", ReplyAction="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALLENIA.ALF.GUI.SiteReference.ServiceFault), Action="http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request);
    }
    
    /// <summary>
    ///Indicates whether the fault is attributable to the sender or receiver
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tallenia.gov.au/ALF/2013/02")]
    public enum ServiceFaultType {
        
        SenderFault,
        
        ReceiverFault,
    }
}
