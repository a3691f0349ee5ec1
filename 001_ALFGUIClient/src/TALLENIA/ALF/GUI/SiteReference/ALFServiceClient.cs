namespace TALLENIA.ALF.GUI.SiteReference {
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
            System.ServiceModel.ChannelFactory<IALFService> channelFactory = new System.ServiceModel.ChannelFactory<IALFService>("SiteReference");
            channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
            Microsoft.IdentityModel.Protocols.WSTrust.ChannelFactoryOperations.ConfigureChannelFactory(channelFactory);
            channelFactory.Credentials.SupportInteractive = false;
            return channelFactory.CreateChannelWithIssuedToken(_token);
        }

        public SubmitLodgementResponse SubmitLodgement(SubmitLodgementRequest request) {
            return base.Channel.SubmitLodgement(request);
        }
    }
}
