/*
 * Signals that the keystore lock could not be taken. The code and description are looked up once
 * for this type and attached by the full constructor, to which the shorter ones chain with an
 * empty message or no inner exception.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when the keystore's lock cannot be acquired.
	/// </summary>
	[Serializable()]
	public class KeyStoreLockException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(KeyStoreLockException));

		public KeyStoreLockException() : this("", null) { }
		public KeyStoreLockException(string message) : this(message, null) { }
		public KeyStoreLockException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data.
		/// </summary>
		protected KeyStoreLockException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
