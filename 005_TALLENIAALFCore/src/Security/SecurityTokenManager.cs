using System;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

using System.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;


namespace TALLENIA.ALF.Core.Security
{
    public static class SecurityTokenManager
    {
        /// <summary>
        /// Names a client endpoint that must exist in the application configuration file, or the
        /// factory constructor fails.
        /// </summary>
        private const string EndpointConfigurationName = "S007SecurityTokenServiceEndpoint";
        private const string RequestType = "http://schemas.microsoft.com/idfx/requesttype/issue";
        private const string TokenType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV1.1";
        private const string ABNClaim = "http://vanguard.ebusiness.gov.au/2008/06/identity/claims/abn";
        private const string CertificateClaim = "http://vanguard.ebusiness.gov.au/2008/06/identity/claims/publickey";
        /// <summary>
        /// The requested lifetime starts at the current UTC time, so a token is valid for up to 60
        /// minutes after the request.
        /// </summary>
        private const int TokenLifeTimeInMinutes = 60;

        /// <summary>
        /// Returns a valid token for secured service invocation.
        /// First call the STS and exchange the client certificate for a security token,
        /// Then returns the security token.
        /// </summary>
        public static SecurityToken GetSecurityToken(X509Certificate2 certificate)
        {
            // STSAppliesTo is required; it becomes the audience the issued token is scoped to.
            if (ConfigurationManager.AppSettings["STSAppliesTo"] == null) throw new ArgumentNullException("STSAppliesTo configuration parameter not found.");
            var STSAppliesToUri = ConfigurationManager.AppSettings["STSAppliesTo"].ToString();

            var request = new RequestSecurityToken
            {
                AppliesTo = new EndpointAddress(STSAppliesToUri),
                Lifetime = new Lifetime(DateTime.UtcNow, DateTime.UtcNow.AddMinutes(TokenLifeTimeInMinutes)),
                RequestType = RequestType,
                TokenType = TokenType,
            };

            // Both claims are requested as required, not optional.
            request.Claims.Add(new RequestClaim(ABNClaim, false));
            request.Claims.Add(new RequestClaim(CertificateClaim, false));


            WSTrustChannelFactory factory = null;
            WSTrustChannel channel = null;
            SecurityToken token = null;

            try
            {
                factory = new WSTrustChannelFactory(EndpointConfigurationName);
                // The certificate is the client credential the token service authenticates the
                // caller with.
                factory.Credentials.ClientCertificate.Certificate = certificate;

                channel = (WSTrustChannel)factory.CreateChannel();
                token = channel.Issue(request);
            }
            finally
            {
                // Closing in finally releases the channel and factory even when Issue throws; the
                // exception from Issue still propagates. A channel faulted by it is aborted, as
                // Close would throw there and hide that exception.
                if (channel != null)
                {
                    if (channel.State == CommunicationState.Faulted) channel.Abort(); else channel.Close();
                }
                if (factory != null) factory.Close();
            }

            return token;
        }
    }
}
