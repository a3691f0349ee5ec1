/*
 * Signals a new password that does not meet the password policy. Code and description come from
 * the static details for this type, and every public constructor reaches KeyStoreException through
 * the constructor taking a message and an inner exception.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when a new password does not meet the password policy.
	/// </summary>
	[Serializable()]
	public class PasswordPolicyException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(PasswordPolicyException));

		/// <summary>
		/// Both shorter forms pass null for the inner exception; this one also passes an empty
		/// message.
		/// </summary>
		public PasswordPolicyException() : this("", null) { }
		public PasswordPolicyException(string message) : this(message, null) { }
		public PasswordPolicyException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		protected PasswordPolicyException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
