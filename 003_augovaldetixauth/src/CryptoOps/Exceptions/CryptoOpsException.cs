/*
 * Abstract base for the crypto operation exceptions, passing each constructor form straight
 * through to AldetixException. Concrete subclasses use the form with an error code and
 * description, while the plain and serialization forms mirror the standard exception constructors.
 */
namespace au.gov.aldetix.auth.CryptoOps.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using au.gov.aldetix.auth.Exceptions;
    using au.gov.aldetix.auth.Shared;
    using Common.Logging;

    /// <summary>
    /// SerializableAttribute is not inherited, so each derived exception must repeat it and supply
    /// its own protected serialization constructor.
    /// </summary>
    [Serializable]
    public abstract class CryptoOpsException : AldetixException
    {
        protected CryptoOpsException () 
        {
        }

        protected CryptoOpsException (string message)
            : base(message)
        {
        }

        protected CryptoOpsException (string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CryptoOpsException (SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The form the concrete subclasses call, each with the code and description from its own
        /// details object.
        /// </summary>
        protected CryptoOpsException (int errorcode, string description, string message, Exception innerException)
            : base(errorcode, description, message, innerException)
        {
        }
    }
}
