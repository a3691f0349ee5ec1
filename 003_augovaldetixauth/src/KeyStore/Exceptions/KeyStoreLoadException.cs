using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// KeyStoreLoadException class
	/// </summary>
	[Serializable()]
	public class KeyStoreLoadException : KeyStoreException
	{
		/// <summary>
		/// Code and description come from AldetixExceptionDetails for this type; only the message
		/// and inner exception vary between instances.
		/// </summary>
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreLoadException));

		public KeyStoreLoadException() : this("", null) { }
		public KeyStoreLoadException(string message) : this(message, null) { }
		public KeyStoreLoadException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Needed so the exception can be rebuilt by runtime serialisation.
		/// </summary>
		protected KeyStoreLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
