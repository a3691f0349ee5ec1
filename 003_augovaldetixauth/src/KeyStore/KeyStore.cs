using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Credential types
    /// </summary>
    public enum CredentialType
    {
        /// <summary>Common value</summary>
        UserCredential,
        /// <summary>Common value</summary>
        DeviceCredential
    }

    /// <summary>
    /// Read/Write Access over a particular store/database and its credentials
    /// </summary>
    public interface ISerializableStore
    {
        /// <summary>
        /// Get store Id
        /// </summary>
        string Id { get; }
         /// <summary>
        /// Get configuration
        /// </summary>
        AldetixConfig Config { get; }
    }

    /// <summary>
    /// Full access over a particular store/database and its credentials
    /// </summary>
    internal interface ISerializableStoreExt : ISerializableStore
    {
        /// <summary>
        /// Get or set the associated salt for file or database based stores
        /// </summary>
        byte[] KeyStoreSalt { get; set; }
        /// <summary>
        /// Get or set the store extensions
        /// </summary>
        XmlElement StoreExtensions { get; set; }

        /// <summary>
        /// Add a new credential to the store
        /// </summary>
        bool AddNew(AldetixCredentialImpl aldetixCredential);
        /// <summary>
        /// Save the credential that was last loaded back out to the store.
        /// </summary>
        bool SaveLastLoaded();
        /// <summary>
        /// Clear out all credentials stored in the store.
        /// </summary>
        void Clear();
        /// <summary>
        /// Save the current credentials to this store
        /// </summary>
        Dictionary<string, AldetixCredentialImpl>.ValueCollection SaveCredentials(bool current);
        /// <summary>
        /// When store file or database has been updated
        /// </summary>
        DateTime LastWriteTimeUtc { get; set; }
        /// <summary>
        /// Whether the key store is valid
        /// </summary>
        bool IsKeyStoreValid { get; set; }
    }

    /// <summary>
    /// Provides information on user or device credentials
    /// </summary>
    internal interface IAldetixCredentialInfo
    {
        /// <summary>
        /// Credential identifier
        /// </summary>
        string Alias { get; }
        /// <summary>
        /// Organisation ABN
        /// </summary>
        string OrganisationAbn{ get; }
    }

    /// <summary>
    /// Provides information on device credentials
    /// </summary>
    internal interface IAldetixCredentialInfoDevice : IAldetixCredentialInfo
    {
        /// <summary>
        /// Name
        /// </summary>
        string DeviceName { get; }
    }

    /// <summary>
    /// Provides information on user credentials
    /// </summary>
    internal interface IAldetixCredentialInfoUser : IAldetixCredentialInfo
    {
        /// <summary>
        /// Given Names
        /// </summary>
        string GivenNames { get; }
        /// <summary>
        /// Family name
        /// </summary>
        string FamilyName { get; }
        /// <summary>
        /// Person ID
        /// </summary>
        string PersonID { get; }
    }

    /// <summary>
    /// Provides renewal modes for certificates
    /// </summary>
    public enum RenewalMode
    {
        /// <summary>
        /// Asynchronous mode.
        /// </summary>
        Asynchronous,
        /// <summary>
        /// Synchronous mode.
        /// </summary>
        Synchronous,
    }

    /// <summary>
    /// Gets the proxy credentials for the user's web request.
    /// </summary>
    /// <param name="store">Key store</param>
    /// <param name="attempt">Retry count</param>
    /// <returns>Credentials to be used for the current request.</returns>
    public delegate ICredentials GetProxyCredentials(ISerializableStore store, int attempt);
}
