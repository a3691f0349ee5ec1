/*
 * Signals a configuration value that cannot be used, carrying a code and description looked up
 * from its own type. Every constructor ends in the three-argument one, which hands these to
 * KeyStoreException.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Thrown when a configuration value cannot be used.
	/// </summary>
	[Serializable()]
	public class ConfigurationException : KeyStoreException
	{
		/// <summary>
		/// Looked up once per type and shared by every instance.
		/// </summary>
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(ConfigurationException));

		/// <summary>
		/// Without arguments the message is empty and there is no inner exception.
		/// </summary>
		public ConfigurationException() : this("", null) { }
		public ConfigurationException(string message) : this(message, null) { }
		public ConfigurationException(string message, Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		protected ConfigurationException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
