using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using au.gov.aldetix.auth.CryptoOps;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// A stored credential: its owner's details, its certificate and password-protected private
    /// key with the facts read from them, and its extensions (the keys it had before renewals).
    /// </summary>
    internal abstract class AldetixCredentialImpl
    {
        private readonly IAldetixCredentialInfo _info;
        private readonly CredentialRequestParameters _parameters;
        private readonly AldetixCredentialExtensions _extensions;
        private readonly ProtectedPrivateKeySet _protectedPrivateKeys;

        protected AldetixCredentialImpl(IAldetixCredentialInfo info, CredentialRequestParameters parameters, AldetixCredentialExtensions extensions)
            : this(info, parameters, extensions, new ProtectedPrivateKeySet(parameters.ProtectedPrivateKey))
        {
        }

        protected AldetixCredentialImpl(IAldetixCredentialInfo info, CredentialRequestParameters parameters, AldetixCredentialExtensions extensions, ProtectedPrivateKeySet protectedPrivateKeys)
        {
            _info = info;
            _parameters = parameters;
            _extensions = extensions;
            _protectedPrivateKeys = protectedPrivateKeys;
        }

        public string Alias { get { return _info.Alias; } }
        public string OrganisationAbn { get { return _info.OrganisationAbn; } }
        public string LegalName { get { return _parameters.LegalName; } }
        public string SerialNumber { get { return _parameters.SerialNumber; } }
        public byte[] Sha1fingerprint { get { return _parameters.Sha1fingerprint; } }
        public DateTime NotBefore { get { return _parameters.NotBefore; } }
        public DateTime NotAfter { get { return _parameters.NotAfter; } }
        public DateTime CreationDate { get { return _parameters.CreationDate; } }
        public byte[] Salt { get { return _parameters.Salt; } }
        public byte[] IntegrityValue { get { return _parameters.IntegrityValue; } }
        public P7C PublicCertificate { get { return _parameters.PublicCertificate; } }
        public ProtectedPrivateKeySet ProtectedPrivateKeys { get { return _protectedPrivateKeys; } }
        public AldetixCredentialExtensions Extensions { get { return _extensions; } }
        protected IAldetixCredentialInfo Info { get { return _info; } }
        protected CredentialRequestParameters Parameters { get { return _parameters; } }

        public abstract CredentialType CredentialType { get; }

        /// <summary>
        /// The renewal request made for this credential, if any.
        /// </summary>
        public AldetixCredentialRequest Request { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Set on a credential copied in from another keystore.
        /// </summary>
        public bool IsAdded { get; set; }

        /// <summary>
        /// Whether the private key is still protected as it was when read, i.e. its password has
        /// not been changed since.
        /// </summary>
        public bool IsOriginal
        {
            get { return _protectedPrivateKeys.Original == _protectedPrivateKeys.Current; }
        }

        public bool IsValid
        {
            get
            {
                DateTime now = DateTime.Now;
                return now >= NotBefore && now <= NotAfter;
            }
        }

        public bool IsCorrectPassword(SecureString password)
        {
            try
            {
                SecurePasswordOperations.DecryptPrivateKey(_protectedPrivateKeys.Current.EncryptedPrivateKeyInfo, password);
            }
            catch (Exception)
            {
                // a wrong password either fails the padding check or gives a key that cannot be read
                return false;
            }
            return _extensions.IsCorrectPassword(password);
        }

        public void ChangePassword(SecureString oldPassword, SecureString newPassword)
        {
            _protectedPrivateKeys.ChangePassword(oldPassword, newPassword, Salt);
            _extensions.ChangePassword(oldPassword, newPassword);
        }

        /// <summary>
        /// Makes the current keys the ones to store; a key protected anew needs a new integrity value.
        /// </summary>
        public void Save()
        {
            if (!IsOriginal)
            {
                _parameters.Reset();
            }
            _protectedPrivateKeys.Save();
            _extensions.Save();
        }

        public abstract AldetixCredentialImpl Copy();

        public abstract AldetixCredential ExtractPublicDetails();

        /// <summary>
        /// The certificate chain with its private key as PKCS#12, under the keystore password.
        /// </summary>
        public byte[] P12ByteArray(SecureString password)
        {
            return Util.MakePKCS12(PublicCertificate.ByteArray, _protectedPrivateKeys.Current.EncryptedPrivateKeyInfo, Salt, password);
        }

        /// <summary>
        /// As P12ByteArray(password), for the current certificate or one this credential had before
        /// a renewal; null when it had neither.
        /// </summary>
        public byte[] P12ByteArray(X509Certificate2 publicCert, SecureString password)
        {
            if (PublicCertificate.CertificateCollection[0].Equals(publicCert))
            {
                return P12ByteArray(password);
            }
            AldetixCredentialExtensions.PreviousKey previousKey = _extensions.Find(publicCert);
            if (previousKey == null)
            {
                return null;
            }
            return Util.MakePKCS12(previousKey.PublicCertificate.ByteArray, previousKey.ProtectedPrivateKeys.Current.EncryptedPrivateKeyInfo, Salt, password);
        }
    }
}
