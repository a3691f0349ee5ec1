/*
 * Declares a serializable keystore exception whose error code and description come from details
 * built from its own type.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    [Serializable]
    public class KeyStoreFoundException : KeyStoreException
    {
        static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreFoundException));

        #region Constructors
        public KeyStoreFoundException() : this("", null) { }
        public KeyStoreFoundException(string message) : this(message, null) { }
        /// <summary>
        /// Both shorter constructors end here, passing this type's Code and Description with the
        /// message to KeyStoreException.
        /// </summary>
        public KeyStoreFoundException(string message, Exception innerException) : base(details.Code, details.Description, message, innerException) { }
        protected KeyStoreFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
