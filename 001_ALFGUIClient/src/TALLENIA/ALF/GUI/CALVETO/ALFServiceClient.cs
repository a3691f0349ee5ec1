namespace TALLENIA.ALF.GUI.CALVETO {
    using Microsoft.IdentityModel.Protocols.WSTrust;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ALFServiceClient : System.ServiceModel.ClientBase<IALFService>, IALFService {
        private System.Security.Cryptography.X509Certificates.X509Certificate2 _certificate;
        private System.IdentityModel.Tokens.SecurityToken _token;

        public ALFServiceClient(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) {
            _certificate = certificate;
            _token = TALLENIA.ALF.Core.Security.SecurityTokenManager.GetSecurityToken(_certificate);
        }

        protected override IALFService CreateChannel() {
            // A client made without a certificate has no issued token: its channel comes from the
            // endpoint it was made with.
            if (_token == null) return base.CreateChannel();
            System.ServiceModel.ChannelFactory<IALFService> channelFactory = new System.ServiceModel.ChannelFactory<IALFService>("ALFService1");
            channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
            Microsoft.IdentityModel.Protocols.WSTrust.ChannelFactoryOperations.ConfigureChannelFactory(channelFactory);
            channelFactory.Credentials.SupportInteractive = false;
            return channelFactory.CreateChannelWithIssuedToken(_token);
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
