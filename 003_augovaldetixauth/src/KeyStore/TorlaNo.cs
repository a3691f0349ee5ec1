using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using au.gov.aldetix.auth.Exceptions;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using au.gov.aldetix.auth.Shared;
using Common.Logging;

namespace au.gov.aldetix.auth.KeyStore
{
	/// <summary>
	/// Public entry point for the store: each call traces itself, logs failures if the static flags
	/// allow, and wraps unexpected exceptions in UnknownKeyStoreException.
	/// </summary>
	public class TorlaNo
	{
		#region variables
		private static readonly ILog _log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// These logging flags are static, so setting them affects every instance.
		/// </summary>
		private static bool _logOnAldetixException = true;
		private static bool _logOnException = true;
		/// <summary>
		/// Never assigned, so it is always false and calls here do not take _syncRoot.
		/// </summary>
		private readonly bool _locking;
		private readonly TorlaNoImpl _keyStore;
		private readonly TorlaNoCommonMethod CommonMethod;
		private readonly object _syncRoot = new object();
		#endregion

		internal TorlaNo(AldetixConfig config)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// Built before _keyStore and takes the flag values as they are now, so changing a
				// static logging flag later may not reach this helper.
				CommonMethod = new TorlaNoCommonMethod(_log, _logOnAldetixException, _logOnException, _locking, _syncRoot);
				try
				{
					_keyStore = new TorlaNoImpl(config);
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					// AldetixException is rethrown unchanged so callers can catch it by type;
					// anything else is wrapped.
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		#region Properties

		public static bool LogOnAldetixException
		{
			set { _logOnAldetixException = value; }
			get { return (_logOnAldetixException); }
		}

		public static bool LogOnException
		{
			set { _logOnException = value; }
			get { return (_logOnException); }
		}

		public AldetixConfig Config
		{
			get { return _keyStore.Config; }
		}

		public string Name
		{
			get { return _keyStore.Config.GetFullyQualifiedKeyStoreName(); }
		}

		public AldetixVersion Version
		{
			get { return _keyStore.Version; }
		}

		public RenewalMode CurrentRenewalMode
		{
			get { return _keyStore.CurrentRenewalMode; }
		}

		/// <summary>
		/// Internal so that only this assembly can change how many wrong passwords are allowed
		/// before a delay.
		/// </summary>
		internal int IncorrectPasswordAttemptsBeforeDelay
		{
			set { _keyStore.IncorrectPasswordAttemptsBeforeDelay = value; }
			get { return (_keyStore.IncorrectPasswordAttemptsBeforeDelay); }
		}

		protected static string Seperator
		{
			get { return ("; "); }
		}
		#endregion

		#region KeyStore Static methods

		/// <summary>
		/// Returns a keystore object that reads the default configuration to
		/// create a KeyStore implementation.
		/// </summary>
		/// <returns>an instance of the KeyStore implementation</returns>
		/// <remarks>An instance of the KeyStore object</remarks>
		public static TorlaNo GetInstance()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				try
				{
					// GetInstance and CreateInstance all go through TorlaNoFactory and share the
					// same logging and wrapping rules.
					return TorlaNoFactory.Load();
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		/// <summary>
		/// Returns a keystore object that reads the keyStoreFile to
		/// create a KeyStore implementation.
		/// </summary>
		/// <param name="keyStoreFile">The keystore file (for example FileInfo(path))</param>
		/// <returns>an instance of the KeyStore implementation</returns>
		/// <remarks>An instance of the KeyStore object</remarks>
		public static TorlaNo GetInstance(FileSystemInfo keyStoreFile)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				try
				{
					// A null keyStoreFile throws NullReferenceException here, which reaches the
					// caller wrapped as UnknownKeyStoreException.
					return TorlaNoFactory.Load(keyStoreFile.FullName);
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		/// <summary>
		/// Returns a keystore object that creates the keyStoreFile to
		/// create a KeyStore implementation.
		/// </summary>
		/// <param name="keyStoreFile">The keystore file (for example FileInfo(path))</param>
		/// <returns>an instance of the KeyStore implementation</returns>
		/// <remarks>An instance of the KeyStore object</remarks>
		public static TorlaNo CreateInstance(FileSystemInfo keyStoreFile)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				try
				{
					return TorlaNoFactory.Create(keyStoreFile.FullName);
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		/// <summary>
		/// Returns a keystore object that reads the config to create a KeyStore implementation.
		/// </summary>
		/// <param name="config">The AldetixConfig for the system</param>
		/// <returns>an instance of the KeyStore implementation</returns>
		/// <remarks>An instance of the KeyStore object</remarks>
		public static TorlaNo GetInstance(AldetixConfig config)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				try
				{
					return TorlaNoFactory.Load(config);
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		#endregion

		#region TorlaNo Methods
		/// <summary>
		/// Returns the salt associated with the KeyStore
		/// </summary>
		/// <returns>Salt</returns>
		public byte[] Salt()
		{
			// Returns the array the implementation holds, so a caller that edits it may change the
			// store's salt.
			return _keyStore.KeyStoreSalt;
		}

		/// <summary>
		/// Returns the device Credentials for this KeyStore implementation
		/// </summary>
		/// <returns>Device Credentials</returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential> GetDeviceCredentials()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// The criteria delegate picks which credentials are listed; the Valid variants go
				// further than the plain device or user lists.
				return CommonMethod.CommonKeyStoreMethod<System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential>, AldetixCredentialCriteria.GetCredentialCriteria>(_keyStore.GetCredentials, AldetixCredentialCriteria.Device);
			}
		}

		/// <summary>
		/// Returns the valid device Credentials for this KeyStore implementation
		/// </summary>
		/// <returns>Device Credentials</returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential> GetValidDeviceCredentials()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod<System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential>, AldetixCredentialCriteria.GetCredentialCriteria>(_keyStore.GetCredentials, AldetixCredentialCriteria.ValidDevice);
			}
		}

		/// <summary>
		/// Returns the user Credentials for this KeyStore implementation
		/// </summary>
		/// <returns>User Credentials</returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential> GetUserCredentials()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod<System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential>, AldetixCredentialCriteria.GetCredentialCriteria>(_keyStore.GetCredentials, AldetixCredentialCriteria.User);
			}
		}

