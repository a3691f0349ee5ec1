using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using au.gov.aldetix.auth.KeyStore;


namespace TALLENIA.ALF.Core
{
    public class Processor : IProcessor
    {
        /// <summary>
        /// Provides a SecureString for password.
        /// </summary>
        public SecureString GetSecureString()
        {
            // Reads characters until Enter, echoing an asterisk for each one; Backspace takes back
            // the last character, and other control keys are stored as ordinary characters.
            var securePassword = new SecureString();
            char key;
            do
            {
                var keyInfo = Console.ReadKey(true);
                key = keyInfo.KeyChar;
                if (keyInfo.Key == ConsoleKey.Backspace)
                {
                    if (securePassword.Length > 0)
                    {
                        securePassword.RemoveAt(securePassword.Length - 1);
                        Console.Write("\b \b");
                    }
                }
                else if (key != '\r')
                {
                    securePassword.AppendChar(key);
                    Console.Write("*");
                }
            } while (key != '\r');
            Console.WriteLine();

            return securePassword;
        }


        /// <summary>
        /// Gets the certificate from a keystore based on a subject id
        /// </summary>
        public X509Certificate2 GetCertificate(string keyStorePath, string ausKeySubjectId, SecureString password)
        {
            var keystore = new FileInfo(keyStorePath);
            // Wrapping FullName resolves a relative keystore path against the current directory.
            var fileInfo = new FileInfo(keystore.FullName);

            TorlaNo myKeyStore = TorlaNo.GetInstance(fileInfo);

            // Get the certificate for the subject. Return the certificate with private key.
            return myKeyStore.GetPrivateKey(ausKeySubjectId, password);
        }


        /// <summary>
        /// Gets the certificate from a keystore based on the first name and family name of the user
        /// </summary>
        public X509Certificate2 GetCertificate(string keyStorePath, string firstName, string surname, SecureString password)
        {
            var keystore = new FileInfo(keyStorePath);
            var fileInfo = new FileInfo(keystore.FullName);

            TorlaNo myKeyStore = TorlaNo.GetInstance(fileInfo);

            // Get all credentials to look for name based matches.
            ReadOnlyCollection<AldetixCredential> allCredentials = myKeyStore.GetAllCredentials();

            // Stays null when no user credential matches, so the method returns null rather than
            // throwing.
            string ausKeySubjectId = null;

            foreach (var credential in allCredentials)
            {
                // Only user credentials carry given and family names; other credential types are
                // skipped.
                if (credential.CredentialType == CredentialType.UserCredential)
                {
                    var userCredential = (AldetixUserCredential)credential;
                    // Exact, case-sensitive comparison; the first matching credential wins when
                    // several users share a name.
                    if (userCredential.GivenNames == firstName && userCredential.FamilyName == surname)
                    {
                        ausKeySubjectId = credential.Alias;
                        break;
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(ausKeySubjectId))
            {
                // Get the certificate for the subject. Return the certificate with private key.
                return myKeyStore.GetPrivateKey(ausKeySubjectId, password);
            }

            return null;
        }

    }
}
