/*
 * An exception in the crypto operations hierarchy that looks up its error code and description
 * once, from a details object built for this type. The parameterless and message-only constructors
 * both chain to the message and inner-exception form, so a code and description are always
 * attached.
 */
namespace au.gov.aldetix.auth.CryptoOps.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using au.gov.aldetix.auth.Shared;

    [Serializable]
    public class IncorrectPasswordException : CryptoOpsException
    {
        /// <summary>
        /// Chains with an empty message and no inner exception.
        /// </summary>
        public IncorrectPasswordException() 
            : this("", null)
        {
        }

        public IncorrectPasswordException (string message)
            : this(message, null)
        {
        }

        public IncorrectPasswordException (string message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }

        /// <summary>
        /// Used when deserializing; the base restores code and description from the serialized
        /// data.
        /// </summary>
        protected IncorrectPasswordException (SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Keyed by typeof of this class, so each exception type gets its own code and description.
        /// </summary>
        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof (IncorrectPasswordException));
    }
}
