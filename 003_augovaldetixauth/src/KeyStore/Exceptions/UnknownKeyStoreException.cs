/*
 * Wraps an unexpected exception raised inside the keystore, normally given as the inner exception.
 * As with the other keystore exceptions, the code and description come from details built once for
 * this type.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Wraps an unexpected exception raised inside the keystore.
	/// </summary>
	[Serializable()]
	public class UnknownKeyStoreException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(UnknownKeyStoreException));

		public UnknownKeyStoreException() : this("", null) { }
		public UnknownKeyStoreException(string message) : this(message, null) { }
		/// <summary>
		/// All public constructors end here and attach the type's code and description.
		/// </summary>
		public UnknownKeyStoreException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Needed to deserialize the exception.
		/// </summary>
		protected UnknownKeyStoreException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
