/*
 * Requests a SAML 1.1 token from a WS-Trust security token service, authenticating with the client
 * certificate; the token is later used as the issued token on the lodgement channel. The request
 * names the relying party from the STSAppliesTo setting, asks for a 60-minute lifetime and two
 * required claims, and closes the channel and factory before returning the token.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.ServiceModel;
using Microsoft.IdentityModel.Claims;
using System.Xml.Serialization;
using System.ServiceModel.Channels;
using System.Configuration;
using System.IdentityModel.Tokens;

namespace ALF.TestHarness.Security
{
    public static class SecurityTokenManager
    {
        /// <summary>
        /// This names a client endpoint in the configuration file, from which the factory takes the
        /// binding and the address.
        /// </summary>
        private const string EndpointConfigurationName = "S007SecurityTokenServiceEndpoint";
        private const string RequestType = "http://schemas.microsoft.com/idfx/requesttype/issue";
        private const string TokenType = "http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV1.1";
        private const string ABNClaim = "http://vanguard.ebusiness.gov.au/2008/06/identity/claims/abn";
        private const string CertificateClaim = "http://vanguard.ebusiness.gov.au/2008/06/identity/claims/publickey";
        private const int TokenLifeTimeInMinutes = 60;

        /// <summary>
        /// Gets the security token.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>
        /// The SAML token
        /// </returns>
        public static SecurityToken GetSecurityToken(X509Certificate2 certificate)
        {
            // A missing setting stops the call before any network traffic occurs.
            if(ConfigurationManager.AppSettings["STSAppliesTo"] == null)
            {
                throw new ArgumentNullException("STSAppliesTo configuration parameter not found.");
            }

            string stsAppliesTo = ConfigurationManager.AppSettings["STSAppliesTo"].ToString();

            // Starting at the current UTC time, the lifetime spans 60 minutes; a request made at
            // 10:00 UTC asks for a token valid until 11:00 UTC.
            var rst = new RequestSecurityToken
            {
                AppliesTo = new EndpointAddress(stsAppliesTo),
                Lifetime = new Lifetime(DateTime.UtcNow, DateTime.UtcNow.AddMinutes(TokenLifeTimeInMinutes)),
                RequestType = RequestType,
                TokenType = TokenType
            };

            // The false argument marks each claim as not optional.
            rst.Claims.Add(new RequestClaim(ABNClaim, false));
            rst.Claims.Add(new RequestClaim(CertificateClaim, false));

            WSTrustChannelFactory factory = null;
            WSTrustChannel channel = null;
            SecurityToken samlToken = null;

            try
            {
                factory = new WSTrustChannelFactory(EndpointConfigurationName);
                factory.Credentials.ClientCertificate.Certificate = certificate;

                channel = (WSTrustChannel)factory.CreateChannel();
                // Issue sends the request and returns the issued token. Any exception here
                // propagates once the finally block has cleaned up.
                samlToken = channel.Issue(rst);
            }
            finally
            {
                // The channel is closed before its factory. A faulted channel is aborted instead,
                // as Close would throw there and replace the original exception.
                if (channel != null)
                {
                    if (channel.State == CommunicationState.Faulted) channel.Abort(); else channel.Close();
                }

                if (factory != null)
                    factory.Close();
            }

            // The token reaches this line only when Issue returned without throwing.
            return samlToken;
        }
    }
}
