/*
 * Reads version strings for the library code and for two XML schemas embedded as resources, and
 * exposes them alongside a fixed specification version. The constructor fills the fields, first
 * from the code's version attribute and then from a scan of the resources, and throws if any of
 * the three is still unknown, so a built instance always has real values for them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Schema;
using au.gov.aldetix.auth.Attribute;
using au.gov.aldetix.auth.Cfg;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using au.gov.aldetix.auth.KeyStore.Generated;
using Common.Logging;

namespace au.gov.aldetix.auth.KeyStore
{
    public class AldetixVersion
    {
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Every version field starts at this marker, and the constructor compares against it to
        /// tell whether a value was found.
        /// </summary>
        private const string _unknown = "?";

        protected static string Seperator
        {
            get { return "; "; }
        }

        /// <summary>
        /// Opens the named resource stream, parses it as an XSD, and returns the version attribute
        /// from the schema root; the using block closes the stream.
        /// </summary>
        private static string GetVersionInfo(Assembly a, string xsd)
        {
            using (Stream sr = a.GetManifestResourceStream(xsd))
            {
                XmlSchema schema = XmlSchema.Read(sr, null);
                return schema.Version;
            }
        }

        private string _vcode = _unknown;
        private string _vkeystore = _unknown;
        private string _vconfig = _unknown;
        /// <summary>
        /// A fixed literal, not read from any resource and never checked by the constructor.
        /// </summary>
        private string _vspecification = "1.16";

        /// <summary>
        /// Matches names by substring, so if two resources match, the later one's version wins;
        /// current keeps the name being read so the error message can name it.
        /// </summary>
        private void GetVersionInfoForXSDs()
        {
            string current = _unknown;
            try
            {
                Assembly a = Assembly.GetAssembly(typeof(AldetixPreferences));
                string[] resourceNames = a.GetManifestResourceNames();

                foreach (string name in resourceNames)
                {
                    current = name;
                    if (name.Contains("KeyStoreConfig.xsd"))
                    {
                        _vconfig = GetVersionInfo(a, name);
                    }
                    else
                        if (name.Contains("SBRCredentialStore.xsd"))
                    {
                        _vkeystore = GetVersionInfo(a, name);
                    }
                }
            }
            catch (Exception e)
            {
                string msg = "AldetixVersion failed to load " + current;
                _log.Error(msg, e);
                throw new InternalCodeException(msg, e);
            }           
        }

        internal AldetixVersion()
        {           
            _vcode = VersionOfKeyStoreAttributeAssembly.Value();
            GetVersionInfoForXSDs();

            // Checks run in the order code, preferences, keystore, so only the first missing
            // version is reported.
            string msg = "AldetixVersion is unabled to determine version number for ";

            if (_vcode == _unknown)
            {
                throw new InternalCodeException(msg + "code. ");
            }

            if (_vconfig == _unknown)
            {
                throw new InternalCodeException(msg + "preferences. ");
            }

            if (_vkeystore == _unknown)
            {
                throw new InternalCodeException(msg + "keystore. ");
            }
        }

        public String Code
        {
            get
            {
                return _vcode;
            }
        }

        public String KeyStore
        {
            get
            {
                return _vkeystore;
            }
        }

        public String Config
        {
            get
            {
                return _vconfig;
            }
        }

        public String Specification
        {
            get
            {
                return _vspecification;
            }
        }
        
        public override string ToString()
        {
            // Each part is followed by the separator, the last one included, e.g. "Code=x;
            // KeyStore=y; Config=z; Specification=1.16; ".
            return "Code=" + this.Code + Seperator + "KeyStore=" + this.KeyStore + Seperator + "Config=" + this.Config + Seperator + "Specification=" + this.Specification + Seperator;
        }
    }

}
