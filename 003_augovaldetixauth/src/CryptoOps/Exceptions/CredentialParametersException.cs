/*
 * An exception in the crypto operations hierarchy whose error code and description come from a
 * details object built once for its own type. Every public constructor funnels into the
 * four-argument form, so every instance made through them carries the same code and description
 * and differs only in message and inner exception.
 */
namespace au.gov.aldetix.auth.CryptoOps.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using au.gov.aldetix.auth.Shared;

    [Serializable]
    public class CredentialParametersException : CryptoOpsException
    {
        /// <summary>
        /// An empty message and no inner exception; the code and description are still taken from
        /// details.
        /// </summary>
        public CredentialParametersException ()
            : this("", null)
        {
        }

        public CredentialParametersException (string message)
            : this(message, null)
        {
        }

        public CredentialParametersException (string message, Exception innerException)
            : base(details.Code, details.Description, message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor: the base restores the stored state, so details is not read
        /// here.
        /// </summary>
        protected CredentialParametersException (SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Static and keyed by this type, so it is set up before any constructor passes its Code
        /// and Description to the base.
        /// </summary>
        private static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof (CredentialParametersException));
    }
}
