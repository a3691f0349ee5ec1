/*
 * ClientProcessor submits a signed XML lodgement to a remote service and returns the correlation
 * id that the service assigns to it. ProcessFile picks one of several generated service proxies by
 * looking for a keyword in the endpoint string, then sends the re-serialized document with the
 * caller's email address and one-time token. The certificate that ProcessFile needs can come from
 * either GetCertificate overload, which open a keystore file with a password, for example one read
 * from the console by GetSecureString. The class keeps no state between calls.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using au.gov.aldetix.auth.KeyStore;
using System.Security;

namespace TALLENIA.ALF.GUI
{
    public class ClientProcessor
    {
        /// <summary>
        /// The keyword checks run in order and the first match wins, so an endpoint such as "Site
        /// CALVETO" takes the Site branch. string.Contains is case-sensitive, so "site" matches no
        /// keyword. Any endpoint that matches no keyword falls through to the ALFService proxy. A
        /// null endpoint throws before any proxy is created.
        /// </summary>
        public Guid ProcessFile(string signedXmlFileName, string emailAddress, string oneTimeToken, X509Certificate2 certificate, string endpoint)
        {
            if (endpoint.Contains("Antenna"))
            {
                // The proxy is built with the caller's certificate, and the using block disposes
                // it even when the method returns from inside the block.
                using (TALLENIA.ALF.GUI.AntennaService.ALFServiceClient proxy = new TALLENIA.ALF.GUI.AntennaService.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    // The file text is parsed and then written out again through OuterXml with
                    // whitespace not preserved. As a result, the payload bytes can differ from the
                    // bytes in the file.
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    // Payload carries the UTF-8 bytes of the reloaded document; the email address
                    // and token are passed through unchanged.
                    var message = new TALLENIA.ALF.GUI.AntennaService.SubmitLodgementRequest ()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    // The service's CorrelationId is returned as the method's Guid result.
                    TALLENIA.ALF.GUI.AntennaService.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
            }
            else if (endpoint.Contains("Site"))
            {
                // Follows the same steps as the Antenna branch but uses the SiteReference types.
                // The contract for those types declares a ServiceFault fault on SubmitLodgement,
                // so a service fault comes back typed rather than as a plain fault.
                using (TALLENIA.ALF.GUI.SiteReference.ALFServiceClient proxy = new TALLENIA.ALF.GUI.SiteReference.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    var message = new TALLENIA.ALF.GUI.SiteReference.SubmitLodgementRequest()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    TALLENIA.ALF.GUI.SiteReference.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
        }
            else if (endpoint.Contains("CALVETO"))
            {
                // Follows the same read, reload and submit steps, using the CALVETO proxy types.
                using (TALLENIA.ALF.GUI.CALVETO.ALFServiceClient proxy = new TALLENIA.ALF.GUI.CALVETO.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    var message = new TALLENIA.ALF.GUI.CALVETO.SubmitLodgementRequest()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    TALLENIA.ALF.GUI.CALVETO.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
            }
                else if (endpoint.Contains("DeviceRego1.0"))
            {
                // The keyword "DeviceRego1.0" must appear literally, dot included, while the proxy
                // namespace has no dot.
                using (TALLENIA.ALF.GUI.DeviceRego10.ALFServiceClient proxy = new TALLENIA.ALF.GUI.DeviceRego10.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    var message = new TALLENIA.ALF.GUI.DeviceRego10.SubmitLodgementRequest()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    TALLENIA.ALF.GUI.DeviceRego10.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
            }
            else if (endpoint.Contains("PTS 900 Station"))
            {
                // The keyword "PTS 900 Station" must match exactly, spaces and case included.
                using (TALLENIA.ALF.GUI.PTS900StationRegistration.ALFServiceClient proxy = new TALLENIA.ALF.GUI.PTS900StationRegistration.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    var message = new TALLENIA.ALF.GUI.PTS900StationRegistration.SubmitLodgementRequest()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    TALLENIA.ALF.GUI.PTS900StationRegistration.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
            }
                else
            {
                // This is the default branch for every endpoint that matched no keyword above.
                using (ALFService.ALFServiceClient proxy = new ALFService.ALFServiceClient(certificate))
                {
                    string xmlString = File.ReadAllText(signedXmlFileName);
                    XmlDocument signedXmlDoc = new XmlDocument {PreserveWhitespace = false};
                    XmlReader reader = XmlReader.Create(new StringReader(xmlString));
                    signedXmlDoc.Load(reader);

                    var message = new ALFService.SubmitLodgementRequest()
                    {
                        EmailAddress = emailAddress,
                        Payload = Encoding.UTF8.GetBytes(signedXmlDoc.OuterXml),
                        OneTimeToken = oneTimeToken
                    };

                    ALFService.SubmitLodgementResponse results = proxy.SubmitLodgement(message);
                    return results.CorrelationId;
                }
            }
        }

        /// <summary>
        /// Reads a password from the console without echoing it, showing one asterisk per key.
        /// Enter ends input and is not stored; Backspace takes back the last character.
        /// </summary>
        public SecureString GetSecureString()
        {
            SecureString password = new SecureString();
            char nextLetter;
            do
            {
                // Passing true stops the console from echoing the key, so only the asterisks
                // written below are shown.
                ConsoleKeyInfo keyInfo = Console.ReadKey(true);
                nextLetter = keyInfo.KeyChar;
                if (keyInfo.Key == ConsoleKey.Backspace)
                {
                    // A Backspace pressed on empty input is ignored, so no asterisk is erased that
                    // was never written.
                    if (password.Length > 0)
                    {
                        password.RemoveAt(password.Length - 1);
                        // The sequence "\b \b" moves the cursor back, overwrites the last asterisk
                        // with a space and steps back again. For example, typing "ab" and then
                        // Backspace leaves one character stored and one asterisk shown.
                        Console.Write("\b \b");
                    }
                }
                else if (nextLetter != '\r')
                {
                    password.AppendChar(nextLetter);
                    Console.Write("*");
                }
            } while (nextLetter != '\r');
            // The Enter key was not echoed, so this line moves the console to a new line for any
            // later output.
            Console.WriteLine();
            return password;
        }

        /// <summary>
        /// Opens the keystore at keyStorePath and returns the private-key certificate stored under
        /// the given subject id, unlocked with the password.
        /// </summary>
        public X509Certificate2 GetCertificate(string keyStorePath, string ausKeySubjectId, SecureString password)
        {
            var keyStoreFile = new FileInfo(keyStorePath);
            // The second FileInfo is built from the first one's FullName, so a relative
            // keyStorePath is resolved against the current directory.
            var fileInfo = new FileInfo(keyStoreFile.FullName);
            var keyStore = TorlaNo.GetInstance(fileInfo);
            var cert = keyStore.GetPrivateKey(ausKeySubjectId, password);
            return cert;
        }

        /// <summary>
        /// Finds the first user credential whose given names and family name equal the arguments
        /// exactly, with case-sensitive ==. It then loads that credential's private key under its
        /// alias, and returns null if no credential matches.
        /// </summary>
        public X509Certificate2 GetCertificate(string keyStorePath, string firstName, string surname, SecureString password)
        {
            var keyStoreFile = new FileInfo(keyStorePath);
            var fileInfo = new FileInfo(keyStoreFile.FullName);
            var keyStore = TorlaNo.GetInstance(fileInfo);

            var credentials = keyStore.GetAllCredentials();
            string alias = null;
            foreach (var cred in credentials)
            {
                // Only user credentials are cast to AldetixUserCredential; credentials of any
                // other type are skipped.
                if (cred.CredentialType == CredentialType.UserCredential)
                {
                    var usercred = (AldetixUserCredential)cred;
                    if (usercred.GivenNames == firstName && usercred.FamilyName == surname)
                    {
                        alias = cred.Alias;
                        // The loop stops at the first match, so if two credentials share a name,
                        // the earlier one in GetAllCredentials order wins.
                        break;
                    }
                }
            }
            // An alias that was never set, or one that is empty or whitespace, returns null and
            // skips the key lookup.
            if (!string.IsNullOrWhiteSpace(alias))
            {
                var cert = keyStore.GetPrivateKey(alias, password);
                return cert;
            }
            else { return null; }
        }
    }
}
