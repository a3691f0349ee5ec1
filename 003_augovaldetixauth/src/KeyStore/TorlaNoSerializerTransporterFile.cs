/*
 * Supplies the file-system operations that the base transporter calls: existence and write time,
 * whole-file reads and writes, a .bak copy and a .lock file. The lock file is opened with
 * CreateNew and DeleteOnClose. Creating it therefore fails while another stream holds it, and the
 * file disappears when the stream is disposed. LockWait polls before LockAcquire tries, and
 * LockRelease must run to remove the file. Name comes from the base class and is built by
 * ConstructName from the config.
 */
using System;
using System.IO;
using System.Threading;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Keeps the keystore in its file, a backup beside it, and a lock file that one holder at a
    /// time can create.
    /// </summary>
    internal class TorlaNoSerializerTransporterFile : TorlaNoSerializerTransporter
    {
        private FileStream _lock;

        public TorlaNoSerializerTransporterFile(ISerializableStore store) : base(store) { }

        private string LockFileName { get { return Name + ".lock"; } }

        protected override bool Exists
        {
            get { return File.Exists(Name); }
        }

        protected override DateTime LastWriteTimeUtc
        {
            // A missing file reports DateTime.MinValue instead of throwing.
            get { return Exists ? File.GetLastWriteTimeUtc(Name) : DateTime.MinValue; }
        }

        protected override byte[] Read()
        {
            return File.ReadAllBytes(Name);
        }

        protected override void Write(byte[] data)
        {
            // WriteAllBytes replaces the whole file in one call, creating it if it is absent.
            File.WriteAllBytes(Name, data);
        }

        protected override void WriteBackup(byte[] data)
        {
            File.WriteAllBytes(Name + ".bak", data);
        }

        /// <summary>
        /// Waits while another holder has the lock, at most timeoutSeconds.
        /// </summary>
        protected override void LockWait(int timeoutSeconds)
        {
            // For example, with timeoutSeconds 1 the loop checks about ten times at 100 ms
            // intervals and then returns even if the lock file is still there. It never throws;
            // the following LockAcquire decides the outcome.
            DateTime until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (File.Exists(LockFileName) && DateTime.UtcNow < until)
            {
                Thread.Sleep(100);
            }
        }

        protected override bool LockAcquire()
        {
            try
            {
                // The keystore's folder is created first, so a store in a folder that does not
                // exist yet can still take the lock. CreateDirectory does nothing if the folder
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Name));
                // CreateNew throws IOException when the lock file already exists, which becomes
                // false below. DeleteOnClose removes the file when _lock is disposed.
                _lock = new FileStream(LockFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose);
                return true;
            }
            catch (IOException)
            {
                // Only IOException counts as a failed acquire. Other exceptions, such as
                // UnauthorizedAccessException, propagate.
                return false;
            }
        }

        protected override void LockRelease()
        {
            if (_lock != null)
            {
                // Disposing deletes the lock file through DeleteOnClose. Setting the field to null
                // makes a second release do nothing.
                _lock.Dispose();
                _lock = null;
            }
        }

        public override string ConstructName(AldetixConfig config)
        {
            return config.GetFullyQualifiedKeyStoreName();
        }
    }
}
