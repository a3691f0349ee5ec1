using System;
using Common.Logging;

using au.gov.aldetix.auth.Shared;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Representing a certificate in the <see cref="TorlaNo"/>.
    /// </summary>
    public abstract class AldetixCredential
    {
        /// <summary>
        /// Snapshot of a stored credential. Every value is copied at construction, and the object
        /// has no setters.
        /// </summary>
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();

        private const string _seperator = "; ";
        private string _organisationAbn;
        private string _alias;
        private CredentialType _credentialType;
        private string _organisationLegalName;
        private string _serialNr;
        private string _sha1FingerPrint;
        private DateTime _notBefore;
        private DateTime _notAfter;

        internal AldetixCredential(AldetixCredentialImpl aldetixCredential)
        {
          this._organisationAbn = aldetixCredential.OrganisationAbn;
          this._alias = aldetixCredential.Alias;
          this._organisationLegalName = aldetixCredential.LegalName;
          this._serialNr = aldetixCredential.SerialNumber;
          // Turns the fingerprint bytes into dash-separated hex. For example, bytes 0x0A and 0x1B
          // become "0A-1B".
          this._sha1FingerPrint = BitConverter.ToString(aldetixCredential.Sha1fingerprint);
          this._credentialType = aldetixCredential.CredentialType;
          this._notBefore = aldetixCredential.NotBefore;
          this._notAfter = aldetixCredential.NotAfter;
        }

        /// <summary>
        /// Seperator used in outputting objects
        /// </summary>
        protected static string Seperator
        {
          get { return _seperator; }
        }

        /// <summary>
        /// The abn of the organisation.
        /// </summary>
        public string OrganisationAbn
        {
            get { return _organisationAbn; }
        }

        /// <summary>
        /// The assigned alias.
        /// </summary>
        public string Alias
        {
            get { return _alias; }
        }


        /// <summary>
        /// Type of the credential: Organisation, Personal and OrganisationPersonal.
        /// </summary>
        public CredentialType CredentialType
        {
            get { return _credentialType; }
        }

        /// <summary>
        /// The legal name of the organisation.
        /// </summary>
        public string OrganisationLegalName
        {
            get { return _organisationLegalName; }
        }

        /// <summary>
        /// The serial number of the certificate.
        /// </summary>
        public string SerialNo
        {
            get { return _serialNr; }
        }

        /// <summary>
        /// The SHA1 hex fingerprint of the certificate.
        /// </summary>
        public string Sha1FingerPrint
        {
            get { return _sha1FingerPrint; }
        }

        /// <summary>
        /// Should not be used before this date.
        /// </summary>
        public DateTime NotBefore
        {
            get { return _notBefore; }
        }

        /// <summary>
        /// Should not be used after this date.
        /// </summary>
        public DateTime NotAfter
        {
            get { return _notAfter; }
        }

        /// <summary>
        /// Returns a value indicating whether the certificate is still valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Uses local time for both bounds. The comparison is inclusive at both ends, so a
                // credential is valid at exactly NotBefore and at exactly NotAfter.
                DateTime now = DateTime.Now;
                return now >= NotBefore && now <= NotAfter;
            }
        }

        public override string ToString()
        {
            return "Abn=" + this.OrganisationAbn + AldetixCredential.Seperator +
                   "Alias=" + this.Alias + AldetixCredential.Seperator +
                   "CredentialType=" + this.CredentialType.ToString() + AldetixCredential.Seperator +
                   "LegalName=" + this.OrganisationLegalName + AldetixCredential.Seperator +
                   "Serial=" + this.SerialNo + AldetixCredential.Seperator +
                   "Sha1FingerPrint=" + this.Sha1FingerPrint + AldetixCredential.Seperator +
                   "NotBefore=" + this.NotBefore + AldetixCredential.Seperator +
                   "NotAfter=" + this.NotAfter + AldetixCredential.Seperator;
        }
    }
}
