/*
 * Renewal exception that takes its code and description from an AldetixExceptionDetails built for
 * its own type. It goes through RenewalException's protected four-argument constructor, so this
 * type's code reaches the base, not RenewalException's own.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Thrown when attempting to renew a non-existant certificate
    /// or an existing request that does not exist.
    /// </summary>
    [Serializable]
    public class InvalidRenewalOperationException : RenewalException
    {
        public InvalidRenewalOperationException() : this("", null) { }
        public InvalidRenewalOperationException(String message) : this(message, null) { }
        /// <summary>
        /// Both shorter constructors end here, and the parameterless one supplies "" and no inner
        /// exception.
        /// </summary>
        public InvalidRenewalOperationException(String message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }
        protected InvalidRenewalOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(InvalidRenewalOperationException));
    }
}
