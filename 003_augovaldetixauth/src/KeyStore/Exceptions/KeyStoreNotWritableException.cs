using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Thrown when attempting to read-only mode to do anything that will require the 
    /// keystore to be updated at a later time.
    /// </summary>
    [Serializable]
    public class KeyStoreNotWritableException : KeyStoreException
    {
        public KeyStoreNotWritableException() : this("", null) { }
        public KeyStoreNotWritableException(String message) : this(message, null) { }
        /// <summary>
        /// The code and description come from the static details looked up for this type, and
        /// static fields are set before this constructor runs.
        /// </summary>
        public KeyStoreNotWritableException(String message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }
        protected KeyStoreNotWritableException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreNotWritableException));
    }
}
