/*
 * Defines the password-failure exceptions of the keystore: a general one, and two subclasses that
 * tell a wrong source password apart from a wrong target password. Each class builds a static
 * AldetixExceptionDetails from its own type and passes its Code and Description, with the message
 * and inner exception, to KeyStoreException. The shorter public constructors chain down to the
 * (message, innerException) form, and the protected serialization constructors rebuild an instance
 * from a SerializationInfo.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// Thrown when the password is being compared against the keystore's credentials and it is not correct.
    /// </summary>
    [Serializable]
    public class IncorrectPasswordException : KeyStoreException
    {
        static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(IncorrectPasswordException));

        #region Constructors
        /// <summary>
        /// With no arguments the message is an empty string, not null.
        /// </summary>
        public IncorrectPasswordException() : this("", null) { }
        public IncorrectPasswordException(string message) : this(message, null) { }
        public IncorrectPasswordException(string message, Exception innerException) : this(details.Code, details.Description, message, innerException) { }
        protected IncorrectPasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Protected so that the subclasses can pass their own code and description instead of the
        /// ones held by this class's details.
        /// </summary>
        protected IncorrectPasswordException(int errorcode, string description, string message, Exception innerException) : base(errorcode, description, message, innerException) { }
        #endregion
    }

    /// <summary>
    /// Thrown when the password for the keystore being sourced is not correct.
    /// </summary>
    [Serializable]
    public class IncorrectSourcePasswordException : IncorrectPasswordException
    {
        /// <summary>
        /// Hides the base class's static field, so this type reports the code and description built
        /// from its own type.
        /// </summary>
        static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(IncorrectSourcePasswordException));

        #region Constructors
        public IncorrectSourcePasswordException() : this("", null) { }
        public IncorrectSourcePasswordException(string message) : this(message, null) { }
        /// <summary>
        /// Calls the protected four-argument base constructor directly; going through the base
        /// (message, innerException) constructor would report the general incorrect-password code
        /// instead.
        /// </summary>
        public IncorrectSourcePasswordException(string message, Exception innerException) : base(details.Code, details.Description, message, innerException) { }
        protected IncorrectSourcePasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    /// <summary>
    /// Thrown when the password for the keystore being targeted is not correct.
    /// </summary>
    [Serializable]
    public class IncorrectTargetPasswordException : IncorrectPasswordException
    {
        static AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(IncorrectTargetPasswordException));

        #region Constructors
        public IncorrectTargetPasswordException() : this("", null) { }
        public IncorrectTargetPasswordException(string message) : this(message, null) { }
        public IncorrectTargetPasswordException(string message, Exception innerException) : base(details.Code, details.Description, message, innerException) { }
        protected IncorrectTargetPasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
