/*
 * Reads run settings from the application config, prompts for a keystore password and loads a
 * signing certificate by subject id or by first name and surname. It then signs the configured
 * unsigned XML file into the signed-file path and submits that signed file through
 * ClientProcessor.ProcessFile. ProcessFile opens an ALFServiceClient authenticated by the same
 * certificate and sends the XML as UTF-8 bytes with the email address and one-time token. It
 * prints the returned correlation id. Failures of the known kinds are reported as console messages
 * rather than left to end the process.
 */
using TALLENIA.ALF.Client.ALFServices;
using TALLENIA.ALF.Core;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;


namespace TALLENIA.ALF.Client
{
    public class Program
    {
        /// <summary>
        /// One try block covers the whole run, so every failure after argument extraction is
        /// printed and control still reaches the final key prompt.
        /// </summary>
        private static void Main(string[] args)
        {
            var runArguments = ExtractArguments(args);

            var clientProcessor = new ClientProcessor();

            try
            {
                // The |= adds TLS 1.1 and 1.2 to whatever protocols are already enabled rather
                // than replacing them, and it runs before any service connection is opened.
                ServicePointManager.SecurityProtocol |=
                     SecurityProtocolType.Tls11 |
                     SecurityProtocolType.Tls12;

                Console.WriteLine($"{Environment.NewLine}Please enter your password for AusKey [{runArguments.AusKeySubjectId}] from the keystore at [{runArguments.Keystore}]");
                Console.Write($"{Environment.NewLine}Password: ");
                // The password is read once and used for the keystore lookup in whichever branch
                // runs below.
                var password = clientProcessor.GetSecureString();

                X509Certificate2 certificate = null;
                // A subject id that is null, empty or only whitespace selects lookup by first name
                // and surname instead; for example, an AusKeySubjectId of " " goes to the else
                // branch.
                if (!string.IsNullOrWhiteSpace(runArguments.AusKeySubjectId))
                {
                    Console.WriteLine($"{Environment.NewLine}Retrieving certificate for AusKey [{runArguments.AusKeySubjectId}] from the keystore at [{runArguments.Keystore}]");
                    certificate = clientProcessor.GetCertificate(runArguments.Keystore, runArguments.AusKeySubjectId, password);
                    if (certificate == null)
                    {
                        Console.WriteLine($"Sorry! Could not find Certificate for AusKey [{runArguments.AusKeySubjectId}] from the keystore at [{runArguments.Keystore}]");
                        // Returning here leaves Main directly, so the final "Press any key" prompt
                        // is not shown on this path.
                        return;
                    }
                }
                else
                {
                    certificate = clientProcessor.GetCertificate(runArguments.Keystore, runArguments.FirstName, runArguments.Surname, password);
                    Console.WriteLine($"{Environment.NewLine}Retrieving certificate for [{runArguments.FirstName} {runArguments.Surname}] from the keystore at [{runArguments.Keystore}]");
                    if (certificate == null)
                    {
                        Console.WriteLine($"Sorry! Could not find Certificate for [{runArguments.FirstName} {runArguments.Surname}] from the keystore at [{runArguments.Keystore}]");
                        return;
                    }
                }

                if (!string.IsNullOrWhiteSpace(runArguments.UnsignedXmlFileName))
                {
                    // Removing an existing signed file first means the file submitted below can
                    // only come from this run's signing step.
                    if (File.Exists(runArguments.SignedXmlFileName))
                        File.Delete(runArguments.SignedXmlFileName);

                    Console.WriteLine($"Signing file at [{runArguments.UnsignedXmlFileName }]");
                    CertificateSigner.SignXmlFile(runArguments.UnsignedXmlFileName, runArguments.SignedXmlFileName, certificate);
                    Console.WriteLine($"Submitting the signed file at [{runArguments.SignedXmlFileName }]");

                    // The token only changes the log message; ProcessFile receives OneTimeToken
                    // either way, whether it is null, empty or set.
                    if (string.IsNullOrEmpty(runArguments.OneTimeToken))
                    {
                        Console.WriteLine($"\nInvoking service with Auskey [{runArguments.AusKeySubjectId}] and email address [{runArguments.EmailAddress}]");
                    }
                    else
                    {
                        Console.WriteLine($"\nInvoking service with one time token [{runArguments.OneTimeToken}] and email address [{runArguments.EmailAddress}]");
                    }

                    // The signed output file is read and submitted, not the unsigned input.
                    var correlationId = clientProcessor.ProcessFile(runArguments.SignedXmlFileName, runArguments.EmailAddress, runArguments.OneTimeToken, certificate);
                    Console.WriteLine($"Successfully processed the request. Response Correlation Id: [{correlationId.ToString()}]");
                }
                else
                {
                    Console.WriteLine("Unsigned XML file is missing. Please update the .config file of the Testharness");
                }
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine($"{Environment.NewLine}An error occurred while trying to load a file. Details below:");
                Console.WriteLine(ex.Message);
            }
            catch (NoSuchAliasException ex)
            {
                Console.WriteLine($"{Environment.NewLine}An error occurred trying to load the AusKey you provided. Details below:");
                Console.WriteLine(ex.Message);
            }
            catch (IncorrectPasswordException ex)
            {
                Console.WriteLine($"{Environment.NewLine}An error occurred with the password used to get the AusKey from the certificate store. Details below:");
                Console.WriteLine(ex.Message);
            }
            catch (KeyStoreNotFoundException ex)
            {
                Console.WriteLine($"{Environment.NewLine}An error occurred while trying to load the certificate store. Details below:");
                Console.WriteLine(ex.Message);
            }
            catch (FaultException<ServiceFault> ex)
            {
                // The fault's ServiceFault detail is reduced to its ErrorMessage, which the
                // contract allows to be null, so an empty line may print.
                Console.WriteLine($"{Environment.NewLine}An error occurred while trying to invoke the service. Details below:");
                Console.WriteLine(ex.Detail.ErrorMessage);
            }
            catch (Exception ex)
            {
                // Catch clauses are matched in order, so this runs only for exceptions that none
                // of the specific handlers above took.
                Console.WriteLine($"{Environment.NewLine}An error occurred. Details below:");
                Console.WriteLine(ex.Message);
            }

            Console.WriteLine($"{Environment.NewLine}Press any key to continue");
            Console.ReadKey();
        }

