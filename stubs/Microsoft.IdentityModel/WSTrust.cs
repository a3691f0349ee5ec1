// Stand-in for the parts of Microsoft.IdentityModel (not on NuGet, not in Mono) that the programs
// call. The security token service behind WSTrustChannel.Issue is a sign-in service that can't be
// had: this plain stand-in makes the token from the request and the client certificate, with no
// network.
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;

namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    public class RequestSecurityToken
    {
        private readonly Collection<RequestClaim> _claims = new Collection<RequestClaim>();

        public EndpointAddress AppliesTo { get; set; }
        public Lifetime Lifetime { get; set; }
        public string RequestType { get; set; }
        public string TokenType { get; set; }
        public Collection<RequestClaim> Claims { get { return _claims; } }
    }

    public class Lifetime
    {
        public Lifetime(DateTime created, DateTime expires)
        {
            Created = created;
            Expires = expires;
        }

        public DateTime Created { get; private set; }
        public DateTime Expires { get; private set; }
    }

    public class RequestClaim
    {
        public RequestClaim(string claimType, bool isOptional)
        {
            ClaimType = claimType;
        }

        public string ClaimType { get; private set; }
    }

    [ServiceContract(ConfigurationName = "Microsoft.IdentityModel.Protocols.WSTrust.IWSTrustChannelContract")]
    public interface IWSTrustChannelContract
    {
        SecurityToken Issue(RequestSecurityToken request);
    }

    /// <summary>
    /// Made from a named client endpoint of the .config file, so that a missing endpoint fails
    /// here as it does for any channel factory.
    /// </summary>
    public class WSTrustChannelFactory : ChannelFactory<IWSTrustChannelContract>
    {
        public WSTrustChannelFactory(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public new IWSTrustChannelContract CreateChannel()
        {
            return new WSTrustChannel(Credentials.ClientCertificate.Certificate);
        }
    }

    public class WSTrustChannel : IWSTrustChannelContract
    {
        private const string AssertionNamespace = "urn:oasis:names:tc:SAML:1.0:assertion";
        private readonly X509Certificate2 _certificate;

        public WSTrustChannel(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        /// <summary>
        /// A token for the request's AppliesTo and lifetime, naming the client certificate's
        /// subject and the claims asked for, with the certificate as its proof.
        /// </summary>
        public SecurityToken Issue(RequestSecurityToken request)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement assertion = doc.CreateElement("Assertion", AssertionNamespace);
            assertion.SetAttribute("AssertionID", "_" + Guid.NewGuid().ToString("N"));
            assertion.SetAttribute("TokenType", request.TokenType);
            XmlElement audience = doc.CreateElement("Audience", AssertionNamespace);
            audience.InnerText = request.AppliesTo.Uri.ToString();
            assertion.AppendChild(audience);
            XmlElement subject = doc.CreateElement("NameIdentifier", AssertionNamespace);
            subject.InnerText = _certificate.Subject;
            assertion.AppendChild(subject);
            foreach (RequestClaim claim in request.Claims)
            {
                XmlElement attribute = doc.CreateElement("Attribute", AssertionNamespace);
                attribute.SetAttribute("AttributeName", claim.ClaimType);
                assertion.AppendChild(attribute);
            }
            return new GenericXmlSecurityToken(assertion, new X509SecurityToken(_certificate),
                request.Lifetime.Created, request.Lifetime.Expires, null, null, null);
        }

        public CommunicationState State { get; private set; }

        public void Close()
        {
            State = CommunicationState.Closed;
        }

        public void Abort()
        {
            State = CommunicationState.Closed;
        }
    }

    public static class ChannelFactoryOperations
    {
        /// <summary>
        /// Prepares a factory for channels that carry an issued token; the stand-in's
        /// basicHttpBinding channels need nothing more.
        /// </summary>
        public static void ConfigureChannelFactory<TChannel>(ChannelFactory<TChannel> channelFactory)
        {
        }

        public static TChannel CreateChannelWithIssuedToken<TChannel>(this ChannelFactory<TChannel> factory, SecurityToken issuedToken)
        {
            return factory.CreateChannel();
        }
    }
}

namespace Microsoft.IdentityModel.Claims
{
    /// <summary>
    /// Claim type names; the programs import this namespace but use none of them.
    /// </summary>
    public static class ClaimTypes
    {
    }
}
