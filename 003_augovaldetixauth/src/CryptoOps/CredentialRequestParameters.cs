/*
 * Holds the state of one credential request as it moves from a PKCS#10 request to an issued
 * certificate. The first constructor takes the request, the password-protected private key and its
 * salt. SetResponseData later fills in the certificate and its details from the server reply, and
 * the second constructor builds a completed set directly. GenerateSendData builds the XML body
 * that carries a CMS payload to the server. Only SetResponseData and Reset change fields after
 * construction, so a Clone taken earlier keeps the earlier values.
 */
using System;
using System.Text;
using Org.BouncyCastle.Pkcs;

namespace au.gov.aldetix.auth.CryptoOps {
    /// <summary>
    /// This is an Parameter 'struct' for a credential request operation.
    /// </summary>
    internal class CredentialRequestParameters {
        #region [ PRIVATE FIELDS ]

        private Pkcs10CertificationRequest _certRequest;
        private P7C _p7cSignedData;
        private P8 _protectedPrivateKey;
        /// <summary>
        /// Never changed after construction; Clone copies the array, so a copy and its original
        /// never share it.
        /// </summary>
        private byte[] _salt;
        private string _legalName;
        private DateTime _notBefore;
        private DateTime _notAfter;
        private string _serialNumber;
        private byte[] _sha1fingerprint;
        /// <summary>
        /// Set only through the second public constructor or Clone; SetResponseData leaves it alone
        /// and Reset clears it.
        /// </summary>
        private byte[] _integrityValue;
        private DateTime _creationDate;

        #endregion [ PRIVATE FIELDS ]

        #region [ CONSTRUCTORS ]

        /// <summary>
        /// Only the PKCS 10 certification request, the protected private key and the salt are provided at construction.
        /// </summary>
        public CredentialRequestParameters(Pkcs10CertificationRequest certRequest, P8 protectedPrivateKey, byte[] salt) {
            _certRequest = certRequest;
            _protectedPrivateKey = protectedPrivateKey;
            _salt = salt;
        }

        /// <summary>
        /// Builds a completed set with no certification request, so Pkcs10CertRequest returns null
        /// for it.
        /// </summary>
        public CredentialRequestParameters(P7C p7cSignedData, P8 protectedPrivateKey, byte[] salt, DateTime notBefore, DateTime notAfter, string legalName, string serialNumber, byte[] sha1fingerprint, byte[] integrityValue, DateTime creationDate) {
            _p7cSignedData = p7cSignedData;
            _protectedPrivateKey = protectedPrivateKey;
            _salt = salt;
            _notBefore = notBefore;
            _notAfter = notAfter;
            _legalName = legalName;
            _serialNumber = serialNumber;
            _sha1fingerprint = sha1fingerprint;
            _integrityValue = integrityValue;
            _creationDate = creationDate;
        }

        /// <summary>
        /// Note: It is a private constructor.  It is used in the 'Clone()' function.
        /// </summary>
        private CredentialRequestParameters(Pkcs10CertificationRequest certRequest, P7C p7cSignedData, P8 protectedPrivateKey, byte[] salt, DateTime notBefore, DateTime notAfter, string legalName, string serialNumber, byte[] sha1fingerprint, byte[] integrityValue, DateTime creationDate) {
            _certRequest = certRequest;
            _p7cSignedData = p7cSignedData;
            _protectedPrivateKey = protectedPrivateKey;
            _salt = salt;
            _notBefore = notBefore;
            _notAfter = notAfter;
            _legalName = legalName;
            _serialNumber = serialNumber;
            _sha1fingerprint = sha1fingerprint;
            _integrityValue = integrityValue;
            _creationDate = creationDate;
        }

        #endregion [ CONSTRUCTORS ]

        #region [ PROPERTIES ]

        public Pkcs10CertificationRequest Pkcs10CertRequest { get { return _certRequest; } }

        public P8 ProtectedPrivateKey { get { return _protectedPrivateKey; } }

        public P7C PublicCertificate { get { return _p7cSignedData; } }

        public byte[] Salt { get { return _salt; } }

        public string LegalName { get { return _legalName; } }

        public DateTime NotBefore { get { return _notBefore; } }

        public DateTime NotAfter { get { return _notAfter; } }

        public string SerialNumber { get { return _serialNumber; } }

