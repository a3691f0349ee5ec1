/*
 * Tests read-only keystore operations on the standard store from TestKeyStores. That store holds a
 * user credential user1, which the assertions treat as valid, and a device credential device1,
 * which they treat as not valid. Each test creates its own store file, so no state is shared
 * between tests. The last test uses two separate instances on one path.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using au.gov.aldetix.auth.KeyStore;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Xunit;

namespace Security.Tests.KeyStore
{
    public class KeyStoreReadTests : TestBase
    {
        [Fact]
        public void OpenKeyStoreFile()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));
            Assert.Equal(2, keyStore.GetCredentialCount());
            // Opening a path with no file fails with KeyStoreNotFoundException.
            Assert.Throws<KeyStoreNotFoundException>(() => TorlaNo.GetInstance(new FileInfo(NewPath("missing.xml"))));
        }

        [Fact]
        public void ListCredentials()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));

            // The aliases are sorted before comparing, so the store's own ordering does not
            // matter.
            Assert.Equal(new[] { "device1", "user1" }, keyStore.GetAllCredentials().Select(c => c.Alias).OrderBy(a => a));
            AldetixUserCredential user = Assert.IsType<AldetixUserCredential>(Assert.Single(keyStore.GetUserCredentials()));
            Assert.Equal("Jane", user.GivenNames);
            Assert.Equal("Citizen", user.FamilyName);
            Assert.Equal(CredentialType.UserCredential, user.CredentialType);
            Assert.Single(keyStore.GetValidUserCredentials());
            Assert.Equal("device1", Assert.Single(keyStore.GetDeviceCredentials()).Alias);
            // device1 is listed as a device credential yet is missing from the valid list, so
            // validity is checked separately from type.
            Assert.Empty(keyStore.GetValidDeviceCredentials());
            Assert.Equal("Test Pty Ltd", keyStore.GetCredential("user1").OrganisationLegalName);
            Assert.Throws<NoSuchAliasException>(() => keyStore.GetCredential("nobody"));
        }

        [Fact]
        public void GetCertificateWithPrivateKey()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));

            X509Certificate2 cert = keyStore.GetPrivateKey("user1", TestKeyStores.Password);
            Assert.True(cert.HasPrivateKey);
            byte[] data = { 1, 2, 3 };
            // Signing with the returned private key and verifying with the certificate's public
            // key shows that the two keys belong together.
            byte[] signature = ((RSACryptoServiceProvider)cert.PrivateKey).SignData(data, "SHA1");
            Assert.True(((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(data, "SHA1", signature));

            Assert.True(keyStore.GetPrivateKey(keyStore.GetPublicCertificate("user1"), TestKeyStores.Password).HasPrivateKey);
            // The P12 bytes are opened with the plain-text form of the same password. Equal
            // thumbprints show the export carries the same certificate with its key.
            X509Certificate2 fromP12 = new X509Certificate2(keyStore.GetPrivateKeyAsP12ByteArray("user1", TestKeyStores.Password), TestKeyStores.PasswordText);
            Assert.Equal(cert.Thumbprint, fromP12.Thumbprint);
            Assert.True(fromP12.HasPrivateKey);

            // A wrong password throws instead of returning a certificate without a key.
            Assert.Throws<IncorrectPasswordException>(() => keyStore.GetPrivateKey("user1", TestKeyStores.Secure("Wrong1pass")));
            Assert.Throws<NoSuchAliasException>(() => keyStore.GetPrivateKey("nobody", TestKeyStores.Password));
        }

        [Fact]
        public void LastUsedCredentialIsKeptInPreferences()
        {
            string path = TestKeyStores.CreateStandard();
            // Fetching a key marks device1 as last used. A fresh instance reads this back without
            // any Save, so the record outlives the instance.
            TorlaNo.GetInstance(new FileInfo(path)).GetPrivateKey("device1", TestKeyStores.Password);

            Assert.Equal("device1", TorlaNo.GetInstance(new FileInfo(path)).GetLastUsedCredential().Alias);
        }
    }
}
