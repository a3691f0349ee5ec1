using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Code and description come from AldetixExceptionDetails for this type; only the message and
	/// inner exception vary between instances.
	/// </summary>
	[Serializable()]
	public class InvalidCredentialTypeException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(InvalidCredentialTypeException));

		public InvalidCredentialTypeException() : this("", null) { }
		public InvalidCredentialTypeException(string message) : this(message, null) { }
		public InvalidCredentialTypeException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Needed so the exception can be rebuilt by runtime serialisation.
		/// </summary>
		protected InvalidCredentialTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