        public byte[] Sha1fingerprint { get { return _sha1fingerprint; } }

        public byte[] IntegrityValue { get { return _integrityValue; } }

        public DateTime CreationDate { get { return _creationDate; } }

        protected static string Seperator { get { return "; "; } }

        #endregion [ PROPERTIES ]


        /// <summary>
        /// Re-encodes the request and parses the bytes into a new object, asks the P7C and P8 to
        /// clone themselves, and copies each byte array with Array.Clone. Strings and DateTime
        /// values are immutable and are shared as they are. A null reference field stays null in
        /// the copy.
        /// </summary>
        public CredentialRequestParameters Clone() {
            Pkcs10CertificationRequest cloneRequest = _certRequest == null ? null : new Pkcs10CertificationRequest(_certRequest.GetEncoded());
            P7C cloneP7C = _p7cSignedData == null ? null : _p7cSignedData.Clone();
            P8 cloneProtKey = _protectedPrivateKey == null ? null : _protectedPrivateKey.Clone();
            byte[] cloneSalt = _salt == null ? null : _salt.Clone() as byte[];
            byte[] cloneSha1 = _sha1fingerprint == null ? null : _sha1fingerprint.Clone() as byte[];
            byte[] cloneInteValue = _integrityValue == null ? null : _integrityValue.Clone() as byte[];

            return new CredentialRequestParameters(cloneRequest, cloneP7C, cloneProtKey, cloneSalt, _notBefore, _notAfter,
                _legalName, _serialNumber, cloneSha1, cloneInteValue, _creationDate);
        }

        /// <summary>
        /// Clears only the certification request and the integrity value; every other field keeps
        /// its value.
        /// </summary>
        public void Reset() {
            _certRequest = null;
            _integrityValue = null;
        }

        /// <summary>
        /// Joins Salt, LegalName, NotBefore, NotAfter, SerialNumber and CreationDate with
        /// Seperator, leaving a trailing separator. Salt is a byte array, so it prints as its type
        /// name rather than its bytes.
        /// </summary>
        public override string ToString() {
            return String.Format("Salt={0}{4}LegalName={1}{4}NotBefore={2}{4}NotAfter={3}{4}SerialNumber={5}{4}CreationDate={6}{4}"
                , Salt, LegalName, NotBefore, NotAfter, Seperator, SerialNumber, CreationDate);
        }

        public void SetResponseData(CredentialRequestResponseData data) {
            _legalName = data.LegalName;
            _p7cSignedData = data.P7CSignedData;
            // CreationDate records the local time at which the response was applied, not a value
            // from the server.
            _creationDate = DateTime.Now;
            _notBefore = data.NotBefore;
            _notAfter = data.NotAfter;
            _serialNumber = data.SerialNumber;
            _sha1fingerprint = data.Sha1fingerprint;
        }

        /// <summary>
        /// Builds the document by string concatenation, so id and credentialType are written as
        /// given, with no escaping. For example, id "7" and credentialType "X" give &lt;request
        /// id="7" credentialType="X"&gt;&lt;cmsB64&gt;payload&lt;/cmsB64&gt;&lt;/request&gt; inside
        /// the ns:requests element.
        /// </summary>
        public static string GenerateSendData(string id, string credentialType, byte[] cmsB64) {
            string preamble = 
                    @"<ns:requests " + Xmlattr("xmlns:ns", "http://auth.sbr.gov.au/AutoRenew") + @">" +
                    @"<request" + XmlRequestAttributes(id, credentialType) + @">" +
                    @"<cmsB64>";
            string trailer =
                    @"</cmsB64></request></ns:requests>";

            // cmsB64 must already hold base64 text; its bytes are decoded as ASCII and placed
            // between the tags unchanged. A null array makes GetString throw.
            string r = preamble + Encoding.ASCII.GetString(cmsB64) + trailer;
            return r;
        }

        private static string XmlRequestAttributes(string id, string credentialType) { return Xmlattr("id", id) + Xmlattr("credentialType", credentialType); }

        /// <summary>
        /// Returns a leading space, the name, an equals sign and the quoted value; Xmlattr("id",
        /// "7") gives  id="7".
        /// </summary>
        private static string Xmlattr(string name, string value) { return " " + name + @"=""" + value + @""""; }
    }
}
