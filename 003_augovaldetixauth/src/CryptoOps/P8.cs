/*
 * Pairs raw PKCS#8 bytes with the EncryptedPrivateKeyInfo that Util.ConvertFromP8 parses from them
 * at construction. Clone parses a fresh copy of the bytes, so the two instances share no array.
 */
using Org.BouncyCastle.Asn1.Pkcs;

namespace au.gov.aldetix.auth.CryptoOps
{
    internal class P8
    {
        private byte[] _p8;
        private EncryptedPrivateKeyInfo _epk;

        public P8(byte[] p8)
        {
            _p8 = p8;
            _epk = Util.ConvertFromP8(_p8);
        }

        public byte[] ByteArray
        {
            get { return _p8; }   
        }

        public EncryptedPrivateKeyInfo EncryptedPrivateKeyInfo
        {
            get { return _epk; }   
        }

        public P8 Clone()
        {
            return new P8(_p8.Clone() as byte[]);
        }
    }
}
