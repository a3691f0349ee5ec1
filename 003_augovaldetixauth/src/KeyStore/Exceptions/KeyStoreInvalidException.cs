using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when the keystore can no longer be used, e.g. after another process changed its file.
	/// </summary>
	[Serializable()]
	public class KeyStoreInvalidException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreInvalidException));

		public KeyStoreInvalidException() : this("", null) { }
		public KeyStoreInvalidException(string message) : this(message, null) { }
		public KeyStoreInvalidException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		protected KeyStoreInvalidException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
