/*
 * Declares how a caller reads a password, then loads a certificate with its private key from a
 * keystore, by subject id or by the holder's names.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace TALLENIA.ALF.Core
{
    public interface IProcessor
    {
        SecureString GetSecureString();
        X509Certificate2 GetCertificate(string keyStorePath, string ausKeySubjectId, SecureString password);
        /// <summary>
        /// In Processor, this returns null when no user credential matches both names exactly.
        /// </summary>
        X509Certificate2 GetCertificate(string keyStorePath, string firstName, string surname, SecureString password);
    }
}
