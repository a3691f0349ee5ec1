using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when the library finds itself in a state that its own code should not allow.
	/// </summary>
	[Serializable()]
	public class InternalCodeException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(InternalCodeException));

		public InternalCodeException() : this("", null) { }
		public InternalCodeException(string message) : this(message, null) { }
		public InternalCodeException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		protected InternalCodeException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
