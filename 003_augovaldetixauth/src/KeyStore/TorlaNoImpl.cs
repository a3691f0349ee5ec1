using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Configuration;
using System.Reflection;
using System.Xml;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using au.gov.aldetix.auth.Shared;
using au.gov.aldetix.auth.CryptoOps;

using Common.Logging;

using au.gov.aldetix.auth.KeyStore.Exceptions;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Keystore over a password-protected set of credentials, keyed by alias. Removals and
    /// replacements are only marks (IsDeleted or a prefixed alias) until the store is written and
    /// read back.
    /// </summary>
    internal class TorlaNoImpl : ISerializableStoreExt
    {
        #region constants
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Prefix for the key a replacing credential is kept under while the one it replaces stays
        /// in the dictionary marked deleted, e.g. "ADF:" + alias.
        /// </summary>
        private const string ALIAS_DUPLICATE_PREFIX = "ADF:";

        // initial delay in seconds, and the factor by which it grows with each following incorrect password entry
        private const int    INVALID_PASSWORD_SLEEP_INCREMENT_SECONDS = 3;
        #endregion

        #region fields
        /// <summary>
        /// Guards add, change-password, save and reload. Read paths and deletes take no lock.
        /// </summary>
        private readonly object _syncRoot = new object();
        private AldetixConfig    _config;
        private byte[]       _keystoreSalt;
        private XmlElement   _storeExtensions;
        private AldetixVersion   _version = new AldetixVersion();
        private TorlaNoSerializer _serializer;
        private AldetixRequester          _requester;

        /// <summary>
        /// Working set of credentials, including ones marked deleted and ADF-prefixed replacements
        /// not yet saved.
        /// </summary>
        private Dictionary<string, AldetixCredentialImpl> AldetixCredentialCollection           = new Dictionary<string, AldetixCredentialImpl >();
        /// <summary>
        /// Credentials as last read from the store file, written back by SaveLastLoaded.
        /// </summary>
        private Dictionary<string, AldetixCredentialImpl> AldetixCredentialCollectionAsLoaded   = new Dictionary<string, AldetixCredentialImpl >();

        // keystore version that indexes the the extensions entrty key to the aliases
        private Dictionary<string, string>            AldetixExtensionPreviousKeys          = new Dictionary<string, string>();
        /// <summary>
        /// Consecutive wrong password checks. Any correct check resets it to zero.
        /// </summary>
        private int          _invalidPasswordTryCount = 0;
        /// <summary>
        /// Next wait before answering once the try count has reached the limit. It starts at 3 and
        /// is multiplied by 3 after each wait: 3, 9, 27, 81 seconds.
        /// </summary>
        private int          _invalidPasswordSleepSeconds = INVALID_PASSWORD_SLEEP_INCREMENT_SECONDS;
        private bool         _isAutoRenewDisabled = false;
        /// <summary>
        /// Once false, every public call that checks it throws KeyStoreInvalidException until the
        /// flag is set back.
        /// </summary>
        private bool         _isValid = true;
        private DateTime     _lastWriteTimeUtc;
        private RenewalMode _currentRenewalMode;
        /// <summary>
        /// Zero or less turns the delay off entirely.
        /// </summary>
        private int _incorrectPasswordAttemptsBeforeDelay;
        #endregion

        #region constructors
        public TorlaNoImpl(AldetixConfig config)
        {
            // Each instance starts with a fresh salt. It feeds the public key index keys, so it
            // has to match the salt used when the index was built.
            _keystoreSalt = CryptoOps.Util.CreateSalt();
            _config = config;
            _currentRenewalMode = config.InitKeyStoreRenewalMode;
        }
        #endregion

        #region properties
        public string Id                { get { return _config.Current.id; } }
        public byte[] KeyStoreSalt      { get { return _keystoreSalt;      } set { _keystoreSalt = value; } }
        public XmlElement StoreExtensions { get { return _storeExtensions; } set { _storeExtensions = value; } }

        // where we get the store's settings such as file name to use or whether auto renewals are on or off
        public AldetixConfig     Config         { get { return _config;         } }
        public AldetixVersion    Version        { get { return _version;        } }
        public DateTime      LastWriteTimeUtc { get { return _lastWriteTimeUtc; } set { _lastWriteTimeUtc = value; } }
        public bool          IsKeyStoreValid { get { return _isValid; } set { _isValid = value; } }
        public RenewalMode CurrentRenewalMode { get { return _currentRenewalMode; } }
        public int IncorrectPasswordAttemptsBeforeDelay { get { return _incorrectPasswordAttemptsBeforeDelay; } set { _incorrectPasswordAttemptsBeforeDelay = value; } }

        protected static string Seperator { get { return "; "; } }

        /// <summary>
        /// Created on first use and then reused for this store.
        /// </summary>
        private TorlaNoSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    _serializer = new TorlaNoSerializer(this);
                }

                return _serializer;
            }
        }
        private AldetixRequester Requester
        {
            get
            {
                if (_requester == null)
                {
                    // create the concrete requester
                    Type classToCreate = CommonUtil.GetClassObject(Config.Current.AldetixRequester.ntype, typeof(AldetixRequesterHttp).FullName, Assembly.GetExecutingAssembly().FullName);

                    if (classToCreate == null)
                    {
                        // check the spelling of type,assembly
                        throw new KeyStore.Exceptions.ConfigurationException(string.Format(CultureInfo.CurrentCulture, "AldetixRequester.ntype value of '{0}' cannot be resolved to a known type,assembly. ", Config.Current.AldetixRequester.ntype));
                    }
                    _requester = Activator.CreateInstance(classToCreate, new object[] { this }) as AldetixRequester;
                }
                return _requester;
            }
        }
        #endregion

        #region internal functions

        /// <summary>
        /// to be called just before serialising to the store file
        /// </summary>
        /// <param name="current">true for current list</param>
        /// <returns>List of resultant credentials to be stored</returns>
        public Dictionary<string, AldetixCredentialImpl>.ValueCollection SaveCredentials(bool current)
        {
            // With current set, every credential is saved first, including ones marked deleted.
            Dictionary<string, AldetixCredentialImpl>.ValueCollection col = AldetixCredentialCollection.Values;
            if (current)
            {
                foreach (AldetixCredentialImpl cred in col)
                {
                    cred.Save();
                }
            }
            else
            {
                col = AldetixCredentialCollectionAsLoaded.Values;
            }
            return col;
        }

        /// <summary>
        /// A check can be called even after to above error flag has been set, as the keystore could be fixed manually and reloaded and without reinstantiation
        /// </summary>
        private string IsCorrectPassword(SecureString password, bool forAllCredentials)
        {
            // if the flag has been set to some amount of retries before a time delay (in seconds) is encountered between sequential invalid password entries
            if (_incorrectPasswordAttemptsBeforeDelay > 0)
            {
                // break-in prevention
                if (_invalidPasswordTryCount >= _incorrectPasswordAttemptsBeforeDelay)
                {
                    // break-in prevention - this delays the next response from .Net so that it is delayed from the adversary's perspective
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(_invalidPasswordSleepSeconds));
                    // Grows geometrically and is never capped. A long run of failures can block
                    // the calling thread for a very long time.
                    _invalidPasswordSleepSeconds *= INVALID_PASSWORD_SLEEP_INCREMENT_SECONDS;
                }
            }

            // matching on first invalid alias that does not match password
            string isCorrect = null;
            // An empty store accepts any password and resets the counters.
            if (AldetixCredentialCollection.Values.Count > 0)
            {
                if (forAllCredentials)
                {
                    foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
                    {
                        if (false == cred.IsCorrectPassword(password))
                        {
                            isCorrect = cred.Alias;
                            break;
                        }
                    }
                }
                else
                {
                    // Only the first credential is tested, deleted ones included. The rest are
                    // assumed to share its password.
                    AldetixCredentialImpl cred = GetCredentialImplFirst(AldetixCredentialCriteria.AllIncludeDeleted);
                    if (cred != null)
                    {
                        if (false == cred.IsCorrectPassword(password))
                        {
                            isCorrect = cred.Alias;
                        }
                    }
                }
            }
            if (isCorrect == null)
            {
                _invalidPasswordTryCount = 0;
                _invalidPasswordSleepSeconds = INVALID_PASSWORD_SLEEP_INCREMENT_SECONDS;
            }
            else
            {
                ++_invalidPasswordTryCount;
            }
            
            return isCorrect; // if blank then OK
        }
        #endregion

        #region interface

        /// <summary>
        /// overall check as above but without details of the incorrect alias
        /// </summary>
        public bool IsCorrectPassword(SecureString password)
        {
            CheckKeyStoreOk();
            // Unlike CheckIsCorrectPassword this returns false rather than throwing, but it still
            // counts towards the delay.
            return String.IsNullOrEmpty(IsCorrectPassword(password, false));
        }

        /// <summary>
        /// overall check as above but with details of the incorrect alias i.e. has different password so should be zero if all correct
        /// </summary>
        public bool CheckIsCorrectPassword(SecureString password, bool forAllCredentials)
        {
            CheckKeyStoreOk();
            string name = IsCorrectPassword(password, forAllCredentials);
            if (!string.IsNullOrEmpty(name))
            {
                throw new KeyStore.Exceptions.IncorrectPasswordException("Caused by " + name + ". ");
            }
            return true;
        }

        public bool IsCorrectPassword(string alias, SecureString password)
        {
            CheckKeyStoreOk();
            if (string.IsNullOrEmpty(alias))
            {
                // An empty alias means every credential must accept the password.
                return String.IsNullOrEmpty(IsCorrectPassword(password, true));
            }
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            // Checking a single alias skips the try counter and the delay.
            return cred.IsCorrectPassword(password);
        }

        public int GetIncorrectPasswordAttempts()
        {
            CheckKeyStoreOk();
            return _invalidPasswordTryCount;
        }

        public int GetCredentialCount()
        {
            CheckKeyStoreOk();
            return GetCredentialList(AldetixCredentialCriteria.All).Count;
        }

        public AldetixCredential GetLastUsedCredential(bool useFirst)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = null;
            // A stored alias that no longer resolves is cleared. An empty one is filled from the
            // first credential only when useFirst is set.
            if (String.IsNullOrEmpty(Config.Current.lastUsedCredential))
            {
                if (useFirst)
                {
                    _log.Info(CultureInfo.CurrentCulture, m => m("No last used credential set, using first in keystore (if any)."));
                    cred = GetCredentialImplFirst(AldetixCredentialCriteria.All);
                    Config.Current.lastUsedCredential = cred == null ? string.Empty : cred.Alias;
                }
            }
            else
            {
                cred = GetCredentialImpl(Config.Current.lastUsedCredential, false);
                if (cred == null)
                {
                    Config.Current.lastUsedCredential = string.Empty;
                }
            }
            return cred == null ? null : cred.ExtractPublicDetails();
        }

        public string[] OutstandingRequests()
        {
            CheckKeyStoreOk();
            return Requester.GetStatusInfo();
        }

        public bool CredentialExists(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            return cred != null;
        }

        public int Count()
        {
            CheckKeyStoreOk();
            return GetCredentialCount();
        }

        public ReadOnlyCollection<AldetixCredential> GetCredentials(AldetixCredentialCriteria.GetCredentialCriteria meetsCriteria)
        {
            CheckKeyStoreOk();
            return GetCredentialList(meetsCriteria);
        }

        public AldetixCredential GetCredential(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            return cred.ExtractPublicDetails();
        }

        public X509Certificate2 GetPublicCertificate(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            // Element 0 of the collection is used as the credential's own certificate.
            return cred.PublicCertificate.CertificateCollection[0];
        }

        public X509Certificate2Collection GetX509CertificateChain(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            return cred.PublicCertificate.CertificateCollection;
        }

        public X509Certificate2 GetPrivateKey(X509Certificate2 publicCert, SecureString password)
        {
            CheckKeyStoreOk();

            // Looks the certificate up through the salted index, so it also matches certificates
            // replaced by renewal.
            string key = AldetixCredentialExtensions.CalculateIndexKey(publicCert, KeyStoreSalt);

            string alias;
            bool success = AldetixExtensionPreviousKeys.TryGetValue(key, out alias);
            if (!success)
            {
                // An unknown certificate gives null rather than NoSuchAliasException.
                return null;
            }

            if (alias == null)
            {
                throw new InternalCodeException("The Public Certificate has been found found but there is no associated alias due to an internal code error.");
            }

            // will also validate the password on each call
            CheckIsCorrectPassword(password, false);

            // go straight into the dictionary to get the alias
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            // An index entry can point at an alias deleted since the last save: that certificate
            // is unknown too.
            if (cred == null)
            {
                return null;
            }
            byte[] pkey = cred.P12ByteArray(publicCert, password);

            return new X509Certificate2(pkey, password);
        }

        public X509Certificate2 GetPrivateKey(string alias, SecureString password)
        {
            CheckKeyStoreOk();
            byte[] certAsP12 = GetPrivateKeyAsP12ByteArray(alias, password);
            return new X509Certificate2(certAsP12, password);
        }

        public byte[] GetPrivateKeyAsP12ByteArray(string alias, SecureString password)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException("Credential alias '" + alias + "'not found whilst trying to get private key.");
            }
            // will also validate the password on each call
            CheckIsCorrectPassword(password, false);

            // In asynchronous mode, fetching a key may also queue a renewal request first.
            if(CurrentRenewalMode.Equals(RenewalMode.Asynchronous))
            {
                Renew(cred, password);
            }
            byte[] ret = cred.P12ByteArray(password);

            // remember for next time
            Config.Current.lastUsedCredential = alias;
            // Every key fetch writes the configuration to record the last used alias.
            Config.Save();
            return ret;
        }

        public bool IsCredentialValid(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            else
            {
                return cred.IsValid;
            }
        }

        public bool IsReadyForRenewal(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            return IsReadyForRenewal(cred);
        }

        public bool Renew(string alias, SecureString password)
        {
            // Explicit renewal is only allowed in synchronous mode. In asynchronous mode it
            // happens as a side effect of fetching keys.
            if (!CurrentRenewalMode.Equals(RenewalMode.Synchronous))
            {
                throw new InvalidRenewalOperationException();
            }

            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }
            // will also validate the password on each call
            CheckIsCorrectPassword(password, false);

            return Renew(cred, password);
        }

        public bool Add(AldetixCredentialImpl aldetixCredential, SecureString password, bool replaceIfFound)
        {
            CheckKeyStoreOk();

            lock (_syncRoot)
            {
                // to add a cred it must be correct password
                if (password != null)
                {
                    if (!aldetixCredential.IsCorrectPassword(password))
                    {
                        throw new IncorrectPasswordException();
                    }
                }

                if (!AldetixCredentialCollection.ContainsKey(aldetixCredential.Alias))
                {
                    // new alias, just add
                    AldetixCredentialCollection.Add(aldetixCredential.Alias, aldetixCredential);
                    AddExtensions(aldetixCredential);
                }
                else
                {
                    if (!replaceIfFound)
                    {
                        // Replacement is refused only if the existing alias still resolves. One
                        // already marked deleted may be overwritten.
                        AldetixCredentialImpl cred = GetCredentialImpl(aldetixCredential.Alias);
                        if (cred != null)
                        {
                            throw new CannotReplaceCredentialException(aldetixCredential.Alias);
                        }
                    }

                    // rename the old alias that matches the new alias to be deleted later on save()
                    // its marked as deleted to aviod two entries in the AldetixCredentialCollectionAsLoaded
                    // the duplicate alias name is prefixed with TorlaNoImpl.ALIAS_DUPLICATE_PREFIX
                    // e.g.     ADF:cu1000397package
                    AldetixCredentialCollection[aldetixCredential.Alias].IsDeleted = true;
                    AldetixCredentialCollection[ALIAS_DUPLICATE_PREFIX + aldetixCredential.Alias] = aldetixCredential;
                    AddExtensions(aldetixCredential);
                }
            }
            return true;
        }

        public bool AddNew(AldetixCredentialImpl aldetixCredential)
        {
            CheckKeyStoreOk();
            // that these were added in this cycle, based on reloading the keystore to validate all aliases before making changes
            AldetixCredentialCollection.Add(aldetixCredential.Alias, aldetixCredential);
            // Goes into both dictionaries, so it also survives SaveLastLoaded. A duplicate alias
            // throws from Dictionary.Add.
            AldetixCredentialCollectionAsLoaded.Add(aldetixCredential.Alias, aldetixCredential);
            AddExtensions(aldetixCredential);
            return true;
        }

        public bool DeleteCredential(string alias)
        {
            CheckKeyStoreOk();
            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred != null)
            {
                // as it may be rebuilt manually, and the collection index is not reordered
                // mark the index as deleted to be removed when the keystore is next saved away
                cred.IsDeleted = true;
            }
            else
            {
                throw new NoSuchAliasException();
            }

            return true;
        }

        public bool DeleteCredentials(string[] aliases)
        {
            CheckKeyStoreOk();

            // check all first
            string alias = null;
            // A null aliases array throws here.
            List<AldetixCredentialImpl> credList = new List<AldetixCredentialImpl>(aliases.Length); // to be deleted
            
            foreach (string a in aliases)
            {
                AldetixCredentialImpl cred = GetCredentialImpl(a);
                if (cred == null)
                {
                    // abort operation on first error
                    alias = a;
                    break;
                }
                // Each credential is marked as it is found, so a later missing alias must undo the
                // earlier marks. This keeps the call all-or-nothing.
                cred.IsDeleted = true;
                credList.Add(cred);
            }

            if (alias != null)
            {
                // undo any deletions
                foreach(AldetixCredentialImpl cred in credList)
                {
                    cred.IsDeleted = false;
                }

                throw new NoSuchAliasException(alias);
            }
            return true;
        }

        public bool DeleteStore(bool save)
        {
            CheckKeyStoreOk();
            foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
            {
                cred.IsDeleted = true;
            }
            return save ? Save() : true;
        }

        public bool ChangePassword(SecureString oldPassword, SecureString newPassword)
        {
            CheckKeyStoreOk();

            lock (_syncRoot)
            {
                if (!SecurePasswordOperations.PasswordMatchesPolicy(newPassword))
                {
                    throw new PasswordPolicyException();
                }

                CheckIsCorrectPassword(oldPassword, false);

                foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
                {
                    // A failure partway leaves some credentials under the new password and some
                    // under the old.
                    cred.ChangePassword(oldPassword, newPassword);
                }

                // Blocks renewal of non-original credentials until the next Reload.
                _isAutoRenewDisabled = true;
            }
                
            return true;
        }

        public bool CopyCredential(string alias, SecureString password, TorlaNo toKeyStore, SecureString toPassword, bool replaceIfFound)
        {
            CheckKeyStoreOk();

            AldetixCredentialImpl cred = GetCredentialImpl(alias);
            if (cred == null)
            {
                throw new NoSuchAliasException();
            }

            // will also validate the password on each call
            if(!IsCorrectPassword(password))
            {
                throw new IncorrectSourcePasswordException();
            }
            if (!toKeyStore.IsCorrectPassword(toPassword))
            {
                throw new IncorrectTargetPasswordException();
            }

            AldetixCredentialImpl copy = cred.Copy();
            // Only the copy is re-encrypted. The source credential keeps its password.
            copy.ChangePassword(password, toPassword);
            copy.IsAdded = true;
            toKeyStore.KeyStoreImpl.Add(copy, toPassword, replaceIfFound);

            return true;
        }

        public bool Save()
        {
            lock (_syncRoot)
            {
                CheckKeyStoreOk();

                // Must be followed by a reload, so that the as-loaded set and the index reflect
                // what was written and marked deletions disappear.
                Serializer.WriteStore(true); 
                // reload so that the lastLoaded dictionary reflects the saved result
                return Reload(false);
            }

        }

        public bool SaveLastLoaded()
        {
            lock (_syncRoot)
            {
                CheckKeyStoreOk();
                Serializer.WriteStore(false);
                return true;
            }
        }

        /// <summary>
        /// Only to be called directly when the keystore is refreshed to be in sync with the source store file.
        /// </summary>
        /// <returns></returns>
        public bool Reload(bool firstTime)
        {
            lock (_syncRoot)
            {
                Serializer.ReadStore(firstTime);
                // Reading the file again lifts the renewal block set by ChangePassword.
                _isAutoRenewDisabled = false;
                return true;
            }
        }
        #endregion

        #region overrides
        public override string ToString()
        {
            return
                "Id=" + Id + Seperator +
                "Salt=" + KeyStoreSalt + Seperator;
        }
        #endregion

        #region helper functions
        /// <summary>
        /// just clears everything
        /// </summary>
        public void Clear()
        {
            // Creates the requester if it does not yet exist, which may throw a configuration
            // error.
            Requester.Clear();
            AldetixCredentialCollection.Clear();
            AldetixCredentialCollectionAsLoaded.Clear();
            AldetixExtensionPreviousKeys.Clear();
        }

        /// <summary>
        /// Gets a collection of exractable details not containing any secrets
        /// </summary>
        private ReadOnlyCollection<AldetixCredential> GetCredentialList(AldetixCredentialCriteria.GetCredentialCriteria meetsCriteria)
        {
            List<AldetixCredential> ret = new List<AldetixCredential>();
            foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
            {
                if (meetsCriteria(cred))
                {
                    ret.Add(cred.ExtractPublicDetails());
                }
            }

            return new ReadOnlyCollection<AldetixCredential>(ret);
        }

        private List<AldetixCredentialImpl> GetCredentialImplList(AldetixCredentialCriteria.GetCredentialCriteria meetsCriteria)
        {
            List<AldetixCredentialImpl> ret = new List<AldetixCredentialImpl>();
            foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
            {
                if (meetsCriteria(cred))
                {
                    ret.Add(cred);
                }
            }

            return ret;
        }

        // generic internal lookups 
        private AldetixCredentialImpl GetCredentialImpl(string alias, bool ignoreDeleted)
        {
            AldetixCredentialImpl ret = null;
            this.AldetixCredentialCollection.TryGetValue(alias, out ret);

            // if it can't be found and may have been marked for deletion
            if (ret == null || (ret.IsDeleted && ignoreDeleted))
            {
                string aliasDuplicateMarker = ALIAS_DUPLICATE_PREFIX + alias;
                AldetixCredentialCollection.TryGetValue(aliasDuplicateMarker , out ret);
            }

            // look from current list of credentials
            if (ret != null && ret.IsDeleted)
            {
                // not found if its deleted
                if (ignoreDeleted)
                {
                    ret = null;
                }
            }

            return ret;
        }
        private AldetixCredentialImpl GetCredentialImpl(string alias)
        {
            return GetCredentialImpl(alias, true);
        }

        private AldetixCredentialImpl GetCredentialImplFirst(AldetixCredentialCriteria.GetCredentialCriteria meetsCriteria)
        {
            foreach (AldetixCredentialImpl cred in AldetixCredentialCollection.Values)
            {
                if (meetsCriteria(cred))
                {
                    return cred;
                }
            }
            return null;
        }

        private bool IsReadyForRenewal(AldetixCredentialImpl cred)
        {
            // disabled auto renewals if password has changed until after the files are saved
            // i.e. when the keystore is loaded next time, the first time with a (new) correct password
            // will enable the auto renew for the session              
            if (false == cred.IsOriginal && true == _isAutoRenewDisabled)
            {
                return false;
            }
            if (false == cred.IsValid)
            {
                return false;
            }
            // work out if the renewal date is reached
            DateTime now = DateTime.Now;
            // Renewal is due once expiry falls within the window. With 3 months and 10 days
            // configured, a certificate expiring sooner than now plus 3 months plus 10 days is
            // ready. The month count is never below the default.
            if (now.AddMonths(Math.Max(AldetixDefaults.Cfg.ExpireTimeMonths, Config.Current.expireTimeMonths)).AddDays(Config.Current.expireTimeDays) < cred.NotAfter)
            {
                return false;
            }
            // check if a request has already been made
            return cred.Request == null;
        }

        /// <summary>
        /// Updates the internal request to ALDETIX that a renewal is required. Netiher the local nor the remote copy is updated
        /// </summary>
        /// <param name="cred"></param>
        private bool Renew(AldetixCredentialImpl cred, SecureString password)
        {           
            if (!IsReadyForRenewal(cred))
            {
                return false;
            }

            Requester.NewRequest(cred, password);
            return true;
        }

        private void CheckKeyStoreOk()
        {
            if (!_isValid)
            {
                throw new KeyStoreInvalidException(Id);
            }
        }
        /// <summary>
        /// Maps salted keys of the current certificate and every previous key to the alias. Later
        /// entries overwrite earlier ones with the same key.
        /// </summary>
        private void AddExtensions(AldetixCredentialImpl aldetixCredential)
        {
            // add to list with entry for the original public key
            string key = AldetixCredentialExtensions.CalculateIndexKey(aldetixCredential.PublicCertificate.CertificateCollection[0], KeyStoreSalt);
            AldetixExtensionPreviousKeys[key] = aldetixCredential.Alias;

            // add to list with entries for the previous public keys
            foreach (AldetixCredentialExtensions.PreviousKey prevKey in aldetixCredential.Extensions.PreviousKeys.Values)
            {
                key = AldetixCredentialExtensions.CalculateIndexKey(prevKey.PublicCertificate.CertificateCollection[0], KeyStoreSalt);
                AldetixExtensionPreviousKeys[key] = aldetixCredential.Alias;
            }
        }
        #endregion
    }
}