		/// <summary>
		/// Returns the valid user Credentials for this KeyStore implementation
		/// </summary>
		/// <returns>User Credentials</returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential> GetValidUserCredentials()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod<System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential>, AldetixCredentialCriteria.GetCredentialCriteria>(_keyStore.GetCredentials, AldetixCredentialCriteria.ValidUser);
			}
		}

		/// <summary>
		/// Returns all Credentials for this KeyStore implementation
		/// </summary>
		/// <returns>Credentials</returns>
		public System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential> GetAllCredentials()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod<System.Collections.ObjectModel.ReadOnlyCollection<AldetixCredential>, AldetixCredentialCriteria.GetCredentialCriteria>(_keyStore.GetCredentials, AldetixCredentialCriteria.All);
			}
		}

		/// <summary>
		/// Checks to see if a single Credential in the KeyStore is still Valid
		/// </summary>
		/// <param name="alias">Credential alias</param>
		/// <returns>Valid Credential</returns>
		public bool IsCredentialValid(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.IsCredentialValid, alias);
			}
		}

		/// <summary>
		/// Returns a single Credential in specified the KeyStore implementation
		/// </summary>
		/// <returns>Credential</returns>
		public AldetixCredential GetCredential(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetCredential, alias);
			}
		}

		/// <summary>
		/// Removes a single Credential from the specified the KeyStore implementation
		/// </summary>
		public void DeleteCredential(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				CommonMethod.CommonKeyStoreMethod(_keyStore.DeleteCredential, alias);
			}
		}
		

		/// <summary>
		/// Removes multiple Credentials from the specified KeyStore implementation
		/// </summary>
		public void DeleteCredentials(string[] aliases)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				CommonMethod.CommonKeyStoreMethod(_keyStore.DeleteCredentials, aliases);
			}
		}

		/// <summary>
		/// Removes all Credentials
		/// </summary>
		public void DeleteStore()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// The false is passed on to the implementation's DeleteStore.
				CommonMethod.CommonKeyStoreMethod(_keyStore.DeleteStore, false);
			}
		}

		/// <summary>
		/// Verifies a single common password against all valid Credentials in the KeyStore
		/// </summary>
		/// <returns>Whether the password for all valid Credentials is the same</returns>
		public bool IsCorrectPassword(SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// Returns a result, whereas CheckIsCorrectPassword gives no value and reports a
				// wrong password some other way.
				return CommonMethod.CommonKeyStoreMethod(_keyStore.IsCorrectPassword, password);
			}
		}

		/// <summary>
		/// Verifies a single common password against all valid Credentials in the KeyStore
		/// </summary>
		public void CheckIsCorrectPassword(SecureString password, bool forAllCredentials)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				CommonMethod.CommonKeyStoreMethod(_keyStore.CheckIsCorrectPassword, password, forAllCredentials);
			}
		}

		/// <summary>
		/// Verifies a single common password against all valid Credentials in the KeyStore
		/// </summary>
		public void CheckIsCorrectPassword(SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// Same as the two-argument form with forAllCredentials false.
				CommonMethod.CommonKeyStoreMethod(_keyStore.CheckIsCorrectPassword, password, false);
			}
		}

		/// <summary>
		/// Verifies a single password against a specific Credential in the KeyStore
		/// </summary>
		/// <returns>Whether the password for the specific Credential are the same</returns>
		public bool IsCorrectPassword(string alias, SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.IsCorrectPassword, alias, password);
			}
		}

		/// <summary>
		/// Returns the number of times a KeyStore or Credential password was different
		/// </summary>
		/// <returns>Number of incorrect password attempts</returns>
		public int GetIncorrectPasswordAttempts()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetIncorrectPasswordAttempts);
			}
		}

		/// <summary>
		/// Changes the master password used to secure all the Credentials in the KeyStore
		/// </summary>
		/// <param name="oldPassword">The old password</param>
		/// <param name="newPassword">The new password</param>
		public void ChangePassword(SecureString oldPassword, SecureString newPassword)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				CommonMethod.CommonKeyStoreMethod(_keyStore.ChangePassword, oldPassword, newPassword);
			}
		}

		/// <summary>
		/// Copies a validated Credential for a specific alias in a KeyStore to another KeyStore
		/// </summary>
		/// <param name="alias">The alias</param>
		/// <param name="password">The password used to secure the Credential in the current KeyStore</param>
		/// <param name="toKeyStore">The target KeyStore</param>
		/// <param name="toPassword">The password used by the target KeyStore</param>
		/// <param name="replaceIfFound">Replaces the target KeyStore Credential if one is found</param>
		public void CopyCredential(string alias, SecureString password, TorlaNo toKeyStore, SecureString toPassword,
		                           bool replaceIfFound)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				try
				{
					// With _locking always false, the copy runs without the instance lock, and it
					// does not pass through CommonMethod either.
					if (_locking)
					{
						lock (_syncRoot)
						{
							_keyStore.CopyCredential(alias, password, toKeyStore, toPassword, replaceIfFound);
						}
					}
					else
					{
						_keyStore.CopyCredential(alias, password, toKeyStore, toPassword, replaceIfFound);
					}
				}
				catch (AldetixException ex)
				{
					if (_logOnAldetixException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					throw;
				}
				catch (Exception ex)
				{
					if (_logOnException)
					{
						_log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
					}
					// Unknown failures are wrapped the same way as in the factory methods, with a
					// null message and the original as the inner exception.
					throw new UnknownKeyStoreException(null, ex);
				}
			}
		}

		/// <summary>
		/// Returns a public certificate from a KeyStore based on an alias
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <returns>Gets an X509Certificate2 from the KeyStore </returns>
		public X509Certificate2 GetPublicCertificate(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetPublicCertificate, alias);
			}
		}

		/// <summary>
		/// Returns a X509 certificate chain from a KeyStore based on an alias
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <returns>X509 certificate chain</returns>
		public X509Certificate2Collection GetX509CertificateChain(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetX509CertificateChain, alias);
			}
		}

		/// <summary>
		/// Determines the readiness of renewal for a Credential in a KeyStore
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <returns>Readyness of renewal for a Credential</returns>
		public bool IsReadyForRenewal(string alias)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.IsReadyForRenewal, alias);
			}
		}

		/// <summary>
		/// Returns a X509 certificate with a PrivateKey from a KeyStore based on a public certificate
		/// </summary>
		/// <param name="publicCert">a public certificate to look for</param>
		/// <param name="password">the password for the X509 certificate</param>
		/// <returns>X509 certificate with a PrivateKey</returns>
		public X509Certificate2 GetPrivateKey(X509Certificate2 publicCert, SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetPrivateKey, publicCert, password);
			}
		}

		/// <summary>
		/// Returns a X509 certificate with a PrivateKey from a KeyStore based on an alias
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <param name="password">the password for the PrivateKey of the X509 certificate</param>
		/// <returns>X509 certificate with a PrivateKey</returns>
		public X509Certificate2 GetPrivateKey(string alias, SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetPrivateKey, alias, password);
			}
		}

		/// <summary>
		/// Returns a X509 certificate with a PrivateKey as a PKCS#12 byte array from a KeyStore based on an alias
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <param name="password">the password for the PrivateKey of the X509 certificate</param>
		/// <returns>PKCS#12 byte array</returns>
		public byte[] GetPrivateKeyAsP12ByteArray(string alias, SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetPrivateKeyAsP12ByteArray, alias, password);
			}
		}

		/// <summary>
		/// Renew a Credential
		/// </summary>
		/// <param name="alias">alias identify the specific Credential within a KeyStore</param>
		/// <param name="password">password to secure the Credential</param>
		/// <returns>Credential renewed</returns>
		public bool Renew(string alias, SecureString password)
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.Renew, alias, password);
			}
		}

		/// <summary>
		/// Returns the last used Credential
		/// </summary>
		/// <returns>Credential</returns>
		public AldetixCredential GetLastUsedCredential()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// The true is passed on to the implementation's GetLastUsedCredential.
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetLastUsedCredential, true);
			}
		}

		/// <summary>
		/// Saves the memory based KeyStore to the persistant file
		/// </summary>
		public void Save()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				CommonMethod.CommonKeyStoreMethod(_keyStore.Save);
			}
		}

		/// <summary>
		/// Relods the memory based KeyStore from the persistant file
		/// </summary>
		/// <remarks>Use it as rollback function</remarks>
		public void Reload()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				// Reads the store again and drops changes made in memory that were not saved.
				CommonMethod.CommonKeyStoreMethod(_keyStore.Reload, false);
			}
		}

		/// <summary>
		/// Returns previously generated Requests
		/// </summary>
		/// <returns>Requests</returns>
		public string[] OutstandingRequests()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.OutstandingRequests);
			}
		}

		/// <summary>
		/// Returns count of Credentials in the KeyStore
		/// </summary>
		/// <returns>Credential count.</returns>
		public int GetCredentialCount()
		{
			using (TracerM Tracer = TracerM.GetInstance())
			{
				return CommonMethod.CommonKeyStoreMethod(_keyStore.GetCredentialCount);
			}
		}
		#endregion

		/// <summary>
		/// Returns this object as a string name.
		/// </summary>
		/// <returns>the instance as string value</returns>
		public override string ToString()
		{
			// Uses the configuration id for the name, not the fully qualified file name that Name
			// returns.
			return ("Name=" + Config.Current.id + Seperator) + Version.ToString();
		}

		/// <summary>
		/// The underlying KeyStore implementation object access (Internal)
		/// </summary>
		internal TorlaNoImpl KeyStoreImpl
		{
			get
			{
				return (_keyStore);
			}
		}
	}
}
