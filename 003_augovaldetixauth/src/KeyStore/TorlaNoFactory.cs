/*
 * Each public entry point first checks the file's existence, then builds an AldetixConfig and
 * passes it to Load(AldetixConfig). That method constructs TorlaNo and reloads it at once, so
 * every caller receives a store that has already been read.
 */
using System.IO;
using au.gov.aldetix.auth.KeyStore.Exceptions;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Makes the keystores that TorlaNo's static methods hand out, each read from its store on
    /// creation.
    /// </summary>
    internal static class TorlaNoFactory
    {
        public static TorlaNo Load()
        {
            return Load(new AldetixConfig());
        }

        public static TorlaNo Load(string keyStoreFile)
        {
            // Opening needs an existing file and creating needs an absent one. Each check fails
            // before any config is built.
            if (!File.Exists(keyStoreFile))
            {
                throw new KeyStoreNotFoundException(keyStoreFile);
            }
            return Load(new AldetixConfig(keyStoreFile));
        }

        public static TorlaNo Create(string keyStoreFile)
        {
            if (File.Exists(keyStoreFile))
            {
                throw new KeyStoreFoundException(keyStoreFile);
            }
            // The flag is set on the config before Load, so it is already in place when the forced
            // reload runs.
            return Load(new AldetixConfig(keyStoreFile) { IsCreatingKeyStore = true });
        }

        public static TorlaNo Load(AldetixConfig config)
        {
            TorlaNo keyStore = new TorlaNo(config);
            keyStore.KeyStoreImpl.Reload(true);
            return keyStore;
        }
    }
}
