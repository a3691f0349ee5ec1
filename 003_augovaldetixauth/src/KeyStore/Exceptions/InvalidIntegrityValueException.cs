/*
 * Signals a stored credential that does not match its integrity value. Its code and description
 * come from details built once for this type, and all public constructors chain to the one that
 * passes them, the message and any inner exception to KeyStoreException.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when a stored credential does not match its integrity value.
	/// </summary>
	[Serializable()]
	public class InvalidIntegrityValueException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(InvalidIntegrityValueException));

		public InvalidIntegrityValueException() : this("", null) { }
		public InvalidIntegrityValueException(string message) : this(message, null) { }
		public InvalidIntegrityValueException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Lets a serialized instance be rebuilt, as [Serializable] exceptions need.
		/// </summary>
		protected InvalidIntegrityValueException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
