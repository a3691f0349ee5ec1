namespace au.gov.aldetix.auth.KeyStore.Generated {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore", IsNullable=false)]
    public partial class credentialStore {

        private byte[] saltField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] salt {
            get {
                return this.saltField;
            }
            set {
                this.saltField = value;
            }
        }

        private credentialStoreCredentials credentialsField;

        /// <remarks/>
        public credentialStoreCredentials credentials {
            get {
                return this.credentialsField;
            }
            set {
                this.credentialsField = value;
            }
        }

        private System.Xml.XmlElement storeExtensionsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute("storeExtensions", Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore")]
        public System.Xml.XmlElement storeExtensions {
            get {
                return this.storeExtensionsField;
            }
            set {
                this.storeExtensionsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore")]
    public partial class credentialStoreCredentials {

        private credentialStoreCredentialsCredential[] credentialField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("credential")]
        public credentialStoreCredentialsCredential[] credential {
            get {
                return this.credentialField;
            }
            set {
                this.credentialField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore")]
    public partial class credentialStoreCredentialsCredential {

        private string idField;

        /// <remarks/>
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        private string credentialTypeField;

        /// <remarks/>
        public string credentialType {
            get {
                return this.credentialTypeField;
            }
            set {
                this.credentialTypeField = value;
            }
        }

        private string name1Field;

        /// <remarks/>
        public string name1 {
            get {
                return this.name1Field;
            }
            set {
                this.name1Field = value;
            }
        }

        private string name2Field;

        /// <remarks/>
        public string name2 {
            get {
                return this.name2Field;
            }
            set {
                this.name2Field = value;
            }
        }

        private string abnField;

        /// <remarks/>
        public string abn {
            get {
                return this.abnField;
            }
            set {
                this.abnField = value;
            }
        }

        private string legalNameField;

        /// <remarks/>
        public string legalName {
            get {
                return this.legalNameField;
            }
            set {
                this.legalNameField = value;
            }
        }

        private string personIdField;

        /// <remarks/>
        public string personId {
            get {
                return this.personIdField;
            }
            set {
                this.personIdField = value;
            }
        }

        private string serialNumberField;

        /// <remarks/>
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }

        private byte[] sha1fingerprintField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] sha1fingerprint {
            get {
                return this.sha1fingerprintField;
            }
            set {
                this.sha1fingerprintField = value;
            }
        }

        private System.DateTime notBeforeField;

        /// <remarks/>
        public System.DateTime notBefore {
            get {
                return this.notBeforeField;
            }
            set {
                this.notBeforeField = value;
            }
        }

        private System.DateTime notAfterField;

        /// <remarks/>
        public System.DateTime notAfter {
            get {
                return this.notAfterField;
            }
            set {
                this.notAfterField = value;
            }
        }

        private System.DateTime creationDateField;

        /// <remarks/>
        public System.DateTime creationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }

        private byte[] credentialSaltField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] credentialSalt {
            get {
                return this.credentialSaltField;
            }
            set {
                this.credentialSaltField = value;
            }
        }

        private byte[] integrityValueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] integrityValue {
            get {
                return this.integrityValueField;
            }
            set {
                this.integrityValueField = value;
            }
        }

        private byte[] publicCertificateField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] publicCertificate {
            get {
                return this.publicCertificateField;
            }
            set {
                this.publicCertificateField = value;
            }
        }

        private byte[] protectedPrivateKeyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] protectedPrivateKey {
            get {
                return this.protectedPrivateKeyField;
            }
            set {
                this.protectedPrivateKeyField = value;
            }
        }

        private System.Xml.XmlElement credentialExtensionsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute("extensionList", Namespace="http://auth.aldetix.gov.au/credential/xsd/SBRCredentialStore")]
        public System.Xml.XmlElement credentialExtensions {
            get {
                return this.credentialExtensionsField;
            }
            set {
                this.credentialExtensionsField = value;
            }
        }
    }
}
