// Stand-in for the lodgement web service (IALFService.SubmitLodgement), which can't be had here:
// a console program hosting the same contract over basicHttpBinding on 127.0.0.1, one path for
// each endpoint the programs' .config files name. It checks each payload's XML signature with the
// certificate in its KeyInfo and answers a new correlation id, or a ServiceFault.
// Mono's WCF client reads a fault's detail with a DataContractSerializer of the client's own
// ServiceFault class, so the detail is written in that class's data contract namespace, which the
// stand-in knows for each path (one path for each program's or service reference's endpoint).
// Start: mono ALFService.exe PORT
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ALFService
{
    [XmlType(Namespace = "http://tallenia.gov.au/ALF/2013/02")]
    public class SubmitLodgementRequest
    {
        [XmlElement(Order = 0)]
        public string EmailAddress { get; set; }

        [XmlElement(DataType = "base64Binary", Order = 1)]
        public byte[] Payload { get; set; }

        [XmlElement(Order = 2)]
        public string OneTimeToken { get; set; }
    }

    [XmlType(Namespace = "http://tallenia.gov.au/ALF/2013/02")]
    public class SubmitLodgementResponse
    {
        [XmlElement(Order = 0)]
        public string ResponseCode { get; set; }

        [XmlElement(Order = 1)]
        public Guid CorrelationId { get; set; }
    }

    [ServiceContract(Namespace = "http://tallenia.gov.au/ALF/2013/02", Name = "IALFService")]
    public interface IALFService
    {
        [OperationContract(Action = "http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgement", ReplyAction = "http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class LodgementService : IALFService, IServiceBehavior, IErrorHandler
    {
        private const string FaultAction = "http://tallenia.gov.au/ALF/2013/02/IALFService/SubmitLodgementServiceFaultFault";

        /// <summary>
        /// The path of each endpoint that the programs' .config files name, with the CLR namespace
        /// of the ServiceFault class of the client that calls it.
        /// </summary>
        private static readonly Dictionary<string, string> Clients = new Dictionary<string, string>
        {
            { "ALFService", "TALLENIA.ALF.Client.ALFServices" },
            { "TestHarness/ALFService", "ALF.TestHarness.ALFServices" },
            { "GUI/ALFService", "TALLENIA.ALF.GUI.ALFService" },
            { "GUI/CALVETO", "TALLENIA.ALF.GUI.CALVETO" },
            { "GUI/AntennaService", "TALLENIA.ALF.GUI.AntennaService" },
            { "GUI/SiteReference", "TALLENIA.ALF.GUI.SiteReference" },
            { "GUI/PTS900StationRegistration", "TALLENIA.ALF.GUI.PTS900StationRegistration" },
            { "GUI/DeviceRego10", "TALLENIA.ALF.GUI.DeviceRego10" },
        };

        public static ServiceHost Start(int port)
        {
            LodgementService service = new LodgementService();
            ServiceHost host = new ServiceHost(service, new Uri("http://127.0.0.1:" + port + "/"));
            host.Description.Behaviors.Add(service);
            foreach (string path in Clients.Keys)
            {
                host.AddServiceEndpoint(typeof(IALFService), new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 }, path);
            }
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Lodgement service stand-in listening on http://127.0.0.1:" + args[0] + "/{" + string.Join(",", Clients.Keys) + "} (Ctrl+C stops it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request)
        {
            string path = OperationContext.Current.IncomingMessageHeaders.To.AbsolutePath;
            string signer;
            try
            {
                if (string.IsNullOrWhiteSpace(request.EmailAddress))
                {
                    throw new ArgumentException("The email address is empty.");
                }
                signer = CheckSignature(request.Payload);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("Lodgement at " + path + " refused: " + e.Message);
                throw new LodgementRefusedException(new ServiceFaultMessage(Clients[path.TrimStart('/')], e.Message));
            }
            Guid correlationId = Guid.NewGuid();
            Console.WriteLine("Lodgement at " + path + " from " + request.EmailAddress + " signed by " + signer + ": correlation id " + correlationId);
            return new SubmitLodgementResponse { ResponseCode = "OK", CorrelationId = correlationId };
        }

        /// <returns>the subject of the certificate that signed the payload</returns>
        private static string CheckSignature(byte[] payload)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            try
            {
                doc.LoadXml(Encoding.UTF8.GetString(payload ?? new byte[0]));
            }
            catch (XmlException e)
            {
                throw new ArgumentException("The payload is not XML: " + e.Message);
            }
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                throw new ArgumentException("The payload must hold one XML signature.");
            }
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            X509Certificate2 certificate = null;
            foreach (KeyInfoClause clause in signedXml.KeyInfo)
            {
                KeyInfoX509Data data = clause as KeyInfoX509Data;
                if (data != null && data.Certificates != null && data.Certificates.Count > 0)
                {
                    certificate = (X509Certificate2)data.Certificates[0];
                }
            }
            if (certificate == null)
            {
                throw new ArgumentException("The payload's signature has no certificate in its KeyInfo.");
            }
            if (!signedXml.CheckSignature(certificate, true))
            {
                throw new ArgumentException("The payload's signature does not verify.");
            }
            return certificate.Subject;
        }

        public bool HandleError(Exception error)
        {
            return error is LodgementRefusedException;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            LodgementRefusedException refused = error as LodgementRefusedException;
            if (refused != null)
            {
                fault = Message.CreateMessage(version, refused.Fault, FaultAction);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    internal class LodgementRefusedException : Exception
    {
        public LodgementRefusedException(MessageFault fault) : base(fault.Reason.ToString())
        {
            Fault = fault;
        }

        public MessageFault Fault { get; private set; }
    }

    /// <summary>
    /// A sender fault whose detail is a ServiceFault with its ErrorMessage, as the client's data
    /// contract serializer reads it.
    /// </summary>
    internal class ServiceFaultMessage : MessageFault
    {
        private readonly string _clientNamespace;
        private readonly string _message;

        public ServiceFaultMessage(string clientNamespace, string message)
        {
            _clientNamespace = "http://schemas.datacontract.org/2004/07/" + clientNamespace;
            _message = message;
        }

        public override FaultCode Code { get { return FaultCode.CreateSenderFaultCode("ServiceFault", "http://tallenia.gov.au/ALF/2013/02"); } }
        public override FaultReason Reason { get { return new FaultReason(_message); } }
        public override bool HasDetail { get { return true; } }

        protected override void OnWriteDetailContents(XmlDictionaryWriter writer)
        {
            // the fields of the generated ServiceFault class, in data contract order; all but the
            // message and fault type are nil
            writer.WriteStartElement("ServiceFault", _clientNamespace);
            writer.WriteAttributeString("xmlns", "i", null, "http://www.w3.org/2001/XMLSchema-instance");
            foreach (string field in new[] { "PropertyChanged", "_exceptionTypeField", "correlationIdField", "errorMessageField", "exceptionDataField", "faultTypeField", "faultTypeFieldSpecified" })
            {
                writer.WriteStartElement(field, _clientNamespace);
                if (field == "errorMessageField") writer.WriteString(_message);
                else if (field == "faultTypeField") writer.WriteString("SenderFault");
                else if (field == "faultTypeFieldSpecified") writer.WriteString("true");
                else writer.WriteAttributeString("i", "nil", null, "true");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
