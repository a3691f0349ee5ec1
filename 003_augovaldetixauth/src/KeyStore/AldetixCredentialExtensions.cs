using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using au.gov.aldetix.auth.CryptoOps;
using au.gov.aldetix.auth.CryptoOps.Exceptions;
using au.gov.aldetix.auth.KeyStore.Exceptions;

using IncorrectPasswordException = au.gov.aldetix.auth.CryptoOps.Exceptions.IncorrectPasswordException;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Collection of extensions that can be included in a credential in a keystore. 
    /// </summary>
    /// <remarks>Currently only previous keys can be added to extensions</remarks>
    internal class AldetixCredentialExtensions
    {
        private static readonly Common.Logging.ILog _log = Common.Logging.LogManager.GetCurrentClassLogger();

        #region xml element and attribute names
        private static string NAMESPACE_URI = "http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore";
        
        private static string EXTENSION_LIST_ELEMENT_NAME = "extensionList";
        private static string PREVIOUS_KEY_ELEMENT_NAME = "previousKey";
        private static string PRIVATE_KEY_ELEMENT_NAME = "protectedPrivateKey";
        private static string PUBLIC_KEY_ELEMENT_NAME = "publicCertificate";
        private static string INTEGRITY_VALUE_ATTRIBUTE_NAME = "integrityValue";
        private static string RETAIN_UNTIL_ATTRIBUTE_NAME = "retainUntil";
        private static string PREVIOUS_KEY_TYPE_ELEMENT_NAME = "previousKeyType";
        #endregion

        private static string DATE_FORMAT_FOR_INTEGRITY_VALUES = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// A retained key from before a renewal: its private key set, certificate, retain-until
        /// time and an HMAC over them keyed with the credential salt.
        /// </summary>
        internal class PreviousKey
        {
            #region constructors

            /// <summary>
            /// Used for newly retired keys and on load; the integrity value is computed here from
            /// the given values, so a loaded entry can be compared with the value stored in the
            /// file.
            /// </summary>
            public PreviousKey(P8 privKey, P7C publicCert, DateTime retainUntil, Byte[] salt)
            {
                _protectedPrivateKeys = new ProtectedPrivateKeySet(privKey);
                _publicCert = publicCert;
                _retainUntil = retainUntil;
                _salt = salt;

                // we need to calculate the integrity value straight away!
                calculateIntegrityValue();
            }

            /// <summary>
            /// Used only by Clone, which carries over the already computed integrity value instead
            /// of recomputing it.
            /// </summary>
            private PreviousKey(ProtectedPrivateKeySet protectedPrivateKeys, P7C publicCert, DateTime retainUntil, Byte[] salt, Byte[] integrityValue)
            {
                _protectedPrivateKeys = protectedPrivateKeys;
                _publicCert = publicCert;
                _retainUntil = retainUntil;
                _salt = salt;
                _integrityValue = integrityValue;
            }
            #endregion

            public PreviousKey Clone()
            {
                // Salt and integrity value are cloned with Array.Clone, so the copy does not share
                // those arrays with this instance.
                return new PreviousKey(_protectedPrivateKeys.Clone(), _publicCert.Clone(), _retainUntil, _salt.Clone() as Byte[], _integrityValue.Clone() as Byte[]);
            }

            public bool IsStale
            {
                // Compares local time with a retain-until time parsed from a string without a
                // zone, so both sides are read as local clock time.
                get { return DateTime.Now > _retainUntil; }
            }

            /// <summary>
            /// The integrity value for this perivous key
            /// </summary>
            public Byte[] IntegrityValue
            {
                get { return _integrityValue; }
            }

            /// <summary>
            /// the public certificate for this previous key
            /// </summary>
            public P7C PublicCertificate
            {
                get { return _publicCert; }
            }

            /// <summary>
            /// The protecteed private key set for this previous key
            /// </summary>
            public ProtectedPrivateKeySet ProtectedPrivateKeys
            {
                get { return _protectedPrivateKeys; }
            }

            /// <summary>
            /// The salt used for this previous key
            /// </summary>
            public Byte[] Salt
            {
                get { return _salt; }
            }

            /// <summary>
            /// The date after which this previous key can be delted from an encyption
            /// </summary>
            public DateTime RetainUntil
            {
                get { return _retainUntil; }
            }

            #region operations
            /// <summary>
            /// Change the password of the protected key material.
            /// </summary>
            /// <param name="oldPassword">The old password.</param>
            /// <param name="newPassword">The new password</param>
            public void ChangePassword(SecureString oldPassword, SecureString newPassword)
            {
                // Ask the protected private key set to change the password of its' 
                // private keys from the old to the new.
                _protectedPrivateKeys.ChangePassword(oldPassword, newPassword, _salt);
            }

            /// <summary>
            /// Test whether the specified password is the current password 
            /// which would allow access to the protected key material.
            /// </summary>
            /// <param name="password">The pasword to test</param>
            /// <returns><b>true</b> if the password can successfully decrypt 
            /// one of the password protected private keys in the current set.
            /// <b>false</b> if not.</returns>
            public bool IsCorrectPassword(SecureString password)
            {
                // Only IncorrectPasswordException maps to false; any other failure while
                // decrypting propagates to the caller.
                try
                {
                    // seeing as all private keys in the protected key set were encrypted with the same password
                    // we can simply check the current one and return the result 
                    SecurePasswordOperations.DecryptPrivateKey(_protectedPrivateKeys.Current.EncryptedPrivateKeyInfo, password);
                    return true;
                }
                catch (IncorrectPasswordException)
                {
                    return false;
                }
            }


            /// <summary>
            /// The private key set is saved before the HMAC is recomputed, because the HMAC reads
            /// the set's Original key.
            /// </summary>
            public void Save()
            {
                // as the protected private key set has a new 
                // set of keys it needs to persist itself, writing out the set to file.
                _protectedPrivateKeys.Save();

                // re-calcualte the integrity value because the private key set has changed,
                // i.e. it will have a new 'current' key and file on disk.
                calculateIntegrityValue();
            }
            #endregion

            /// <summary>
            /// The integrity value is calculated using the original protected private key, the public cert, the retain until date
            /// and the salt 
            /// </summary>
            private void calculateIntegrityValue()
            {
                // The HMAC covers the Original private key rather than Current, so it stays valid
                // across password changes that only add new current keys.
                Byte[] data = null;
                using (MemoryStream ms = new MemoryStream())
                {
                    Util.WriteStreamAsBytes(ms, _protectedPrivateKeys.Original.ByteArray);
                    Util.WriteStreamAsBytes(ms, _publicCert.ByteArray);
                    // The date goes in at whole-second precision in the same invariant format that
                    // is written to retainUntil, so the value recomputed on load matches, e.g.
                    // 2020-01-31T09:05:00.
                    Util.WriteStreamAsBytes(ms, _retainUntil.ToString(DATE_FORMAT_FOR_INTEGRITY_VALUES, CultureInfo.InvariantCulture));
                    data = ms.ToArray();
                }
                _integrityValue = Util.GenerateHMac(data, _salt);
            }

            // the set of protected private keys the current and all previous.
            private ProtectedPrivateKeySet _protectedPrivateKeys;
            // the public certificate
            private P7C _publicCert;
            // the date until which the previous key "must" be retained
            private DateTime _retainUntil;
            // the salt used to created a keyed hashing algorithm
            private Byte[] _salt;
            // the calculated value for the contents of this  (not including the credential id) it uses the private key encoded /public certificate / retainUntil and the salt
            private Byte[] _integrityValue;
        }

        #region constructors
        /// <summary>
        /// Parses an extensionList element, verifying each previous key's HMAC with the credential
        /// salt; a null element yields an empty list ready to be written to.
        /// </summary>
        public AldetixCredentialExtensions(XmlElement element, Byte[] salt)
        {
            _element = element;
            _salt = salt;

            // if extensions is null we need to create an element in the element to allow saving of the extensions
            XmlDocument doc;
            // With no element, a fresh extensionList is created so that ConvertToXmlElement has an
            // owner document to build into.
            if (element == null)
            {
                doc = new XmlDocument();
                _element = doc.CreateElement(EXTENSION_LIST_ELEMENT_NAME, NAMESPACE_URI);
            }
            else // if the element isn't null check it has child nodes                 
                if (!element.HasChildNodes)
                {
                    // there are not extensions  - don't do anything further
                    // the _extenstions element will remain intact awaiting adding of further extensions later
                    return;
                }

            // This should be a clone of the _extensions element tree and we break the tree 
            // apart and create our own dictionaries etc the cloned _extensions 
            // will always be serializable on its' own.
            XmlElement extensionList = _element.CloneNode(true) as XmlElement;
            // Name is the qualified name, so a prefixed extensionList element fails this check and
            // raises KeyStoreInvalidException.
            if (extensionList.Name.Equals(EXTENSION_LIST_ELEMENT_NAME))        // element name should always be 'exentesionList'
            {
                // This node list is live, so removing previousKey elements later shrinks it; the
                // removal loop relies on that.
                XmlNodeList prevKeyElems = extensionList.GetElementsByTagName(PREVIOUS_KEY_ELEMENT_NAME, NAMESPACE_URI);
                for (int i = 0; i < prevKeyElems.Count; i++)
                {
                    XmlElement prevKeyElem = (XmlElement)prevKeyElems.Item(i);

                    //  -- protectedPrivateKey element
                    Byte[] pkpkEncoded = Util.Base64Decode(System.Text.Encoding.ASCII.GetBytes(getValueOfExpectedElement(prevKeyElem, PRIVATE_KEY_ELEMENT_NAME)));

                    //  -- publicCertificate element
                    Byte[] pubCertEncoded = Util.Base64Decode(System.Text.Encoding.ASCII.GetBytes(getValueOfExpectedElement(prevKeyElem, PUBLIC_KEY_ELEMENT_NAME)));

                    //  -- integrityValue attribute
                    Byte[] expectedIntegrityValue = Util.Base64Decode(System.Text.Encoding.ASCII.GetBytes(getValueOfExpectedAttribute(prevKeyElem, INTEGRITY_VALUE_ATTRIBUTE_NAME)));

                    //  -- retainUntil attribute
                    string retainUntil = getValueOfExpectedAttribute(prevKeyElem, RETAIN_UNTIL_ATTRIBUTE_NAME);
                    DateTime retainUntilDt;
                    try
                    {


                        // The value is written without a zone, so it is parsed as local time; a
                        // value that cannot be parsed makes the whole key store invalid.
                        retainUntilDt = DateTime.Parse(retainUntil, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException e)
                    {

                        throw new KeyStoreInvalidException("The retainUntil date of '" + retainUntil + "' in a PreviousKey is invalid", e);

                    }



                    PreviousKey pk = new PreviousKey(new P8(pkpkEncoded), new P7C(pubCertEncoded), retainUntilDt, _salt);
                    // A stale key is dropped without an integrity check and the whole extension
                    // set is flagged stale, so the caller knows the file changed on load and needs
                    // rewriting.
                    if (pk.IsStale)
                    {
                        _isStale = true;
                    }
                    else if (Util.EqualsByteArray(pk.IntegrityValue, expectedIntegrityValue))
                    {

                        AddPreviousKey(pk);
                    }
                    else
                    {
                        // A non-stale entry whose stored HMAC differs from the recomputed one
                        // rejects the whole key store.
                        throw new KeyStoreInvalidException("Calculated Integrity value for this previous key does not exist, keystore is invalid");
                    }

                }

                // remove the previous key elements from this
                XmlNodeList previousKeyTypeNodeList = extensionList.GetElementsByTagName(PREVIOUS_KEY_TYPE_ELEMENT_NAME, NAMESPACE_URI);
                // Only a single previousKeyType element is stripped; with none or several, the
                // clone keeps the previousKey elements as they are.
                if (previousKeyTypeNodeList != null && previousKeyTypeNodeList.Count == 1)
                {

                    // this element is only for containing previous keys, if it is left empty it will be meaningless
                    // and cause an error when the keystore is validated against the schema.
                    // so, remove it from the cloned copy of _extensions               
                    XmlElement previousKeyTypeElement = (XmlElement)previousKeyTypeNodeList.Item(0);
                    // Each RemoveChild shrinks the live list, so the first item is removed until
                    // none remain; this assumes every previousKey sits directly under this
                    // element.
                    while (prevKeyElems.Count > 0)
                        previousKeyTypeElement.RemoveChild(prevKeyElems.Item(0));

                    // if there is no longer any child nodes of this element remove it from the whole set of extensions                      
                    if (!previousKeyTypeElement.HasChildNodes)               
                        extensionList.RemoveChild(previousKeyTypeElement);
                    
                }

                // From here on the element holds only extensions other than previous keys;
                // previous keys are written back from the dictionary.
                _element = extensionList;

            }
            else
            {



                throw new KeyStoreInvalidException(
                   "Credential Extensions contains an unrecognised element, cannot parse this, it can only contain one element, named: " + EXTENSION_LIST_ELEMENT_NAME);

            }

        }




        /// <summary>
        /// The lookup searches all descendants, not only direct children; when there are duplicates
        /// the first one in document order is used.
        /// </summary>
        private static string getValueOfExpectedElement(XmlElement e, string elementName)
        {
            XmlNodeList nodeList = e.GetElementsByTagName(elementName, NAMESPACE_URI);

            if (nodeList.Count == 0)
            {

                throw new KeyStoreInvalidException("Couldn't find an expected element", null);
            }

            if (nodeList.Count > 1)
            {
                _log.Error(CultureInfo.CurrentCulture, m => m("Found multiple {0} elements, where there should only be one. Using the first one in the list", elementName));
            }

            XmlElement xe = (XmlElement)nodeList.Item(0);
            return xe.InnerText;
        }

        private static string getValueOfExpectedAttribute(XmlElement e, string attributeName)
        {

            // The attribute must be namespace-qualified; an unqualified attribute and an empty
            // value both read as missing here.
            string val = e.GetAttribute(attributeName, NAMESPACE_URI);
            if (val.Length == 0)
            {

                throw new KeyStoreLoadException("Could not find an expected PreviousKey attribute '" + attributeName + "' (namespace may be invalid).", null);
            }



            return val;

        }

        private AldetixCredentialExtensions(XmlElement element, Byte[] salt, Dictionary<string, PreviousKey> previousKeys)
        {
            _element = element;
            _salt = salt;
            _previousKeys = previousKeys;
        }
        #endregion

        #region properties
        public Dictionary<string, PreviousKey> PreviousKeys
        {
            get { return _previousKeys; }
        }


        public bool IsStale
        {
            get { return _isStale; }
        }


        public Byte[] Salt
        {
            get { return _salt; }
        }

        /// <summary>
        /// The dictionary key is an HMAC of the raw certificate bytes keyed with the salt, turned
        /// into a string, so the same certificate under another salt gives another key.
        /// </summary>
        public static string CalculateIndexKey(X509Certificate2 keymaterial, Byte[] salt)
        {
            Byte[] indexObj = Util.GenerateHMac(keymaterial.GetRawCertData(), salt);
            return Util.Utf8ByteArrayToString(indexObj);
        }

        /// <summary>
        /// Returns a cloned independent copy of extensions.
        /// </summary>
        /// <returns></returns>
        public AldetixCredentialExtensions Clone()
        {

            Dictionary<string, PreviousKey> clonedPreviousKeys = new Dictionary<string, PreviousKey>(_previousKeys.Count);
            foreach (PreviousKey pk in _previousKeys.Values)
            {

                // Keys are recomputed from each certificate with this instance's salt, so the
                // clone indexes entries the same way the original does.
                clonedPreviousKeys.Add(GenerateIndexKey(pk.PublicCertificate.CertificateCollection[0]), pk.Clone());
            }

            return new AldetixCredentialExtensions(
                _element == null ? null : _element.Clone() as XmlElement,
                _salt == null ? null : _salt.Clone() as Byte[],
                clonedPreviousKeys
                );

        }


        #endregion

        #region operations


        /// <summary>
        /// Serslializes extensions to an Xml element with the default namespace applied.
        /// </summary>
        /// <returns></returns>
        public XmlElement ConvertToXmlElement()
        {
            // Previous keys are written from the dictionary alone, so a previousKeyType written by
            // an earlier call is taken out first.
            XmlNodeList written = _element.GetElementsByTagName(PREVIOUS_KEY_TYPE_ELEMENT_NAME, NAMESPACE_URI);
            while (written.Count > 0)
                written.Item(0).ParentNode.RemoveChild(written.Item(0));

            // With no previous keys, any other extensions are returned unchanged; null is returned
            // when there is nothing to write at all.
            if (_previousKeys.Count == 0)
            {
                if (_element != null && _element.HasChildNodes)
                {
                    return _element;
                }

                return null;
            } 
            
            // New nodes must come from the element's own document so they can be appended to it.
            XmlElement previousKeyTypeEl = _element.OwnerDocument.CreateElement(PREVIOUS_KEY_TYPE_ELEMENT_NAME, NAMESPACE_URI);
            foreach (PreviousKey pk in _previousKeys.Values)
            {

                // convert these to base 64
                string encodedIntegrityValue = System.Text.Encoding.ASCII.GetString(Util.Base64Encode(pk.IntegrityValue));
                string privateKeyEncoded = System.Text.Encoding.ASCII.GetString(Util.Base64Encode(pk.ProtectedPrivateKeys.Original.ByteArray));
                string publicCertEncoded = System.Text.Encoding.ASCII.GetString(Util.Base64Encode(pk.PublicCertificate.ByteArray));


                XmlElement previousKeyEl = _element.OwnerDocument.CreateElement(PREVIOUS_KEY_ELEMENT_NAME, NAMESPACE_URI);

                // The order of attributes and children is what the schema check and the loading
                // code expect; the private key written is Original, matching what the HMAC covers.
                previousKeyEl.SetAttribute(INTEGRITY_VALUE_ATTRIBUTE_NAME, NAMESPACE_URI, encodedIntegrityValue);
                previousKeyEl.SetAttribute(RETAIN_UNTIL_ATTRIBUTE_NAME, NAMESPACE_URI, pk.RetainUntil.ToString(DATE_FORMAT_FOR_INTEGRITY_VALUES, CultureInfo.InvariantCulture));

                XmlElement privateKeyEl = _element.OwnerDocument.CreateElement(PRIVATE_KEY_ELEMENT_NAME, NAMESPACE_URI);
                privateKeyEl.InnerText = privateKeyEncoded;

                XmlElement publicCertificateEl = _element.OwnerDocument.CreateElement(PUBLIC_KEY_ELEMENT_NAME, NAMESPACE_URI);
                publicCertificateEl.InnerText = publicCertEncoded;

                previousKeyEl.AppendChild(publicCertificateEl);
                previousKeyEl.AppendChild(privateKeyEl);

                previousKeyTypeEl.AppendChild(previousKeyEl);
            }

            // The element is changed in place; the previousKeyType removed above is replaced.
            _element.AppendChild(previousKeyTypeEl);
            return _element;
        }

        /// <summary>
        /// Adds a previous key, removeUntil is computed to be 'minutesToRetain' from the current date/time.
        /// </summary>
        /// <param name="privKey"></param>
        /// <param name="publicCert"></param>
        /// <param name="minutesToRetain"></param>
        public void AddPreviousKey(P8 privKey, P7C publicCert, int minutesToRetain)
        {
            // Retention is counted from now in local time; the integrity value is computed
            // straight away with the credential salt.
            PreviousKey pk = new PreviousKey(privKey, publicCert, DateTime.Now.AddMinutes(minutesToRetain), _salt);

            string indexkey = GenerateIndexKey(publicCert.CertificateCollection[0]);
            // Assigning by index replaces an existing entry for the same certificate instead of
            // throwing on a duplicate.
            _previousKeys[indexkey] = pk;                      
        }


        private void AddPreviousKey(PreviousKey pk)
        {
            string indexKey = GenerateIndexKey(pk.PublicCertificate.CertificateCollection[0]);
            _previousKeys[indexKey] = pk;
        }


        // public access but only by the Store
        public PreviousKey Find(X509Certificate2 publicCert)
        {
            string indexKey = GenerateIndexKey(publicCert);
            if (!_previousKeys.ContainsKey(indexKey))
            {

                return null;
            }

            return _previousKeys[indexKey];
        }



        /// <summary>
        /// Change the password of the protected key material.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password</param>
        public void ChangePassword(SecureString oldPassword, SecureString newPassword)
        {

            foreach (var pk in _previousKeys.Values)
            {
                // Ask the protected private key set to change the password of its' 
                // private keys from the old to the new.
                pk.ChangePassword(oldPassword, newPassword);
            }

        }

        /// <summary>
        /// Test whether the specified password is the current password 
        /// which would allow access to the protected key material.
        /// </summary>
        /// <param name="password">The pasword to test</param>
        /// <returns><b>true</b> if the password can successfully decrypt 
        /// one of the password protected private keys in the current set.
        /// <b>false</b> if not.</returns>
        public bool IsCorrectPassword(SecureString password)
        {

            // All previous keys must accept the password; with no previous keys the result is
            // true.
            foreach (var pk in _previousKeys.Values)
            {
                if (!pk.IsCorrectPassword(password))
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Each key recomputes its HMAC after saving, so the values written next reflect the new
        /// key sets.
        /// </summary>
        public void Save()
        {
            // don't do anything if there are no previous keys.
            if (_previousKeys.Count == 0)
                return;

            foreach (var pk in _previousKeys.Values)
            {

                // ask each to save 
                pk.Save();
            }
        }

        #endregion

        #region private operations
        /// <summary>
        /// Index a stored encryption using the public certificate with the intention that it allows a fast scan O(n), could be better at 0(0)
        /// </summary>
        /// <returns>Returns the hash of the public certificate</returns>
        private string GenerateIndexKey(X509Certificate2 publicCert)
        {

            return CalculateIndexKey(publicCert, _salt);

        }



        #endregion


        #region private attributes
        Dictionary<string, PreviousKey> _previousKeys = new Dictionary<string, PreviousKey>();
        XmlElement _element;                          // the xml of the extensions on load.
        Byte[] _salt;
        bool _isStale = false;

        #endregion

    }
}
