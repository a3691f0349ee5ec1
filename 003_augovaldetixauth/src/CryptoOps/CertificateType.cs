using System;
using System.Xml.Serialization;

namespace au.gov.aldetix.auth.CryptoOps
{
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(Namespace = "http://auth.reporting.example/AutoRenew")]
    public enum CertificateType
    {
        U,
        D,
    }
}