        /// <summary>
        /// The args parameter is not read; every value comes from appSettings, and a missing key
        /// leaves its property null.
        /// </summary>
        private static RunArguments ExtractArguments(string[] args)
        {
            var runArguments = new RunArguments();
            runArguments.Keystore = ConfigurationManager.AppSettings["KeyStoreFile"];
            runArguments.AusKeySubjectId = ConfigurationManager.AppSettings["AusKeySubjectId"];
            runArguments.UnsignedXmlFileName = ConfigurationManager.AppSettings["UnsignedXmlFile"];
            runArguments.SignedXmlFileName = ConfigurationManager.AppSettings["SignedXMLFile"];
            runArguments.EmailAddress = ConfigurationManager.AppSettings["EmailAddress"];
            runArguments.FirstName = ConfigurationManager.AppSettings["FirstName"];
            runArguments.Surname = ConfigurationManager.AppSettings["Surname"];
            runArguments.OneTimeToken = ConfigurationManager.AppSettings["OneTimeToken"];

            return runArguments;
        }
    }

    /// <summary>
    /// Adds the submission step to the GetSecureString and GetCertificate methods that Main calls
    /// and that come from Processor.
    /// </summary>
    public class ClientProcessor : Processor
    {
        public Guid ProcessFile(string signedXmlFileName, string emailAddress, string oneTimeToken, X509Certificate2 certificate)
        {
            // The client constructor fetches a security token from the certificate at once, and
            // the using block disposes the client after the single call.
            using (var client = new ALFServiceClient(certificate))
            {
                client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                var xmlToBeSubmitted = File.ReadAllText(signedXmlFileName);
                // Loading into XmlDocument with PreserveWhitespace false and reading OuterXml back
                // re-serializes the file without insignificant whitespace before it is encoded as
                // UTF-8.
                var xmlDoc = new System.Xml.XmlDocument() { PreserveWhitespace = false };
                var xmlReader = System.Xml.XmlReader.Create(new StringReader(xmlToBeSubmitted));
                xmlDoc.Load(xmlReader);

                var request = new SubmitLodgementRequest()
                {
                    EmailAddress = emailAddress,
                    Payload = Encoding.UTF8.GetBytes(xmlDoc.OuterXml),
                    OneTimeToken = oneTimeToken
                };
                var response = client.SubmitLodgement(request);
                // Only the response's correlation id is returned; ResponseCode is not examined
                // here.
                return response.CorrelationId;
            }
        }
    }
}
