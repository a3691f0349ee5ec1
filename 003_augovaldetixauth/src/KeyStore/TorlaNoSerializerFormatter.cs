using System.Collections.Generic;
using System.IO;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Turns the store's credentials into the bytes of its file and back.
    /// </summary>
    internal abstract class TorlaNoSerializerFormatter
    {
        private readonly ISerializableStoreExt _store;

        protected TorlaNoSerializerFormatter(ISerializableStoreExt store)
        {
            _store = store;
        }

        protected ISerializableStoreExt Store
        {
            get { return _store; }
        }

        /// <summary>
        /// Reads the credentials into the store.
        /// </summary>
        /// <returns>whether the store has to be written back</returns>
        protected abstract bool Read(Stream stream);

        protected abstract void Write(Stream stream, Dictionary<string, AldetixCredentialImpl>.ValueCollection aldetixCredentials);

        internal bool ReadStore(byte[] buffer)
        {
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                return Read(stream);
            }
        }

        internal byte[] WriteStore(Dictionary<string, AldetixCredentialImpl>.ValueCollection aldetixCredentials)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Write(stream, aldetixCredentials);
                return stream.ToArray();
            }
        }
    }
}
