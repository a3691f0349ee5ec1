using System;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using ALF.TestHarness.ALFServices;
using au.gov.aldetix.auth.KeyStore;

namespace ALF.TestHarness
{
    /// <summary>
    /// Wraps keystore access, password entry and the lodgement service call.
    /// </summary>
    public class TestHarnessProcessor
    {
        /// <summary>
        /// Processes the file.
        /// </summary>
        /// <param name="signedXmlFileName">Name of the signed XML file.</param>
        /// <param name="emailAddress">Email address.</param>
        /// <param name="oneTimeToken">The one time token</param>
        /// <param name="certificate">The certificate.</param>
        /// <returns>
        /// The response id
        /// </returns>
        public Guid ProcessFile(string signedXmlFileName, string emailAddress, string oneTimeToken, X509Certificate2 certificate)
        {
            using (ALFServiceClient alfServiceClient = new ALFServiceClient(certificate))
            {
                // ChainTrust requires the service certificate to chain to a trusted root; peer
                // trust alone is not accepted.
                alfServiceClient.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;

                // The file is reparsed and re-serialised through OuterXml; because whitespace was
                // already stripped when signing, the bytes sent still match the signed content.
                string signedXml = File.ReadAllText(signedXmlFileName);
                var doc = new XmlDocument { PreserveWhitespace = false };
                var reader = XmlReader.Create(new StringReader(signedXml));
                doc.Load(reader);

                SubmitLodgementRequest submitLodgementRequest = new SubmitLodgementRequest
                {
                    EmailAddress = emailAddress,
                    Payload = System.Text.Encoding.UTF8.GetBytes(doc.OuterXml),
                    OneTimeToken = oneTimeToken
                };

                SubmitLodgementResponse submitLodgementResponse = alfServiceClient.SubmitLodgement(submitLodgementRequest);
                return submitLodgementResponse.CorrelationId;
            }
        }

        /// <summary>
        /// Gets the secure string.
        /// </summary>
        /// <returns></returns>
        public SecureString GetSecureString()
        {
            SecureString password = new SecureString();
            char key;
            do
            {
                // Reading with intercept true keeps the typed characters off the screen; each one
                // is echoed as an asterisk instead.
                ConsoleKeyInfo keyInfo = Console.ReadKey(true);
                key = keyInfo.KeyChar;
                // Enter ends input. Backspace takes back the last character, other control keys are
                // appended as characters, and an immediate Enter gives an empty password.
                if (keyInfo.Key == ConsoleKey.Backspace)
                {
                    if (password.Length > 0)
                    {
                        password.RemoveAt(password.Length - 1);
                        Console.Write("\b \b");
                    }
                }
                else if (key != '\r')
                {
                    password.AppendChar(key);
                    Console.Write("*");
                }

            } while (key != '\r');
            Console.WriteLine();

            return password;
        }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="keyStorePath">The key store path.</param>
        /// <param name="ausKeySubjectId">The aus key subject id.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        /// <exception cref="System.UnauthorizedAccessException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.KeyStoreNotFoundException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.IncorrectPasswordException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.NoSuchAliasException"></exception>
        public X509Certificate2 GetCertificate(string keyStorePath, string ausKeySubjectId, SecureString password)
        {
            // Resolving to the full path lets a relative keystore path work from the current
            // directory.
            FileInfo fileInfo = new FileInfo(keyStorePath);
            var keystorefileinfo = new FileInfo(fileInfo.FullName);

            TorlaNo keyStore = TorlaNo.GetInstance(keystorefileinfo);

            //Get credentials from the keystore of the given user
            X509Certificate2 certificate = keyStore.GetPrivateKey(ausKeySubjectId, password);
            return certificate;
        }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="keyStorePath">The key store path.</param>
        /// <param name="firstName">First Name</param>
        /// <param name="surname">Surname</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        /// <exception cref="System.UnauthorizedAccessException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.KeyStoreNotFoundException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.IncorrectPasswordException"></exception>
        /// <exception cref="au.gov.aldetix.auth.KeyStore.Exceptions.NoSuchAliasException"></exception>
        public X509Certificate2 GetCertificate(string keyStorePath, string firstName, string surname, SecureString password)
        {
            FileInfo fileInfo = new FileInfo(keyStorePath);
            var keystorefileinfo = new FileInfo(fileInfo.FullName);
            TorlaNo keyStore = TorlaNo.GetInstance(keystorefileinfo);

            //Get credentials from the keystore of the given user
            var credentials = keyStore.GetAllCredentials();
            string keyAlias = null;

            // Only user credentials are considered, and the first one whose given names and family
            // name both match exactly, case-sensitive, wins.
            foreach(AldetixCredential credential in credentials)
            {
                if(credential.CredentialType == CredentialType.UserCredential)
                {
                    var user = (AldetixUserCredential)credential;
                    if(user.GivenNames == firstName && user.FamilyName == surname)
                    {
                        keyAlias = credential.Alias;
                        break;
                    }
                }
            }

            // Returns null when no credential matches; the password is not checked at all in that
            // case.
            if(!string.IsNullOrWhiteSpace(keyAlias))
            {
                X509Certificate2 certificate = keyStore.GetPrivateKey(keyAlias, password);
                return certificate;
            }

            return null;
        }
    }
}
