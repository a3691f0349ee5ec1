/*
 * Parses the XML answer to a credential request into either certificate data or an error. A
 * response carrying p7cB64 counts as success: the base64 PKCS#7 data is decoded into a P7C, the
 * hex fingerprint and legal name are read, and Util.ExtractP7CDetails is handed this object last,
 * once those fields are set. A response without p7cB64 is an error, with errorId and errorMessage
 * read from the XML or a client-side code put in their place. IsValid depends only on whether an
 * error id ended up set.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography.Xml;
using au.gov.aldetix.auth.CryptoOps.Exceptions;
using Org.BouncyCastle.Utilities.Encoders;

namespace au.gov.aldetix.auth.CryptoOps
{
    internal class CredentialRequestResponseData
    {
        private string _errorId;
        private string _errorMessage;
        private string _id;
        private string _legalName;
        private P7C _p7cSignedData;
        //fields used in KeyStore
        private string _alias;
        private DateTime _notBefore;
        private DateTime _notAfter;
        private string _serialNumber;
        private byte[] _sha1fingerprint;

        protected static string Seperator
        {
            get { return "; "; }
        }

        /// <summary>
        /// Returns the text of the first node the XPath matches, or "" when nothing matches. An
        /// attribute has its own Value, but an element's Value is null, so for elements the first
        /// child's value is used: &lt;legalName&gt;X&lt;/legalName&gt; yields "X", and an empty
        /// &lt;legalName/&gt; has no child and yields "".
        /// </summary>
        private static string GetNodeValue(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node == null)
                return "";

            string val = node.Value;
            if (val == null)
            {
                node = node.FirstChild;
                if (node == null)
                    return "";
                val = node.Value;
            }
            return val;
        }

        private void SetError(string code, string message)
        {
            _errorId = code;
            _errorMessage = message;
        }


        public CredentialRequestResponseData(string data)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading cannot pull in external entities or DTDs that the response
            // refers to.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(data);
            }
            catch (XmlException ex)
            {
                // Only XML parse failures are wrapped here; callers get
                // InvalidResponseDataException with the XmlException as its inner exception.
                throw new InvalidResponseDataException("Attempt to load xml data failed.", ex);
            }

            _id = GetNodeValue(xmlDoc, "//response/@id");
            _alias = _id; //alias is same as id
            string p7cB64 = GetNodeValue(xmlDoc, "//p7cB64");
            if (!String.IsNullOrEmpty(p7cB64))
            {
                //successful            
                byte[] p7cb64 = System.Text.Encoding.ASCII.GetBytes(p7cB64);
                _p7cSignedData = new P7C(Util.Base64Decode(p7cb64));

                string fingerprint = GetNodeValue(xmlDoc, "//fingerprint");
                // Certificate data without a fingerprint still counts as an error: P7CSignedData
                // is already set, but LegalName stays null, Util.ExtractP7CDetails is never
                // reached, and CLN0002 makes IsValid false.
                if (String.IsNullOrEmpty(fingerprint))
                {
                    SetError("CLN0002", "No fingerprint data has been received from the Credential Manager.");
                    return;
                }
                // Hex decoding turns two characters into one byte, so "0A1B" becomes the bytes
                // 0x0A, 0x1B.
                _sha1fingerprint = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(fingerprint);

                _legalName = GetNodeValue(xmlDoc, "//legalName");

                Util.ExtractP7CDetails(this);
            }
            else //unsuccessful
            {
                _errorId = GetNodeValue(xmlDoc, "//errorId");
                _errorMessage = GetNodeValue(xmlDoc, "//errorMessage");

                // When the server sends no errorId, both error fields are overwritten with
                // CLN0001, so a response with neither data nor error details still ends up
                // invalid.
                if (String.IsNullOrEmpty(_errorId))
                {
                    SetError("CLN0001", "Unknown error. No P7C data has been received from the Credential Manager.");
                }
            }
        }

        public string ID
        {
            get { return _id; }
        }

        public string ErrorId
        {
            get { return _errorId; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public string LegalName
        {
            get { return _legalName; }
        }

        public P7C P7CSignedData
        {
            get { return _p7cSignedData; }
        }

    #region P7C-Certificate Extraction Fields
        //the fields below would be extracted from the P7C data
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        public DateTime NotBefore
        {
            get { return _notBefore; }
            set { _notBefore = value; }
        }

        public DateTime NotAfter
        {
            get { return _notAfter; }
            set { _notAfter = value; }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        public byte[] Sha1fingerprint
        {
            get { return _sha1fingerprint; }
        }
    #endregion

        public bool IsValid
        {
            // Every error branch in the constructor leaves a non-empty id, and the success path
            // leaves it null, so this is true only when the success path ran to the end.
            get { return string.IsNullOrEmpty(_errorId); }
        }

        public override string ToString()
        {
            // Fingerprint and error fields are not included, and every entry, the last one too,
            // ends with the "; " separator.
            return "ID=" + ID + CredentialRequestResponseData.Seperator +
                   "LegalName=" + LegalName + CredentialRequestResponseData.Seperator +
                   "Alias=" + Alias + CredentialRequestResponseData.Seperator +
                   "NotBefore=" + NotBefore + CredentialRequestResponseData.Seperator +
                   "NotAfter=" + NotAfter + CredentialRequestResponseData.Seperator +
                   "SerialNumber=" + SerialNumber + CredentialRequestResponseData.Seperator;
        }
    }
}
