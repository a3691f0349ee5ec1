/*
 * Tests keystore changes and their persistence: creating, saving and reloading, the lock and
 * backup files, deleting, password checks and changes, copying between stores, and certificate
 * facts. Changes stay in the instance until Save, so most tests confirm them by opening a fresh
 * instance on the same path. The standard store holds user1 and device1.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using au.gov.aldetix.auth.KeyStore;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Xunit;

namespace Security.Tests.KeyStore
{
    public class KeyStoreWriteTests : TestBase
    {
        [Fact]
        public void CreateKeyStore()
        {
            string path = NewPath("new.xml");
            TorlaNo created = TorlaNo.CreateInstance(new FileInfo(path));
            // A newly created store has no credentials.
            Assert.Equal(0, created.GetCredentialCount());
            created.Save();

            Assert.Equal(0, TorlaNo.GetInstance(new FileInfo(path)).GetCredentialCount());
            // After Save the file exists, so creating at the same path fails.
            Assert.Throws<KeyStoreFoundException>(() => TorlaNo.CreateInstance(new FileInfo(path)));
        }

        [Fact]
        public void SaveAndReload()
        {
            string path = TestKeyStores.CreateStandard();
            // Creating the standard store already leaves a .bak beside it.
            Assert.True(File.Exists(path + ".bak"));
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(path));

            keyStore.DeleteCredential("device1");
            // Reload drops the unsaved deletion, bringing the count back to 2, and leaves no .lock
            // file behind.
            keyStore.Reload();
            Assert.Equal(2, keyStore.GetCredentialCount());
            Assert.False(File.Exists(path + ".lock"));

            keyStore.DeleteCredential("device1");
            keyStore.Save();
            Assert.Equal(1, TorlaNo.GetInstance(new FileInfo(path)).GetCredentialCount());
            // The backup written by this Save also has one credential, so it holds the new content
            // rather than the previous one.
            Assert.Equal(1, TorlaNo.GetInstance(new FileInfo(path + ".bak")).GetCredentialCount());

            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
            // With the file's write time set a minute ahead, Save throws KeyStoreInvalidException
            // instead of writing.
            Assert.Throws<KeyStoreInvalidException>(() => keyStore.Save());
        }

        [Fact]
        public void HeldLockStopsSaveAfterItsTimeout()
        {
            string path = TestKeyStores.CreateStandard();
            AldetixConfig config = new AldetixConfig(path);
            // A one-second wait with no retries keeps the failing Save short.
            config.Current.AldetixSerializer.Transporter.lockTimeoutSeconds = 1;
            config.Current.AldetixSerializer.Transporter.lockRetryCount = 0;
            TorlaNo keyStore = TorlaNo.GetInstance(config);

            // The existing .lock file makes LockAcquire's CreateNew fail, so Save waits out its
            // timeout and throws. The 1 to 10 second range allows for the wait plus slow machines.
            // Once the file is deleted, Save works.
            File.WriteAllText(path + ".lock", "");
            DateTime start = DateTime.UtcNow;
            Assert.Throws<KeyStoreLockException>(() => keyStore.Save());
            Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 1, 10);
            File.Delete(path + ".lock");
            keyStore.Save();
        }

        [Fact]
        public void DeleteCredentials()
        {
            string path = TestKeyStores.CreateStandard();
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(path));

            // One unknown alias fails the whole call, and user1 is still present afterwards, so
            // nothing is deleted before the check.
            Assert.Throws<NoSuchAliasException>(() => keyStore.DeleteCredentials(new[] { "user1", "nobody" }));
            Assert.Equal(2, keyStore.GetCredentialCount());
            var deletedCert = keyStore.GetPublicCertificate("user1");
            keyStore.DeleteCredentials(new[] { "user1", "device1" });
            Assert.Equal(0, keyStore.GetCredentialCount());
            // After deletion, a lookup by the old certificate returns null instead of throwing.
            Assert.Null(keyStore.GetPrivateKey(deletedCert, TestKeyStores.Password));
            keyStore.Save();
            Assert.DoesNotContain("user1", File.ReadAllText(path));

            string other = TestKeyStores.CreateStandard();
            TorlaNo store = TorlaNo.GetInstance(new FileInfo(other));
            // DeleteStore empties the credentials in the instance. They are gone from the file
            // only after Save.
            store.DeleteStore();
            Assert.Equal(0, store.GetCredentialCount());
            store.Save();
            Assert.Equal(0, TorlaNo.GetInstance(new FileInfo(other)).GetCredentialCount());
        }

        [Fact]
        public void CheckPasswords()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));
            var wrong = TestKeyStores.Secure("Wrong1pass");

            Assert.True(keyStore.IsCorrectPassword(TestKeyStores.Password));
            Assert.True(keyStore.IsCorrectPassword("device1", TestKeyStores.Password));
            Assert.False(keyStore.IsCorrectPassword("device1", wrong));
            Assert.False(keyStore.IsCorrectPassword(wrong));
            Assert.Throws<IncorrectPasswordException>(() => keyStore.CheckIsCorrectPassword(wrong, true));
            // Three failing checks leave the count at 2, so not every failing call is counted. A
            // correct check resets the count to 0.
            Assert.Equal(2, keyStore.GetIncorrectPasswordAttempts());
            keyStore.CheckIsCorrectPassword(TestKeyStores.Password);
            Assert.Equal(0, keyStore.GetIncorrectPasswordAttempts());
        }

        [Fact]
        public void ChangePassword()
        {
            string path = TestKeyStores.CreateStandard();
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(path));
            var newPassword = TestKeyStores.Secure("N3wPassword");

            // A new password that breaks the policy, and a wrong old password, each fail before
            // any change. The old password still works on the next line.
            Assert.Throws<PasswordPolicyException>(() => keyStore.ChangePassword(TestKeyStores.Password, TestKeyStores.Secure("short")));
            Assert.Throws<IncorrectPasswordException>(() => keyStore.ChangePassword(TestKeyStores.Secure("Wrong1pass"), newPassword));
            keyStore.ChangePassword(TestKeyStores.Password, newPassword);
            keyStore.Save();

            TorlaNo reopened = TorlaNo.GetInstance(new FileInfo(path));
            Assert.True(reopened.GetPrivateKey("user1", newPassword).HasPrivateKey);
            Assert.Throws<IncorrectPasswordException>(() => reopened.GetPrivateKey("user1", TestKeyStores.Password));

            XmlDocument saved = new XmlDocument();
            saved.Load(path);
            var key = EncryptedPrivateKeyInfo.GetInstance(Asn1Object.FromByteArray(Convert.FromBase64String(saved.GetElementsByTagName("protectedPrivateKey", TestKeyStores.StoreNamespace)[0].InnerText)));
            // The saved key is an encrypted PKCS#8 structure with PKCS#12 PBE parameters using
            // 100000 iterations. It is read from the first protectedPrivateKey element.
            Assert.Equal(100000, Pkcs12PbeParams.GetInstance(key.EncryptionAlgorithm.Parameters).Iterations.IntValue);
        }

        [Fact]
        public void CopyCredential()
        {
            TorlaNo source = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));
            string targetPath = TestKeyStores.Create(TestKeyStores.Device("device1", "Other till", DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1)));
            TorlaNo target = TorlaNo.GetInstance(new FileInfo(targetPath));
            var targetPassword = TestKeyStores.Password;
            var wrong = TestKeyStores.Secure("Wrong1pass");

            // Source and target passwords are checked separately, each failing with its own
            // exception. Copying onto an existing alias fails unless the last argument is true.
            Assert.Throws<IncorrectSourcePasswordException>(() => source.CopyCredential("user1", wrong, target, targetPassword, false));
            Assert.Throws<IncorrectTargetPasswordException>(() => source.CopyCredential("user1", TestKeyStores.Password, target, wrong, false));
            Assert.Throws<CannotReplaceCredentialException>(() => source.CopyCredential("device1", TestKeyStores.Password, target, targetPassword, false));

            source.CopyCredential("user1", TestKeyStores.Password, target, targetPassword, false);
            source.CopyCredential("device1", TestKeyStores.Password, target, targetPassword, true);
            target.Save();

            TorlaNo reopened = TorlaNo.GetInstance(new FileInfo(targetPath));
            Assert.Equal(2, reopened.GetCredentialCount());
            Assert.True(reopened.GetPrivateKey("user1", targetPassword).HasPrivateKey);
            // device1's thumbprint now matches the source, so the replace overwrote the target's
            // own device1.
            Assert.Equal(source.GetPublicCertificate("device1").Thumbprint, reopened.GetPublicCertificate("device1").Thumbprint);
        }

        [Fact]
        public void CertificatesAndFacts()
        {
            TorlaNo keyStore = TorlaNo.GetInstance(new FileInfo(TestKeyStores.CreateStandard()));

            Assert.Contains("Jane Citizen", keyStore.GetPublicCertificate("user1").Subject);
            // The chain holds the user certificate first and the test CA second.
            Assert.Equal(2, keyStore.GetX509CertificateChain("user1").Count);
            Assert.Contains("CN=Test CA", keyStore.GetX509CertificateChain("user1")[1].Subject);
            Assert.True(keyStore.IsCredentialValid("user1"));
            Assert.False(keyStore.IsCredentialValid("device1"));
            Assert.EndsWith(".xml", keyStore.Name);
            Assert.Equal("1.0", keyStore.Version.KeyStore);
            Assert.Equal(20, keyStore.Salt().Length);
            Assert.StartsWith("Name=default; Code=", keyStore.ToString());
        }
    }
}
