/*
 * Keystore exception whose error code and description are looked up once, through
 * AldetixExceptionDetails, for this type. The parameterless and message-only constructors chain to
 * the three-argument one, which supplies them to KeyStoreException.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Thrown when the keystore being opened does not exist.
    /// </summary>
    [Serializable]
    public class KeyStoreNotFoundException : KeyStoreException
    {
        public KeyStoreNotFoundException() : this("", null) { }
        public KeyStoreNotFoundException(String message) : this(message, null) { }
        public KeyStoreNotFoundException(String message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }
        /// <summary>
        /// Deserialization restores state through the base constructor alone and does not read
        /// details.
        /// </summary>
        protected KeyStoreNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreNotFoundException));
    }
}
