namespace au.gov.aldetix.auth.KeyStore
{
    using System;
    using System.IO;

    /// <summary>
    /// Container class for defaults configuration of <see cref="TorlaNo"/>.
    /// </summary>
    internal static class AldetixDefaults
    {
        /// <summary>
        /// Program wide defaults.
        /// </summary>
        internal static class Def
        {
            /// <summary>
            /// AUSkey folder under the application data folder of the current user.
            /// </summary>
            private static string _UserAppDataFolder;

            /// <summary>
            /// Previous KeyStore retention time on disk. 
            /// </summary>
            private static int _previousKeyRetentionMinutes;

            /// <summary>
            /// Gets the AUSkey folder under the application data folder of the current user.
            /// </summary>
            /// 
            /// <value>
            /// The AUSkey folder under the application data folder of the current user.
            /// </value>
            public static string UserAppDataFolder
            {
                get
                {
                    return _UserAppDataFolder;
                }
            }

            public static int PreviousKeyRetentionMinutes 
            {
                get
                {
                    return _previousKeyRetentionMinutes;
                }
            }

            /// <summary>
            /// Runs once per AppDomain on first use of Def, so later changes to APPDATA within the
            /// process are not seen.
            /// </summary>
            static Def()
            {             
                // If APPDATA is unset this is null, and concatenation treats it as empty, leaving
                // just the separator and "AUSkey".
                string appdataFolderName = Environment.GetEnvironmentVariable("APPDATA");
                char pathseparator = Path.DirectorySeparatorChar;
                _UserAppDataFolder = appdataFolderName + pathseparator + "AUSkey";

                // 60 minutes × 24 hours × 10 days = 14400 minutes, which is 10 days.
                _previousKeyRetentionMinutes = 60 * 24 * 10;
            }
        }

        /// <summary>
        /// Configuration related defaults.
        /// </summary>
        internal static class Cfg
        {
            /// <summary>
            /// Path of the preferences file.
            /// </summary>
            private const string _PreferencesFile = "Preferences.xml";

            #region KeyStoreConfig related

            #region Root

            #region KeyStoreProfile related

            #region KeyStoreProfile

            /// <summary>
            /// "id" of the current profile.
            /// </summary>
            private const string _Id = "default";

            /// <summary>
            /// Expiration period of the private keys in the Key Store.
            /// </summary>
            private const int _ExpireTimeMonths = 14;

            /// <summary>
            /// Expiration period of the private keys in the Key Store.
            /// </summary>
            private const int _ExpireTimeDays = 0;

            /// <summary>
            /// Last requested DN (distinguished name) in the current profile.
            /// </summary>
            private const string _LastUsedCredential = "";

            #endregion KeyStoreProfile

            #region KeyStoreConfig -> KeystoreLocation

            /// <summary>
            /// Name of the Key Store file.
            /// </summary>
            private const string _Source_Name = "KeyStore.xml";

            #endregion KeyStoreConfig -> KeystoreLocation

            #region KeyStoreConfig -> AldetixRequester

            /// <summary>
            /// Previous website to send requests to RA (registration authority).
            /// </summary>
            private const string _AldetixRequester_SendEndpointOldValue = "https://auskey.aldetix.gov.au/services/renew.aspx?pid=71";

            /// <summary>
            /// Website to send requests to RA (registration authority).
            /// </summary>
            private const string _AldetixRequester_SendEndpoint = "https://www.auskey.aldetix.gov.au/services/renew.aspx?pid=71";

            /// <summary>
            /// Website to receive response from RA.
            /// </summary>
            private const string _AldetixRequester_ReceiveEndpoint = "https://www.auskey.aldetix.gov.au/services/renew.aspx?pid=71";

            /// <summary>
            /// WebRequest timeout in seconds.
            /// </summary>
            private const int _AldetixRequester_TimeoutSeconds = 60;

            #endregion KeyStoreConfig -> AldetixRequester

            #region KeyStoreConfig -> PortableMediaDevice

            /// <summary>
            /// Same as the PortableMediaDevice constructor default.
            /// </summary>
            private const bool _UsePortableMediaDevices = false;

            /// <summary>
            /// Uses forward slashes regardless of Path.DirectorySeparatorChar.
            /// </summary>
            private const string _MobileAppData = "/AUSkey/KeyStore.xml";

            #endregion KeyStoreConfig -> PortableMediaDevice

            #endregion KeyStoreProfile related

