/*
 * Tracks an encrypted private key in two states: a saved original and a current copy that password
 * changes rewrite. ChangePassword re-encrypts only the current value, and Save then makes it the
 * original. Until Save, the original still opens with the old password, so a caller can discard a
 * failed or abandoned change by dropping the set.
 */
namespace au.gov.aldetix.auth.CryptoOps
{
    using System.Security;
    using Org.BouncyCastle.Asn1.Pkcs;

    internal class ProtectedPrivateKeySet
    {
        private P8 _original;
        private P8 _current;

        public ProtectedPrivateKeySet(P8 original, P8 current)
        {
            _original = original;
            _current = current;
        }

        /// <summary>
        /// Both fields refer to the same instance until ChangePassword replaces the current one.
        /// </summary>
        public ProtectedPrivateKeySet(P8 original)
            : this(original, original)
        {
        }

        public P8 Original 
        { 
            get { return _original; }
        }

        public P8 Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Decrypts current with oldPassword and re-encrypts it under newPassword and salt through
        /// Util.ReEncryptPrivateKey, then wraps the DER bytes in a new P8; the original field is
        /// not touched.
        /// </summary>
        public void ChangePassword(SecureString oldPassword, SecureString newPassword, byte[] salt)
        {
            EncryptedPrivateKeyInfo epki = Util.ReEncryptPrivateKey(_current.EncryptedPrivateKeyInfo, oldPassword, newPassword, salt);
            _current = new P8(Util.ConvertToP8(epki));                
        }

        public void Save()
        {
            // Commits by reference, so afterwards both fields point at the same current value.
            _original = _current;
        }

        public ProtectedPrivateKeySet Clone()
        {
            // Each field is cloned on its own, so ChangePassword or Save on the copy only
            // reassigns the copy's fields.
            return new ProtectedPrivateKeySet(_original.Clone(), _current.Clone());
        }
    }
}
