/*
 * Keeps raw PKCS#7 certificate bytes together with the certificate collection that
 * Util.ConvertFromP7C builds from them in the constructor. Clone copies the bytes and parses the
 * copy again, so the clone has its own array and its own collection.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace au.gov.aldetix.auth.CryptoOps
{
    internal class P7C
    {
        private byte[] _p7c;
        private X509Certificate2Collection _certCollection;

        public P7C(byte[] p7c)
        {
            _p7c = p7c;
            _certCollection = Util.ConvertFromP7C(_p7c);
        }

        public byte[] ByteArray
        {
            get { return _p7c; }
        }

        public X509Certificate2Collection CertificateCollection
        {
            get { return _certCollection; }
        }

        public P7C Clone()
        {
            return new P7C(_p7c.Clone() as byte[]);
        }
    }
}
