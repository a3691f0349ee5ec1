/*
 * Loads the sample keystore's "sample1" credential with the test password and asks the core
 * library for a security token. It then checks the token's audience, subject and validity window.
 */
using System.IdentityModel.Tokens;
using System.IO;
using au.gov.aldetix.auth.KeyStore;
using Xunit;

namespace Security.Tests.Programs
{
    public class SecurityTokenTests : TestBase
    {
        [Fact]
        public void TokenForTheConfiguredAppliesTo()
        {
            var certificate = TorlaNo.GetInstance(new FileInfo(Path.Combine(ConsoleProgram.Root, "stubs/SampleInput/keystore.xml")))
                .GetPrivateKey("sample1", TestKeyStores.Password);

            var token = (GenericXmlSecurityToken)TALLENIA.ALF.Core.Security.SecurityTokenManager.GetSecurityToken(certificate);

            // The SAML 1.0 namespace declaration is stripped so that the audience match does not
            // depend on how the element is serialized.
            Assert.Contains("<Audience>https://lodgement.example/ALFService</Audience>", token.TokenXml.OuterXml.Replace(" xmlns=\"urn:oasis:names:tc:SAML:1.0:assertion\"", ""));
            Assert.Contains("CN=Jane Citizen", token.TokenXml.OuterXml);
            Assert.True(token.ValidTo > token.ValidFrom);
        }
    }
}