            #endregion Root

            #endregion KeyStoreConfig related

            /// <summary>
            /// Gets the filename of the preferences file.
            /// </summary>
            /// 
            /// <value>
            /// The filename of the preferences file.
            /// </value>
            public static string PreferencesFile
            {
                get
                {
                    // Holds the name only, with no folder.
                    return _PreferencesFile;
                }
            }

            /// <summary>
            /// Gets the short name referred to the Key Store to load.
            /// </summary>
            /// 
            /// <value>
            /// Short name referred to Key Store to load.
            /// </value>
            public static string Id
            {
                get
                {
                    return _Id;
                }
            }

            /// <summary>
            /// Gets the expiration period (in months) of the private key in the Key Store.
            /// </summary>
            /// 
            /// <value>
            /// Expiration period of the private key in months.
            /// </value>
            public static int ExpireTimeMonths
            {
                get
                {
                    // Same 14 months and 0 days as AldetixProfile's constructor and DefaultValue
                    // attributes. XmlSerializer leaves out attributes equal to DefaultValue, and
                    // reading a file leaves the constructor value in place, so all three should
                    // change together.
                    return _ExpireTimeMonths;
                }
            }

            /// <summary>
            /// Gets the expiration period (in days) of the private key in the Key Store.
            /// </summary>
            /// 
            /// <value>
            /// Expiration period of the private key in days.
            /// </value>
            public static int ExpireTimeDays
            {
                get
                {
                    return _ExpireTimeDays;
                }
            }

            /// <summary>
            /// Gets the last requested DN (distinguished name).
            /// </summary>
            /// 
            /// <value>
            /// Last requested DN (distinguished name).
            /// </value>
            public static string LastUsedCredential
            {
                get
                {
                    return _LastUsedCredential;
                }
            }

            /// <summary>
            /// Gets the name of the Key Store file.
            /// </summary>
            /// 
            /// <value>
            /// Name of the Key Store file.
            /// </value>
            public static string Source_Name
            {
                get
                {
                    // Holds the file name only, with no folder.
                    return _Source_Name;
                }
            }

            /// <summary>
            /// Gets the previous website to send requests to RA (registration authority).
            /// </summary>
            /// 
            /// <value>
            /// Previous website to send requests to RA (registration authority).
            /// </value>
            public static string AldetixRequester_SendEndpointOldValue 
            {
                get 
                {
                    return _AldetixRequester_SendEndpointOldValue;
                }
            }

            /// <summary>
            /// Gets the website to send requests to RA (registration authority).
            /// </summary>
            /// 
            /// <value>
            /// Website to send requests to RA (registration authority).
            /// </value>
            public static string AldetixRequester_SendEndpoint
            {
                get
                {
                    return _AldetixRequester_SendEndpoint;
                }
            }

            /// <summary>
            /// Gets the website to receive response from RA.
            /// </summary>
            /// 
            /// <value>
            /// Website to receive response from RA.
            /// </value>
            public static string AldetixRequester_ReceiveEndpoint
            {
                get
                {
                    // Currently the same address as the send endpoint; the separate constant lets
                    // the two differ.
                    return _AldetixRequester_ReceiveEndpoint;
                }
            }

            /// <summary>
            /// Gets the WebRequest timeout in seconds.
            /// </summary>
            /// 
            /// <value>
            /// WebRequest timeout in seconds.
            /// </value>
            public static int AldetixRequester_TimeoutSeconds
            {
                get
                {
                    // Matches AldetixRequester's 60-second constructor value and DefaultValue;
                    // keep them in step for the same serializer reason as the expiry period.
                    return _AldetixRequester_TimeoutSeconds;
                }
            }

            /// <summary>
            /// Gets a value indicating whether to use portable media devices.
            /// </summary>
            /// 
            /// <value>
            /// <c>true</c> to use portable media devices; otherwise, <c>false</c>.
            /// </value>
            public static bool UsePortableMediaDevices
            {
                get
                {
                    // Matches PortableMediaDevice's constructor value and DefaultValue of false.
                    return _UsePortableMediaDevices;
                }
            }
            
            /// <summary>
            /// Gets the path to the keystore file under local storage paths.
            /// </summary>
            /// 
            /// <value>
            /// Path to the keystore file under local storage folders.
            /// </value>
            public static string MobileAppData
            {
                get
                {
                    return _MobileAppData;
                }
            }
        }
    }
}
