/*
 * Keystore exception whose code and description come from an AldetixExceptionDetails built for its
 * own type. Every public constructor funnels into the three-argument one, which hands that code
 * and description to KeyStoreException with the message.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Thrown when attempting to replace a non-existant credential.
    /// </summary>
    [Serializable]
    public class CannotReplaceCredentialException : KeyStoreException
    {
        public CannotReplaceCredentialException() : this("", null) { }
        public CannotReplaceCredentialException(String message) : this(message, null) { }
        public CannotReplaceCredentialException(String message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }
        protected CannotReplaceCredentialException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// The static initializer has run before any constructor reads details, so even the
        /// parameterless form carries this type's code.
        /// </summary>
        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(CannotReplaceCredentialException));
    }
}
