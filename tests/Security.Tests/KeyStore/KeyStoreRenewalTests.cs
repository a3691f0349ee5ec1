using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using au.gov.aldetix.auth.KeyStore;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace Security.Tests.KeyStore
{
    public class KeyStoreRenewalTests : TestBase
    {
        /// <summary>
        /// Static initialisers run in textual order, so Authority exists before StartAuthority
        /// below calls Start on it. Swapping these two lines would call Start on null.
        /// </summary>
        private static readonly RegistrationAuthority.RegistrationAuthority Authority = new RegistrationAuthority.RegistrationAuthority();
        private static readonly string AuthorityUrl = StartAuthority();

        private static string StartAuthority()
        {
            // Port 0 makes the OS pick a free port. The probe is stopped so that the authority can
            // bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Authority.Start(port);
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>A keystore with "soon" (expires within the renewal window), "later" and an expired device.</summary>
        private static string CreateKeyStore()
        {
            // soon has six months left and is ready for renewal, later has five years, and device1
            // expired yesterday.
            return TestKeyStores.Create(
                TestKeyStores.User("soon", "Sam", "Soon", DateTime.Now.AddDays(-1), DateTime.Now.AddMonths(6)),
                TestKeyStores.User("later", "Len", "Later", DateTime.Now.AddDays(-1), DateTime.Now.AddYears(5)),
                TestKeyStores.Device("device1", "Till 1", DateTime.Now.AddYears(-2), DateTime.Now.AddDays(-1)));
        }

        private static AldetixConfig Config(string path, string ntype, string endpoint, RenewalMode mode)
        {
            AldetixConfig config = new AldetixConfig(path) { InitKeyStoreRenewalMode = mode };
            // The HTTP tests pass a null ntype, while the folder test names a requester class. The
            // endpoint is either the authority URL or the request folder.
            config.Current.AldetixRequester.ntype = ntype;
            config.Current.AldetixRequester.sendEndpoint = endpoint;
            return config;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms for at most 300 tries, about 30 seconds, then asserts once more
            // so that a timeout fails the test.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        private static void AssertRenewed(string path, System.Security.Cryptography.X509Certificates.X509Certificate2 oldCert)
        {
            TorlaNo reopened = TorlaNo.GetInstance(new FileInfo(path));
            var newCert = reopened.GetPublicCertificate("soon");
            Assert.Contains("Stand-in Registration Authority CA", newCert.Issuer);
            Assert.Equal(new Org.BouncyCastle.Math.BigInteger(newCert.SerialNumber, 16).ToString(), reopened.GetCredential("soon").SerialNo);
            Assert.Equal("Organisation 12345678901", reopened.GetCredential("soon").OrganisationLegalName);
            Assert.True(reopened.GetPrivateKey("soon", TestKeyStores.Password).HasPrivateKey);
            // Looking up the old certificate still returns a key with the old thumbprint, so the
            // previous key is kept alongside the new one.
            Assert.Equal(oldCert.Thumbprint, reopened.GetPrivateKey(oldCert, TestKeyStores.Password).Thumbprint);
        }

        [Fact]
        public void IsReadyForRenewal()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(CreateKeyStore()));

            Assert.True(keyStore.IsReadyForRenewal("soon"));
            Assert.False(keyStore.IsReadyForRenewal("later"));
            Assert.False(keyStore.IsReadyForRenewal("device1"));

            // edge expires in 14 months and 10 days.
            string path = TestKeyStores.Create(TestKeyStores.User("edge", "Ed", "Edge", DateTime.Now.AddDays(-1), DateTime.Now.AddMonths(14).AddDays(10)));
            AldetixConfig config = new AldetixConfig(path);
            config.Current.expireTimeMonths = 1;
            // With expireTimeMonths set to 1, edge is not ready.
            Assert.False(TorlaNo.GetInstance(config).IsReadyForRenewal("edge"));
            config.Current.expireTimeDays = 11;
            // Adding expireTimeDays 11 to the same config makes edge ready, so the days value
            // widens the window even though the months value is unchanged. A fresh instance is
            // built from the config each time.
            Assert.True(TorlaNo.GetInstance(config).IsReadyForRenewal("edge"));

            // a changed password holds renewal back until the store is saved and read again
            keyStore.ChangePassword(TestKeyStores.Password, TestKeyStores.Secure("N3wPassword"));
            Assert.False(keyStore.IsReadyForRenewal("soon"));
        }

        [Fact]
        public void RenewSynchronously()
        {
            string path = CreateKeyStore();
            TorlaNo keyStore = TorlaNo.GetInstance(Config(path, null, AuthorityUrl, RenewalMode.Synchronous));
            var oldCert = keyStore.GetPublicCertificate("soon");

            // In synchronous mode the whole exchange finishes inside Renew. The request waits as
            // PendingSave, and the credential is not offered for renewal again before Save.
            Assert.True(keyStore.Renew("soon", TestKeyStores.Password));
            Assert.Equal(new[] { "soon (PendingSave)" }, keyStore.OutstandingRequests());
            Assert.False(keyStore.IsReadyForRenewal("soon"));
            keyStore.Save();

            AssertRenewed(path, oldCert);
            Assert.Throws<InvalidRenewalOperationException>(() =>
                TorlaNo.GetInstance(Config(path, null, AuthorityUrl, RenewalMode.Asynchronous)).Renew("soon", TestKeyStores.Password));
        }

        [Fact]
        public void ErrorAnswerLeavesCredential()
        {
            string path = TestKeyStores.Create(TestKeyStores.User("soon", "Sam", "Soon", DateTime.Now.AddDays(-1), DateTime.Now.AddMonths(6), true));
            TorlaNo keyStore = TorlaNo.GetInstance(Config(path, null, AuthorityUrl, RenewalMode.Synchronous));
            string thumbprint = keyStore.GetPublicCertificate("soon").Thumbprint;

            keyStore.Renew("soon", TestKeyStores.Password);
            Assert.Equal(new[] { "soon (ReceiveError)" }, keyStore.OutstandingRequests());
            keyStore.Save();

            // The reopened store still has the original certificate, so an error answer leaves the
            // credential unchanged even after Save.
            Assert.Equal(thumbprint, TorlaNo.GetInstance(new FileInfo(path)).GetPublicCertificate("soon").Thumbprint);
        }

        [Fact]
        public void RenewAsynchronouslyOnKeyFetch()
        {
            string path = CreateKeyStore();
            TorlaNo keyStore = TorlaNo.GetInstance(Config(path, null, AuthorityUrl, RenewalMode.Asynchronous));
            var oldCert = keyStore.GetPublicCertificate("soon");

            // In asynchronous mode, fetching the key is what starts renewal. The wait below
            // watches the store file itself, which shows the renewed credential is written without
            // the test calling Save.
            keyStore.GetPrivateKey("soon", TestKeyStores.Password);

            WaitFor(() => File.ReadAllText(path).Contains("previousKey"));
            keyStore.Save(); // writes the renewed credential a second time
            XmlDocument saved = new XmlDocument();
            saved.Load(path);
            // A single previousKeyType after the second Save shows that saving again adds no
            // further previous-key entry.
            Assert.Equal(1, saved.GetElementsByTagName("previousKeyType", TestKeyStores.StoreNamespace).Count);
            AssertRenewed(path, oldCert);
        }

        [Fact]
        public void RenewThroughRequestFolder()
        {
            string path = CreateKeyStore();
            string folder = NewPath("requests");
            TorlaNo keyStore = TorlaNo.GetInstance(Config(path, "au.gov.aldetix.auth.KeyStore.AldetixRequesterFile", folder, RenewalMode.Asynchronous));
            var oldCert = keyStore.GetPublicCertificate("soon");

            keyStore.GetPrivateKey("soon", TestKeyStores.Password);
            string requestFile = Path.Combine(folder, "soon-Request.xml");
            // With the file requester the request appears as soon-Request.xml. Its status stays
            // Sent until a response file arrives.
            WaitFor(() => File.Exists(requestFile));
            Assert.Equal(new[] { "soon (Sent)" }, keyStore.OutstandingRequests());
            XmlDocument request = new XmlDocument();
            request.Load(requestFile);
            CmsSignedData cms = new CmsSignedData(Convert.FromBase64String(request.GetElementsByTagName("cmsB64")[0].InnerText));
            // The request uses SHA-256 for the CMS signer, SHA-256 with RSA for the PKCS#10, and a
            // 2048-bit RSA key.
            Assert.Equal(CmsSignedGenerator.DigestSha256, cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single().DigestAlgOid);
            Pkcs10CertificationRequest pkcs10 = new Pkcs10CertificationRequest((byte[])cms.SignedContent.GetContent());
            Assert.Equal(PkcsObjectIdentifiers.Sha256WithRsaEncryption.Id, pkcs10.SignatureAlgorithm.Algorithm.Id);
            Assert.Equal(2048, ((RsaKeyParameters)pkcs10.GetPublicKey()).Modulus.BitLength);
            // The answer is written under a temporary name and then moved to soon-Response.xml, so
            // the response file appears complete in a single step.
            File.WriteAllText(Path.Combine(folder, "answer.tmp"), Authority.Answer(File.ReadAllText(requestFile)));
            File.Move(Path.Combine(folder, "answer.tmp"), Path.Combine(folder, "soon-Response.xml"));

            WaitFor(() => File.ReadAllText(path).Contains("previousKey"));
            AssertRenewed(path, oldCert);
        }
    }
}
