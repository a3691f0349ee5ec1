namespace au.gov.aldetix.auth
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Type of credential.
    /// </summary>
    [Serializable]
    [XmlTypeAttribute(Namespace = "http://auth.aldetix.gov.au/AutoRenew")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public enum CertificateType
    {
        U, 

        D
    }
}
