/*
 * Abstract root for keystore exceptions under AldetixException. Every constructor is protected and
 * passes its arguments unchanged to the matching AldetixException constructor; the four-argument
 * form carries a numeric code and description chosen by subclasses.
 */
using System;
using System.Runtime.Serialization;
using au.gov.aldetix.auth.Exceptions;

namespace au.gov.aldetix.auth.Shared
{
    /// <summary>
    /// Base class for 'KeyStore' exceptions.
    /// </summary>
    [Serializable]
    public abstract class KeyStoreException : AldetixException
    {
        protected KeyStoreException() { }
        protected KeyStoreException(String message) : base(message) { }
        protected KeyStoreException(String message, Exception innerException) : base(message, innerException) { }
        protected KeyStoreException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        protected KeyStoreException(int errorcode, string description, string message, Exception innerException) : base(errorcode, description, message, innerException) { }
    }
}
