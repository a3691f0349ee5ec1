/*
 * Base of the renewal exceptions, itself a KeyStoreException. Its public constructors report the
 * code and description AldetixExceptionDetails gives for RenewalException.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Base class for all 'Renewal' exceptions.
    /// </summary>
    [Serializable]
    public class RenewalException : KeyStoreException
    {
        public RenewalException() : this("", null) { }
        public RenewalException(String message) : this(message, null) { }
        public RenewalException(String message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }
        protected RenewalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Subclasses call this constructor to pass their own code and description through, past
        /// this class's details.
        /// </summary>
        protected RenewalException(int errorcode, string description, string message, Exception innerException) 
            : base(errorcode, description, message, innerException) { }

        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(RenewalException));
    }
}
