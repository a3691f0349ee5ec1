using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
	/// <summary>
	/// Code and description are fixed per type through AldetixExceptionDetails; the parameterless
	/// form passes an empty message.
	/// </summary>
	[Serializable()]
	public class
		NoSuchAliasException : KeyStoreException
	{
		private static readonly AldetixExceptionDetails details = new AldetixExceptionDetails(typeof(NoSuchAliasException));

		public NoSuchAliasException()
			: this("", null)
		{
		}

		public
			NoSuchAliasException(string message) : this(message, null)
		{
		}

		public NoSuchAliasException(string message,
		                            Exception innerException)
			: base(details.Code, details.Description, message, innerException)
		{
		}

		/// <summary>
		/// Needed so the exception can be rebuilt by runtime serialisation.
		/// </summary>
		protected NoSuchAliasException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
