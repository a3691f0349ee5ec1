namespace au.gov.aldetix.auth.Cfg {
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class AldetixRequester {
        
        private string ntypeField;
        
        private string jtypeField;
        
        private string sendEndpointField;
        
        private int timeoutSecondsField;
        
        private bool proxyEnabledField;
        
        private string proxyDefaultField;
        
        private string proxyHostField;
        
        private int proxyPortField;
        
        private bool proxyPortFieldSpecified;
        
        private bool proxyAuthenticationEnabledField;
        
        private string proxyAuthenticationDomainNameField;
        
        private string proxyAuthenticationUserNameField;
        
        private string proxyAuthenticationPasswordField;
        
        private bool sSLIgnoreCertificateErrorsField;
        
        private int shutdownDelaySecondsField;
        
        private bool shutdownDelaySecondsFieldSpecified;

        public AldetixRequester() {
            this.timeoutSecondsField = 60;
            this.proxyEnabledField = false;
            this.proxyAuthenticationEnabledField = false;
            this.sSLIgnoreCertificateErrorsField = false;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ntype {
            get {
                return this.ntypeField;
            }
            set {
                this.ntypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string jtype {
            get {
                return this.jtypeField;
            }
            set {
                this.jtypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sendEndpoint {
            get {
                return this.sendEndpointField;
            }
            set {
                this.sendEndpointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(60)]
        public int timeoutSeconds {
            get {
                return this.timeoutSecondsField;
            }
            set {
                this.timeoutSecondsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool proxyEnabled {
            get {
                return this.proxyEnabledField;
            }
            set {
                this.proxyEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string proxyDefault {
            get {
                return this.proxyDefaultField;
            }
            set {
                this.proxyDefaultField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string proxyHost {
            get {
                return this.proxyHostField;
            }
            set {
                this.proxyHostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int proxyPort {
            get {
                return this.proxyPortField;
            }
            set {
                this.proxyPortField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool proxyPortSpecified {
            get {
                return this.proxyPortFieldSpecified;
            }
            set {
                this.proxyPortFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool proxyAuthenticationEnabled {
            get {
                return this.proxyAuthenticationEnabledField;
            }
            set {
                this.proxyAuthenticationEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string proxyAuthenticationDomainName {
            get {
                return this.proxyAuthenticationDomainNameField;
            }
            set {
                this.proxyAuthenticationDomainNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string proxyAuthenticationUserName {
            get {
                return this.proxyAuthenticationUserNameField;
            }
            set {
                this.proxyAuthenticationUserNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string proxyAuthenticationPassword {
            get {
                return this.proxyAuthenticationPasswordField;
            }
            set {
                this.proxyAuthenticationPasswordField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool SSLIgnoreCertificateErrors {
            get {
                return this.sSLIgnoreCertificateErrorsField;
            }
            set {
                this.sSLIgnoreCertificateErrorsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int shutdownDelaySeconds {
            get {
                return this.shutdownDelaySecondsField;
            }
            set {
                this.shutdownDelaySecondsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool shutdownDelaySecondsSpecified {
            get {
                return this.shutdownDelaySecondsFieldSpecified;
            }
            set {
                this.shutdownDelaySecondsFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class AldetixSerializer {
        
        private Transporter transporterField;
        
        private Formatter formatterField;
        
        /// <remarks/>
        public Transporter Transporter {
            get {
                return this.transporterField;
            }
            set {
                this.transporterField = value;
            }
        }
        
        /// <remarks/>
        public Formatter Formatter {
            get {
                return this.formatterField;
            }
            set {
                this.formatterField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class Transporter {
        
        private string ntypeField;
        
        private string jtypeField;
        
        private int lockTimeoutSecondsField;
        
        private int lockRetryCountField;

        public Transporter() {
            this.lockTimeoutSecondsField = 60;
            this.lockRetryCountField = 1;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ntype {
            get {
                return this.ntypeField;
            }
            set {
                this.ntypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string jtype {
            get {
                return this.jtypeField;
            }
            set {
                this.jtypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(60)]
        public int lockTimeoutSeconds {
            get {
                return this.lockTimeoutSecondsField;
            }
            set {
                this.lockTimeoutSecondsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(1)]
        public int lockRetryCount {
            get {
                return this.lockRetryCountField;
            }
            set {
                this.lockRetryCountField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class Formatter {
        
        private string ntypeField;
        
        private string jtypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ntype {
            get {
                return this.ntypeField;
            }
            set {
                this.ntypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string jtype {
            get {
                return this.jtypeField;
            }
            set {
                this.jtypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class PortableMediaDevice {
        
        private bool usePortableMediaDevicesField;
        
        private string mobileAppDataField;

        public PortableMediaDevice() {
            this.usePortableMediaDevicesField = false;
            this.mobileAppDataField = "/AUSkey/keystore.xml";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool usePortableMediaDevices {
            get {
                return this.usePortableMediaDevicesField;
            }
            set {
                this.usePortableMediaDevicesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute("/AUSkey/keystore.xml")]
        public string mobileAppData {
            get {
                return this.mobileAppDataField;
            }
            set {
                this.mobileAppDataField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class KeystoreLocation {
        
        private string sourceField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class AldetixProfile {
        
        private PortableMediaDevice portableMediaDeviceField;
        
        private KeystoreLocation keystoreLocationField;
        
        private AldetixSerializer aldetixSerializerField;
        
        private AldetixRequester aldetixRequesterField;
        
        private string idField;
        
        private string lastUsedCredentialField;
        
        private int expireTimeMonthsField;
        
        private int expireTimeDaysField;
        
        private string descriptionField;

        public AldetixProfile() {
            this.expireTimeMonthsField = 14;
            this.expireTimeDaysField = 0;
        }
        
        /// <remarks/>
        public PortableMediaDevice PortableMediaDevice {
            get {
                return this.portableMediaDeviceField;
            }
            set {
                this.portableMediaDeviceField = value;
            }
        }
        
        /// <remarks/>
        public KeystoreLocation KeystoreLocation {
            get {
                return this.keystoreLocationField;
            }
            set {
                this.keystoreLocationField = value;
            }
        }
        
        /// <remarks/>
        public AldetixSerializer AldetixSerializer {
            get {
                return this.aldetixSerializerField;
            }
            set {
                this.aldetixSerializerField = value;
            }
        }
        
        /// <remarks/>
        public AldetixRequester AldetixRequester {
            get {
                return this.aldetixRequesterField;
            }
            set {
                this.aldetixRequesterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lastUsedCredential {
            get {
                return this.lastUsedCredentialField;
            }
            set {
                this.lastUsedCredentialField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(14)]
        public int expireTimeMonths {
            get {
                return this.expireTimeMonthsField;
            }
            set {
                this.expireTimeMonthsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(0)]
        public int expireTimeDays {
            get {
                return this.expireTimeDaysField;
            }
            set {
                this.expireTimeDaysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://auth.aldetix.gov.au/credential/xsd/KeyStoreConfig", IsNullable=false)]
    public partial class AldetixPreferences {
        
        private string defaultField;
        
        private AldetixProfile[] aldetixProfileField;
        
        /// <remarks/>
        public string Default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AldetixProfile")]
        public AldetixProfile[] AldetixProfile {
            get {
                return this.aldetixProfileField;
            }
            set {
                this.aldetixProfileField = value;
            }
        }
    }


}
