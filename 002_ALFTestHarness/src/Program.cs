/*
 * Console entry point that reads its settings from the application configuration and prompts for a
 * keystore password. It loads a certificate either by subject id or by first name and surname,
 * signs the configured unsigned XML file into the signed file path, and submits that file to the
 * lodgement service. It then prints the returned correlation id. Keystore, file and service errors
 * are caught by type and printed, and the program waits for a key before exiting unless no
 * certificate was found.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using ALF.TestHarness.ALFServices;
using au.gov.aldetix.auth.KeyStore.Exceptions;

namespace ALF.TestHarness
{
    public class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// <param name="args">The args.</param>
        private static void Main(string[] args)
        {
            // Settings come from appSettings, not from args, and any key missing from the
            // configuration leaves its property null.
            TestHarnessRunArguments arguments = ExtractArguments(args);
            TestHarnessProcessor testHarnessProcessor = new TestHarnessProcessor();
            try
            {
                // OR-ing keeps the protocols already enabled and adds TLS 1.1 and 1.2 for the
                // outgoing HTTPS calls to the token service and the lodgement service.
                ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol
                                   | SecurityProtocolType.Tls11
                                   | SecurityProtocolType.Tls12;

                Console.WriteLine(string.Format("{2}Please enter your password for AusKey [{0}] from the keystore at [{1}]", arguments.AusKeySubjectId, arguments.Keystore, Environment.NewLine));
                Console.Write("{0}Password: ", Environment.NewLine);
                // The password is read before the lookup method is chosen, because both lookups
                // open the keystore with it.
                var securePassword = testHarnessProcessor.GetSecureString();
                
                //Get certificate
                System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
                // A subject id takes precedence when it is set. The name lookup is used only when
                // the subject id is null, empty or whitespace.
                if(!string.IsNullOrWhiteSpace(arguments.AusKeySubjectId))
                {
                    Console.WriteLine(string.Format("{2}Retrieving certificate for AusKey [{0}] from the keystore at [{1}]", arguments.AusKeySubjectId, arguments.Keystore, Environment.NewLine));
                    certificate = testHarnessProcessor.GetCertificate(arguments.Keystore, arguments.AusKeySubjectId, securePassword);
                    // Both paths stop early on a missing certificate, before anything is signed.
                    if (certificate == null)
                    {
                        Console.WriteLine(string.Format("Sorry! Could not find Certificate for AusKey [{0}] from the keystore at [{1}]", arguments.AusKeySubjectId, arguments.Keystore, Environment.NewLine));
                        return;
                    }
                }
                else
                {
                    // This lookup returns null when no user credential in the keystore has both
                    // the given names and the surname matching exactly.
                    certificate = testHarnessProcessor.GetCertificate(arguments.Keystore, arguments.FirstName, arguments.Surname, securePassword);
                    Console.WriteLine(string.Format("{3}Retrieving certificate for [{0} {1}] from the keystore at [{2}]", arguments.FirstName, arguments.Surname, arguments.Keystore, Environment.NewLine));
                    if (certificate == null)
                    {
                        Console.WriteLine(string.Format("Sorry! Could not find Certificate for [{0} {1}] from the keystore at [{2}]", arguments.FirstName, arguments.Surname, arguments.Keystore));
                        return;
                    }
                }

                // Without an unsigned file nothing is signed or submitted, though a certificate
                // has already been loaded by this point.
                if (!string.IsNullOrWhiteSpace(arguments.UnsignedXmlFileName))
                {
                    //Delete if signed file already exists
                    if (File.Exists(arguments.SignedXmlFileName))
                        File.Delete(arguments.SignedXmlFileName);

                    //Sign file
                    Console.WriteLine("{1}Signing file at [{0}]", arguments.UnsignedXmlFileName, Environment.NewLine);
                    // The signed document goes to disk, and ProcessFile reads it back from that
                    // same path.
                    CertificateSigner.SignXmlFile(arguments.UnsignedXmlFileName, arguments.SignedXmlFileName, certificate);

                    //Process signed file
                    Console.WriteLine("{1}Submitting the signed file at [{0}]", arguments.SignedXmlFileName, Environment.NewLine);
                    // Only the log message depends on the token. The token, which may be null, is
                    // passed into the request either way.
                    if (string.IsNullOrEmpty(arguments.OneTimeToken))
                        Console.WriteLine("\nInvoking service with Auskey [{0}] and email address [{1}]", arguments.AusKeySubjectId, arguments.EmailAddress);
                    else
                        Console.WriteLine("\nInvoking service with one time token [{0}] and email address [{1}]", arguments.OneTimeToken, arguments.EmailAddress);

                    // ProcessFile obtains an issued token with the certificate, sends the signed
                    // XML as UTF-8 bytes, and returns the CorrelationId from the response.
                    Guid responseId = testHarnessProcessor.ProcessFile(arguments.SignedXmlFileName, arguments.EmailAddress, arguments.OneTimeToken, certificate);
                    Console.WriteLine("{1}Successfully processed the request. Response Correlation Id: [{0}]", responseId.ToString(), Environment.NewLine);
                }
                else
                {
                    Console.WriteLine("Unsigned XML file is missing. Please update the .config file of the Testharness");
                }
            }
            catch(FileNotFoundException fnfe)
            {
                Console.WriteLine("{0}An error occurred while trying to load a file. Details below:", Environment.NewLine);
                Console.WriteLine(fnfe.Message);
            }
            catch (NoSuchAliasException nsae)
            {
                Console.WriteLine("{0}An error occurred trying to load the AusKey you provided. Details below:", Environment.NewLine);
                Console.WriteLine(nsae.Message);
            }
            catch (IncorrectPasswordException ipe)
            {
                Console.WriteLine("{0}An error occurred with the password used to get the AusKey from the certificate store. Details below:", Environment.NewLine);
                Console.WriteLine(ipe.Message);
            }
            catch (KeyStoreNotFoundException ksnf)
            {
                Console.WriteLine("{0}An error occurred while trying to load the certificate store. Details below:", Environment.NewLine);
                Console.WriteLine(ksnf.Message);
            }
            catch(FaultException<ServiceFault> serviceFault)
            {
                Console.WriteLine("{0}An error occurred while trying to invoke the service. Details below:", Environment.NewLine);
                // Detail is the ServiceFault read from the fault message. Its ErrorMessage is
                // nillable, so it can print as an empty line.
                Console.WriteLine(serviceFault.Detail.ErrorMessage);
            }
            catch (Exception exception)
            {
                // Anything else lands here, including token-service failures and the exception
                // thrown for a missing STSAppliesTo setting, and only its message is shown.
                Console.WriteLine("{0}An error occurred. Details below:", Environment.NewLine);
                Console.WriteLine(exception.Message);
            }

            // Both early returns for a missing certificate exit before this prompt.
            Console.WriteLine("{0}Press any key to continue", Environment.NewLine);
            Console.ReadKey();
        }

        /// <summary>
        /// Extracts the arguments.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>The run arguments</returns>
        private static TestHarnessRunArguments ExtractArguments(string[] args)
        {
            TestHarnessRunArguments arguments = new TestHarnessRunArguments();
            arguments.Keystore = ConfigurationManager.AppSettings["KeyStoreFile"];
            arguments.AusKeySubjectId = ConfigurationManager.AppSettings["AusKeySubjectId"];
            arguments.UnsignedXmlFileName = ConfigurationManager.AppSettings["UnsignedXmlFile"];
            // Key names are matched exactly as written here, including the capitalisation of
            // SignedXMLFile.
            arguments.SignedXmlFileName = ConfigurationManager.AppSettings["SignedXMLFile"];
            arguments.EmailAddress = ConfigurationManager.AppSettings["EmailAddress"];
            arguments.FirstName = ConfigurationManager.AppSettings["FirstName"];
            arguments.Surname = ConfigurationManager.AppSettings["Surname"];
            arguments.OneTimeToken = ConfigurationManager.AppSettings["OneTimeToken"];

            return arguments;
        }
    }
}
