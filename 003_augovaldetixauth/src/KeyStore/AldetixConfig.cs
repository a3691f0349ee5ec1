using System.IO;
using System.Linq;
using System.Xml.Serialization;
using au.gov.aldetix.auth.Cfg;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// The keystore configuration: the profile in use from the preferences file in the user's
    /// AUSkey folder, with the defaults of <see cref="AldetixDefaults.Cfg"/> where it has none.
    /// </summary>
    public class AldetixConfig
    {
        private readonly AldetixPreferences _preferences;
        private readonly AldetixProfile _current;

        /// <summary>
        /// Reads the preferences file, or starts from the defaults when there is none.
        /// </summary>
        public AldetixConfig()
        {
            if (File.Exists(PreferencesFileName))
            {
                using (FileStream stream = File.OpenRead(PreferencesFileName))
                {
                    _preferences = (AldetixPreferences)new XmlSerializer(typeof(AldetixPreferences)).Deserialize(stream);
                }
            }
            else
            {
                _preferences = new AldetixPreferences { Default = AldetixDefaults.Cfg.Id };
            }

            AldetixProfile[] profiles = _preferences.AldetixProfile ?? new AldetixProfile[0];
            _current = profiles.FirstOrDefault(p => p.id == _preferences.Default) ?? profiles.FirstOrDefault();
            if (_current == null)
            {
                _current = new AldetixProfile { id = AldetixDefaults.Cfg.Id, lastUsedCredential = AldetixDefaults.Cfg.LastUsedCredential };
                _preferences.AldetixProfile = profiles.Concat(new[] { _current }).ToArray();
            }
            _current.id = _current.id ?? AldetixDefaults.Cfg.Id;
            _current.KeystoreLocation = _current.KeystoreLocation ?? new KeystoreLocation { source = Path.Combine(AldetixDefaults.Def.UserAppDataFolder, AldetixDefaults.Cfg.Source_Name) };
            _current.AldetixSerializer = _current.AldetixSerializer ?? new AldetixSerializer();
            _current.AldetixSerializer.Transporter = _current.AldetixSerializer.Transporter ?? new Transporter();
            _current.AldetixSerializer.Formatter = _current.AldetixSerializer.Formatter ?? new Formatter();
            _current.AldetixRequester = _current.AldetixRequester ?? new Cfg.AldetixRequester { sendEndpoint = AldetixDefaults.Cfg.AldetixRequester_SendEndpoint, timeoutSeconds = AldetixDefaults.Cfg.AldetixRequester_TimeoutSeconds };
            InitKeyStoreRenewalMode = RenewalMode.Synchronous;
        }

        /// <summary>
        /// The configuration of the preferences file, pointed at the given keystore file.
        /// </summary>
        public AldetixConfig(string keyStoreFile) : this()
        {
            _current.KeystoreLocation.source = keyStoreFile;
        }

        private static string PreferencesFileName
        {
            get { return Path.Combine(AldetixDefaults.Def.UserAppDataFolder, AldetixDefaults.Cfg.PreferencesFile); }
        }

        /// <summary>
        /// The profile in use.
        /// </summary>
        public AldetixProfile Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Whether the keystore is being created, so that there is nothing to read on first load.
        /// </summary>
        public bool IsCreatingKeyStore { get; set; }

        /// <summary>
        /// The renewal mode a keystore made with this configuration starts in.
        /// </summary>
        public RenewalMode InitKeyStoreRenewalMode { get; set; }

        /// <summary>
        /// How long a previous key is kept after a renewal.
        /// </summary>
        public int PreviousKeyRetentionMinutes
        {
            get { return AldetixDefaults.Def.PreviousKeyRetentionMinutes; }
        }

        public string GetFullyQualifiedKeyStoreName()
        {
            return Path.GetFullPath(_current.KeystoreLocation.source);
        }

        /// <summary>
        /// Writes the preferences, with the profile in use, to the preferences file.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(AldetixDefaults.Def.UserAppDataFolder);
            using (FileStream stream = File.Create(PreferencesFileName))
            {
                new XmlSerializer(typeof(AldetixPreferences)).Serialize(stream, _preferences);
            }
        }
    }
}
