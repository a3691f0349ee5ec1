using System;
using System.Globalization;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Common.Logging;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Contains the details of the KeyStore: name and location.
    /// Also contains the carrier and protocol by which the KeyStore will be loaded/sent back.
    /// </summary>
    public abstract class TorlaNoSerializerTransporter
    {
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();

        private readonly ISerializableStoreExt _store;

        //methods to be implemented by derived class
        /// <summary>
        /// Does the storename exist:
        /// file system      : location/name file exists
        /// isolation        : isolation location/key/name exists
        /// </summary>
        protected abstract bool Exists { get; }

        /// <summary>
        /// Gets the LastWriteTime in UTC or DateTime.MinValue if the keystore does not exist.
        /// File system      : location/name file dateTime [non-leaky implementation] or System time [leaky implementation]
        /// Isolation        : isolation location/key/name isolation file dateTime [non-leaky implentation] or System time.
        /// </summary>
        protected abstract DateTime LastWriteTimeUtc { get; }

        /// <summary>
        /// Read serialized data from the location.
        /// </summary>
        /// <returns>Serialized data</returns>
        protected abstract byte[] Read();

        /// <summary>
        /// Writes serialized data to the location.
        /// </summary>
        /// <param name="data">Serialize data</param>
        protected abstract void Write(byte[] data);

        /// <summary>
        /// Writes serialized data to the backup location.
        /// </summary>
        /// <param name="data">Serialize data</param>
        protected abstract void WriteBackup(byte[] data);

        /// <summary>
        /// Explicitly wait a given length of time.
        /// </summary>
        /// <param name="timeoutSeconds">Number of seconds to wait for.</param>
        protected abstract void LockWait(int timeoutSeconds);

        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <returns>true if exclusive lock could be acquired.</returns>
        protected abstract bool LockAcquire();

        /// <summary>
        /// Release the lock.
        /// </summary>
        protected abstract void LockRelease();

        /// <summary>
        /// Constructs the name the keystore is saved under by the prefix, name and suffix.
        /// e.g. prefix__name.suffix
        /// </summary>
        /// <param name="config"><see cref="AldetixConfig"/></param>
        /// <returns>The name of the keystore.</returns>
        public abstract string ConstructName(AldetixConfig config);

        /// <summary>
        /// The ISerializableStore storage backing this instance.
        /// </summary>
        protected ISerializableStore Store
        {
            get { return _store; }
        }

        private TorlaNoSerializerTransporter() { }

        /// <summary>
        /// The fully qualified name of the keystores; used for debugging.
        /// </summary>
        public string Name
        {
            get
            {
                return this.Store == null ? string.Empty :
                    this.Store.Config.GetFullyQualifiedKeyStoreName();
            }
        }

        /// <summary>
        /// Initialize the transportation.
        /// </summary>
        /// <param name="store">The ISerializableStore instance the transporter will be backing.</param>
        protected TorlaNoSerializerTransporter(ISerializableStore store)
        {
            // The store must implement ISerializableStoreExt. The as-cast gives null if it does
            // not, and later timestamp and lock calls then fail.
            this._store = store as ISerializableStoreExt;
        }

        /// <summary>
        /// Updates the OK for writing state to reflect whether other processes have
        /// modifed the key store.
        /// </summary>
        private void SetTimestamp()
        {
            this._store.IsKeyStoreValid = true;
            if (Exists)
            {
                this._store.LastWriteTimeUtc = this.LastWriteTimeUtc;
            }
            else
            {
                // MinValue means the store did not exist. Any store created later will look newer
                // than this, which marks the cached copy as stale.
                this._store.LastWriteTimeUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns true if another process has not modified the file.
        /// </summary>
        /// <returns>True if no other process has modified the file.</returns>
        private bool IsTimestampValid()
        {
            if (Exists)
            {
                if (this._store.LastWriteTimeUtc < this.LastWriteTimeUtc)
                {
                    this._store.IsKeyStoreValid = false;
                }
            }
            return this._store.IsKeyStoreValid;
        }

        /// <summary>
        /// Acquire an exclusive lock and waits until the lock is granted or the timeout is 
        /// reached. If config is configured for retry, the lock will be retried the configured
        /// number of times.
        /// </summary>
        /// <returns>true if the lock was acquired.</returns>
        internal bool LockOn()
        {
            // With lockRetryCount 2 the loop makes 3 attempts, and each failed attempt waits twice
            // when retries are configured.
            int lockRetryCount = this._store.Config.Current.AldetixSerializer.Transporter.lockRetryCount;
            int lockTimeoutSeconds = this._store.Config.Current.AldetixSerializer.Transporter.lockTimeoutSeconds;

            // The loop runs lockRetryCount + 1 times, so a count of 0 still makes one attempt.
            for (int lockAttemptNumber = 0; lockAttemptNumber <= lockRetryCount; lockAttemptNumber++) //repeat if required
            {
                LockWait(lockTimeoutSeconds);
                if (LockAcquire()) //lock is our, otherwise someone else has it
                    return true;
                if (lockRetryCount != 0)
                {
                    // Sleep(0) only gives up the rest of the time slice. The real delay comes from
                    // LockWait.
                    System.Threading.Thread.Sleep(0); //give things a chance to change before we get another lock request satisfied
                    LockWait(lockTimeoutSeconds);
                }
            }
            //couldn't get lock
            return false;
        }

        /// <summary>
        /// Release lock.
        /// </summary>
        internal void LockOff()
        {
            LockRelease();
        }

        /// <summary>
        /// Read the keystore data. The LastWriteTimeUtc property will be updated to reflect
        /// the latest state of the keystore.
        /// </summary>
        /// <returns>The keystore serialized data.</returns>
        internal byte[] ReadStore()
        {
            // The timestamp is taken before the read. A write that lands during the read then
            // shows as newer, so the next WriteStore is refused.
            SetTimestamp();
            if (!Exists) return null;

            // load from location
            try
            {
                return Read();
            }
            catch (System.Exception ex)
            {
                throw new KeyStoreLoadException(this.Name, ex);
            }
        }

        /// <summary>
        /// Writes serialized keystore data.
        /// </summary>
        /// <param name="data">The serialized keystore data.</param>
        internal void WriteStore(byte[] data)
        {
            // only write if data on disk has not changed since last read                        
            if (!IsTimestampValid())
            {
                throw new KeyStoreInvalidException(
                    string.Format(CultureInfo.CurrentCulture,
                    "Cannot write to the keystore {0} as it has been updated by another process since last read.", this.Name));
            }

            try
            {
                Write(data);
                // The timestamp is refreshed only after a successful write, so our own write is
                // not later mistaken for a write by another process.
                SetTimestamp();
            }
            catch (System.Exception ex)
            {
                // Any failure in Write is wrapped, and the timestamp is then left at its value
                // from before the write.
                throw new KeyStoreLoadException(this.Name, ex);
            }
        }

        /// <summary>
        /// Writes back up which is normally done in hard failure case.
        /// </summary>
        /// <param name="data">The serialized keystore data.</param>
        internal void WriteBackupStore(byte[] data)
        {
            try
            {
                // The backup is written without the timestamp check, so it can go ahead even after
                // a conflict.
                WriteBackup(data);
            }
            catch (System.Exception ex)
            {                
                throw new KeyStoreLoadException(this.Name, ex);
            }
        }
    }
}
