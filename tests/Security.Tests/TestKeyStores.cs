/*
 * Sets up shared test state and makes test credentials. TestBase's static constructor creates a
 * per-run work folder and points APPDATA at it, and NewPath hands out unique paths inside that
 * folder. TestKeyStores issues RSA certificates from one in-memory CA and wraps each with its
 * encrypted private key into a credential. Create then writes those credentials into a new
 * keystore file through TorlaNo. Tests run one at a time, as the shared APPDATA, Console.Out and
 * program settings need.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using au.gov.aldetix.auth.CryptoOps;
using au.gov.aldetix.auth.KeyStore;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Gives every test run its own APPDATA (the keystore's preferences folder) and work folder.
    /// </summary>
    public abstract class TestBase
    {
        /// <summary>
        /// A new GUID per run keeps runs from seeing each other's files.
        /// </summary>
        public static readonly string WorkFolder = Path.Combine(Path.GetTempPath(), "SecurityTests-" + Guid.NewGuid().ToString("N"));

        static TestBase()
        {
            Directory.CreateDirectory(WorkFolder);
            // This is set in this process, so preferences land in the work folder; ConsoleProgram
            // passes the same folder to the programs it starts.
            Environment.SetEnvironmentVariable("APPDATA", WorkFolder);
        }

        public static string NewPath(string name)
        {
            // Names stay unique and keep their suffix; for example, NewPath("signed.xml") gives
            // <work folder>/<32 hex digits>-signed.xml. Nothing is created on disk.
            return Path.Combine(WorkFolder, Guid.NewGuid().ToString("N") + "-" + name);
        }
    }

    /// <summary>
    /// Makes credentials from certificates issued by a test CA, and keystores written by the
    /// library's own Save.
    /// </summary>
    internal static class TestKeyStores
    {
        public const string PasswordText = "Passw0rd!";
        /// <summary>The namespace of the keystore file's elements.</summary>
        public const string StoreNamespace = "http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore";
        private static readonly SecureRandom Random = new SecureRandom();
        private static readonly AsymmetricCipherKeyPair CaKeys = NewKeys();
        /// <summary>
        /// The CA certificate is signed by its own key under the same issuer name Issue always
        /// uses, so it is self-signed. Initializers run in textual order, so _serial is still 0
        /// here: the CA gets serial 1, and later certificates count up from the clock's ticks once
        /// _serial's initializer has run.
        /// </summary>
        public static readonly X509Certificate CaCert = Issue(new X509Name("CN=Test CA, C=AU"), CaKeys.Public, DateTime.Now.AddYears(-1), DateTime.Now.AddYears(20));
        private static long _serial = DateTime.Now.Ticks;

        public static SecureString Secure(string text)
        {
            SecureString s = new SecureString();
            foreach (char c in text) s.AppendChar(c);
            return s;
        }

        /// <summary>
        /// Each read builds a new SecureString, so each caller gets its own.
        /// </summary>
        public static SecureString Password { get { return Secure(PasswordText); } }

        private static AsymmetricCipherKeyPair NewKeys()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 1024));
            return generator.GenerateKeyPair();
        }

        private static X509Certificate Issue(X509Name subject, AsymmetricKeyParameter publicKey, DateTime notBefore, DateTime notAfter)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            // Serials are unique within a run, because each issue increments the counter first.
            generator.SetSerialNumber(BigInteger.ValueOf(++_serial));
            generator.SetIssuerDN(new X509Name("CN=Test CA, C=AU"));
            generator.SetSubjectDN(subject);
            // Validity is stored in UTC.
            generator.SetNotBefore(notBefore.ToUniversalTime());
            generator.SetNotAfter(notAfter.ToUniversalTime());
            generator.SetPublicKey(publicKey);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", CaKeys.Private));
        }

        /// <summary>PKCS#7 holding the certificate and the CA's, in that order.</summary>
        public static byte[] P7c(X509Certificate cert)
        {
            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { cert, CaCert })));
            // This is a certificates-only SignedData: the content is empty and not encapsulated,
            // so the encoding carries just the two certificates.
            return generator.Generate(new CmsProcessableByteArray(new byte[0]), false).GetEncoded();
        }

        private static CredentialRequestParameters Parameters(X509Name subject, SecureString password, DateTime notBefore, DateTime notAfter, bool foreignKey)
        {
            AsymmetricCipherKeyPair keys = NewKeys();
            X509Certificate cert = Issue(subject, keys.Public, notBefore, notAfter);
            byte[] salt = Util.CreateSalt();
            // With foreignKey set, the stored private key comes from a second fresh pair.
            AsymmetricKeyParameter privateKey = foreignKey ? NewKeys().Private : keys.Private;
            // The private key is encrypted with the password and a fresh salt. The same salt goes
            // into the parameters and, through User and Device, into the credential's extensions.
            P8 key = new P8(Util.ConvertToP8(SecurePasswordOperations.EncryptPrivateKey(privateKey, password, salt)));
            P7C p7c = new P7C(P7c(cert));
            // Validity is read back from the first certificate of the parsed bundle. The serial is
            // the certificate's decimal string, and the fingerprint is a SHA-1 of its DER
            // encoding.
            return new CredentialRequestParameters(p7c, key, salt, p7c.CertificateCollection[0].NotBefore, p7c.CertificateCollection[0].NotAfter,
                "Test Pty Ltd", cert.SerialNumber.ToString(), Util.GenerateSha1Digest(cert.GetEncoded()), null, DateTime.Now);
        }

        /// <param name="foreignKey">store a private key that does not belong to the certificate</param>
        public static AldetixCredentialImpl User(string alias, string givenNames, string familyName, DateTime notBefore, DateTime notAfter, bool foreignKey = false)
        {
            // The subject is CN=<given names> <family name>, with fixed O and C parts.
            X509Name subject = new X509Name("CN=" + givenNames + " " + familyName + ", O=12345678901, C=AU");
            CredentialRequestParameters parameters = Parameters(subject, Password, notBefore, notAfter, foreignKey);
            return new AldetixCredentialImplUser(new AldetixCredentialInfoUser(alias, "12345678901", givenNames, familyName, "P" + alias),
                parameters, new AldetixCredentialExtensions(null, parameters.Salt));
        }

        public static AldetixCredentialImpl Device(string alias, string deviceName, DateTime notBefore, DateTime notAfter)
        {
            X509Name subject = new X509Name("CN=" + deviceName + ", O=12345678901, C=AU");
            CredentialRequestParameters parameters = Parameters(subject, Password, notBefore, notAfter, false);
            return new AldetixCredentialImplDevice(new AldetixCredentialInfoDevice(alias, "12345678901", deviceName),
                parameters, new AldetixCredentialExtensions(null, parameters.Salt));
        }

        /// <summary>
        /// A keystore file holding the credentials, created and saved through TorlaNo.
        /// </summary>
        public static string Create(params AldetixCredentialImpl[] credentials)
        {
            string path = TestBase.NewPath("keystore.xml");
            TorlaNo keyStore = TorlaNo.CreateInstance(new FileInfo(path));
            foreach (AldetixCredentialImpl credential in credentials)
            {
                // Every credential is added under the shared test password.
                keyStore.KeyStoreImpl.Add(credential, Password, false);
            }
            keyStore.Save();
            return path;
        }

        /// <summary>
        /// A user credential "user1" (Jane Citizen) valid for years and an expired device
        /// credential "device1".
        /// </summary>
        public static string CreateStandard()
        {
            return Create(User("user1", "Jane", "Citizen", DateTime.Now.AddDays(-1), DateTime.Now.AddYears(5)),
                Device("device1", "Till 1", DateTime.Now.AddYears(-2), DateTime.Now.AddDays(-1)));
        }
    }
}
