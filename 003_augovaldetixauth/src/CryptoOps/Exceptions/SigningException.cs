/*
 * Defines two exception types for the crypto operations. Each one passes a code and description to
 * the CryptoOpsException base, taken from a static AldetixExceptionDetails built for its own type.
 * Every instance of a given type therefore carries the same code, whatever message it is given.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.CryptoOps.Exceptions {
	[Serializable]
	public class InvalidResponseDataException : CryptoOpsException {
        #region [ PRIVATE STATIC FIELDS ]
        static private AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(InvalidResponseDataException));
        #endregion [ PRIVATE STATIC FIELDS ]

		/// <summary>
		/// Uses an empty message and no inner exception.
		/// </summary>
		public InvalidResponseDataException()
			: this(string.Empty, null) {}
		
		public InvalidResponseDataException(string message)
			: this(message, null) {}
		
		public InvalidResponseDataException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException) {}

		/// <summary>
		/// Lets serialization rebuild the exception; the base constructor restores its state.
		/// </summary>
		protected InvalidResponseDataException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}
	}

	[Serializable]
	public class SigningException : CryptoOpsException {
        #region [ PRIVATE STATIC FIELDS ]
        static private AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(SigningException));
        #endregion [ PRIVATE STATIC FIELDS ]

		public SigningException()
			: this(string.Empty, null) {}
		
		public SigningException(string message)
			: this(message, null) {}
		
		public SigningException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException) {}

		protected SigningException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}
	}
}
