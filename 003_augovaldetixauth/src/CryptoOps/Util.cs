/*
 * Static crypto helpers built on BouncyCastle and the .NET PKCS classes. They cover password-based
 * Triple DES check values, re-encrypting PKCS#8 private keys, building a PKCS#12 (PFX) from a
 * PKCS#7 certificate chain plus an encrypted key, SHA-1 and HMAC digests, and Base64 file dumps.
 * MakePKCS12 drives the PFX path. It parses the signed data and builds an authenticated safe from
 * a shrouded key bag and a bag set of certificates. It then MACs that safe with a key derived from
 * the password. The shared constants fix the algorithms and the 1024 iteration count, so anything
 * that reads stored values must use the same settings.
 */
namespace au.gov.aldetix.auth.CryptoOps
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Org.BouncyCastle.Asn1;
    using Org.BouncyCastle.Asn1.Oiw;
    using Org.BouncyCastle.Asn1.Pkcs;
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Security;
    using Org.BouncyCastle.Utilities.Encoders;
    using Org.BouncyCastle.X509;
    using Org.BouncyCastle.X509.Extension;

    using AlgorithmIdentifier = Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier;
    using ContentInfo = Org.BouncyCastle.Asn1.Pkcs.ContentInfo;
    using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

    internal static class Util
    {
        public const string STOREKEY_PASSWORD = "<STOREKEY_PASSWORD>";
        public const int STOREKEY_ITERATION_COUNT = 1024;
        public const string STORE_SALT = "KzkuYgOCXHWoDyBtNLW9rjDoehI=";
        public const string PFX_PASSWORD = "<PFX_PASSWORD>";

        /// <summary>
        /// The PFX algorithm fields below alias these, so key store and PFX both use PBE with SHA-1
        /// and three-key Triple DES in CBC mode.
        /// </summary>
        public static DerObjectIdentifier STOREKEY_ALGORITHM_ID = PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc;
        public static string STOREKEY_ALGORITHM = PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc.Id;

        public static DerObjectIdentifier PFX_ALGORITHM_ID = STOREKEY_ALGORITHM_ID;
        public static string PFX_ALGORITHM = STOREKEY_ALGORITHM;

        /// <summary>
        /// GenerateHMac looks the key derivation and MAC up by these names, while createMacData
        /// goes through PFX_MAC_ALGORITHM_ID instead.
        /// </summary>
        public const string PFX_MAC_KEY_ALGORITHM_NAME = "PBEwithHmacSHA1";
        public const string PFX_MAC_ALGORITHM_NAME = "HMAC-SHA1";
        public static DerObjectIdentifier PFX_MAC_ALGORITHM_ID = OiwObjectIdentifiers.IdSha1;

        /// <summary>
        /// Shared by the check-value cipher, the PFX MAC and GenerateHMac; changing it changes
        /// every derived key, so existing check values and MACs would no longer match.
        /// </summary>
        public const int PFX_ITERATION_COUNT = 1024;

        /// <summary>
        /// Fixed plaintext encrypted under a password to form a check value; any change to it makes
        /// every stored check value compare unequal.
        /// </summary>
        private static string _checkValueComparisonText = @"rmTMvc6gqHL1wjmhGnaVzR5KKwZSDzRXN7adKi4O9qvoNj3WXkuIDnKhOxpW6PxDAWaP0y07gEJkETQ7itkM9qOoDzn0x/NJ3d03nipDHTuA67YW6QAnpQ==";

        /// <summary>
        /// Builds a PBE cipher from password and salt: the parameters fix salt and
        /// PFX_ITERATION_COUNT, the key is derived from the SecureString, and the same algorithm
        /// OID selects the cipher. Equal password and salt therefore give the same key and IV on
        /// each call, and encrypt and decrypt modes pair up.
        /// </summary>
        private static IBufferedCipher GetSymmetricCipher(bool encrypt, SecureString password, byte[] salt)
        {
            Asn1Encodable p = PbeUtilities.GenerateAlgorithmParameters(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc, salt, PFX_ITERATION_COUNT);
            ICipherParameters key = SecurePasswordOperations.GenerateCipherParameters(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc, password, false, p);
            IBufferedCipher cipher = CipherUtilities.GetCipher(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc);
            cipher.Init(encrypt, key);
            return cipher;
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of text and turns the cipher bytes back into a string by UTF-8
        /// decoding; with the same password and salt the output is the same every time, which
        /// IsCheckValueCorrect depends on.
        /// </summary>
        private static string EncryptText(string text, SecureString password, byte[] salt)
        {
            IBufferedCipher cipher = GetSymmetricCipher(true, password, salt);
            byte[] bytes = cipher.DoFinal(StringToUtf8ByteArray(text));
            return Utf8ByteArrayToString(bytes);
        }

        /// <summary>
        /// Mirror of EncryptText with the cipher in decrypt mode.
        /// </summary>
        private static string DecryptText(string etext, SecureString password, byte[] salt)
        {
            IBufferedCipher cipher = GetSymmetricCipher(false, password, salt);
            byte[] bytes = cipher.DoFinal(StringToUtf8ByteArray(etext));
            return Utf8ByteArrayToString(bytes);
        }

        /// <summary>
        /// Checks a password without decrypting anything: it re-encrypts the fixed text under
        /// password and salt and compares the result with the stored etext by ordinal string
        /// equality. A wrong password yields false, not an exception.
        /// </summary>
        public static bool IsCheckValueCorrect(string etext, SecureString password, byte[] salt)
        {
            string compareString = EncryptText(_checkValueComparisonText, password, salt);
            return string.Equals(compareString, etext);
        }

        /// <summary>
        /// Produces the value IsCheckValueCorrect later expects; both calls must be given the same
        /// salt.
        /// </summary>
        public static string CalculateCheckValue(SecureString password, byte[] salt)
        {
            return EncryptText(_checkValueComparisonText, password, salt);
        }

        /// <summary>
        /// Runs raw RSA over data in chunks of the engine's input block size, appending each
        /// processed block in order. Example: with an input block size of 127 and 300 bytes of
        /// data, the chunks start at 0, 127 and 254 and are 127, 127 and 46 bytes long.
        /// </summary>
        private static byte[] EncryptDecrypt(bool forEncryption, byte[] data, AsymmetricKeyParameter key)
        {
            var engine = new RsaEngine();
            engine.Init(forEncryption, key);
            int blockSize = engine.GetInputBlockSize();

            var result = new List<byte>();
            int blockIndex = 0;
            while (blockIndex < data.Length)
            {
                // Caps the final chunk at the bytes that remain.
                int suggestedLength = Math.Min(blockSize, data.Length - blockIndex);
                result.AddRange(engine.ProcessBlock(data, blockIndex, suggestedLength));
                blockIndex += blockSize;
            }

            return result.ToArray();
        }

        private static byte[] Encrypt(byte[] data, AsymmetricKeyParameter key)
        {
            return EncryptDecrypt(true, data, key);
        }

        private static byte[] Decrypt(byte[] data, AsymmetricKeyParameter key)
        {
            return EncryptDecrypt(false, data, key);
        }

        /// <summary>
        /// Returns Base64 as ASCII bytes rather than a string, which FileDump writes out directly.
        /// </summary>
        public static byte[] Base64Encode(byte[] sourceToEncode)
        {
            return Base64.Encode(sourceToEncode);
        }

        public static byte[] Base64Decode(byte[] sourceToDecode)
        {
            return Base64.Decode(sourceToDecode);
        }

        /// <summary>
        /// Decodes PKCS#7 signed data and returns only the certificates carried in it.
        /// </summary>
        public static X509Certificate2Collection ConvertFromP7C(byte[] p7cSignedData)
        {
            var p7cCollection = new SignedCms();
            p7cCollection.Decode(p7cSignedData);
            return p7cCollection.Certificates;
        }

        /// <summary>
        /// Parses DER bytes into EncryptedPrivateKeyInfo; ConvertToP8 is the inverse, turning the
        /// structure back into DER.
        /// </summary>
        public static EncryptedPrivateKeyInfo ConvertFromP8(byte[] protectedPrivateKey)
        {
            return EncryptedPrivateKeyInfo.GetInstance(Asn1Object.FromByteArray(protectedPrivateKey));
        }

        public static byte[] ConvertToP8(EncryptedPrivateKeyInfo protectedPrivateKey)
        {
            return protectedPrivateKey.GetDerEncoded();
        }

        /// <summary>
        /// Checks reference equality first, then Equals, then length, then each byte. Example:
        /// {1,2,3} against {1,2,4} passes the length check and returns false at index 2.
        /// </summary>
        public static bool EqualsByteArray(byte[] b1, byte[] b2)
        {
            if (b1 == b2)
            {
                return true;
            }

            if (b1.Equals(b2))
            {
                return true;
            }

            if (b1.Length != b2.Length)
            {
                return false;
            }
            
            for (int i = 0; i < b1.Length; i++) 
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }
            
            return true;
        }

        public static string Utf8ByteArrayToString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public static byte[] StringToUtf8ByteArray(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static void WriteStreamAsBytes(Stream stream, string str)
        {
            byte[] bytes = StringToUtf8ByteArray(str);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteStreamAsBytes(Stream stream, byte[] b)
        {
            stream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Expects p7SignedData to be a DER ContentInfo that wraps SignedData. Its certificates
        /// become the PFX chain, and epki becomes the key bag. The MAC covers the authenticated
        /// safe under salt and password, so a reader needs that password to verify integrity. The
        /// key itself stays under whatever password epki was encrypted with.
        /// </summary>
        public static byte[] MakePKCS12(byte[] p7SignedData, EncryptedPrivateKeyInfo epki, byte[] salt, SecureString password)
        {
            var p7SignedDataAsnIn = new Asn1StreamParser(p7SignedData);
            Asn1Encodable ans = p7SignedDataAsnIn.ReadObject().ToAsn1Object();

            ContentInfo ci = ContentInfo.GetInstance(ans);
            Asn1Encodable so = ci.Content;
            SignedData sd = SignedData.GetInstance(Asn1Sequence.GetInstance(so));

            ContentInfo authSafe = createAuthSafe(sd, epki);
            MacData macData = createMacData(authSafe, salt, password);

            var pfx = new Pfx(authSafe, macData);
            return pfx.GetDerEncoded();
        }

        /// <summary>
        /// Derives the MAC key from password, salt and PFX_ITERATION_COUNT and MACs the raw octets
        /// inside the authSafe. It wraps the digest in a SHA-1 DigestInfo and stores salt and
        /// iteration count beside it, so a reader can derive the same key again.
        /// </summary>
        private static MacData createMacData(ContentInfo authSafe, byte[] salt, SecureString password)
        {
            // The cast holds for content built by createAuthSafe, which always stores a
            // DerOctetString.
            var authSafeOctetString = (Asn1OctetString)authSafe.Content;

            Asn1Encodable p = PbeUtilities.GenerateAlgorithmParameters(PFX_MAC_ALGORITHM_ID, salt, PFX_ITERATION_COUNT);
            ICipherParameters key = SecurePasswordOperations.GenerateCipherParameters(PFX_MAC_ALGORITHM_ID, password, false, p);

            IMac mac = (IMac)PbeUtilities.CreateEngine(PFX_MAC_ALGORITHM_ID);
            mac.Init(key);
            mac.BlockUpdate(authSafeOctetString.GetOctets(), 0, authSafeOctetString.GetOctets().Length);

            byte[] dataMacDigest = MacUtilities.DoFinal(mac);
            var sha1X509 = new AlgorithmIdentifier(OiwObjectIdentifiers.IdSha1, DerNull.Instance);
            var signedDataDigestInfo = new DigestInfo(sha1X509, dataMacDigest);

            return new MacData(signedDataDigestInfo, salt, PFX_ITERATION_COUNT);
        }

        /// <summary>
        /// Collects every certificate as an ASN.1 sequence and treats the first as the user
        /// certificate. The user certificate's RSA public key labels the key bag, and the rest
        /// become the chain. It needs at least one certificate with an RSA key, otherwise indexing
        /// chain[0] or the cast throws.
        /// </summary>
        private static ContentInfo createAuthSafe(SignedData p7cSignedDataChain, EncryptedPrivateKeyInfo encryptedPrivateKeyInfo)
        {
            var chain = new List<Asn1Sequence>();
            var p = p7cSignedDataChain.Certificates;
            for (int i = 0; i < p.Count; i++)
            {
                var next = Asn1Sequence.GetInstance(p[i].ToAsn1Object());
                chain.Add(next);
            }

            var user = new X509Certificate(X509CertificateStructure.GetInstance(chain[0]));
            var publicKey = (RsaKeyParameters)user.GetPublicKey();

            // should create authsafe-
            // a) contents:
            //      ContentInfo (shrouded private key bag)
            //      ContentInfo (certificate chain)
            // b) content type:
            //      DERObjectID "id-data"
            // c) content:
            //      DerOctetString for SafeContents (DER Encoded)

            var infoArray = new ContentInfo[2];
            infoArray[0] = createShroudedPrivateKeyBagContentInfo(encryptedPrivateKeyInfo, publicKey);
            // GetRange skips the user certificate: with three certificates it takes indices 1 and
            // 2, and with one it takes none.
            infoArray[1] = createCertificateChainContentInfo(chain[0], chain.GetRange(1, chain.Count - 1));

            var authenticatedSafe = new AuthenticatedSafe(infoArray);
            // The AuthenticatedSafe is DER encoded and wrapped as id-data octets, the shape
            // createMacData reads back.
            var contentInfo = new ContentInfo(PkcsObjectIdentifiers.Data, new DerOctetString(authenticatedSafe.GetDerEncoded()));
            return contentInfo;
        }

        /// <summary>
        /// Wraps the already encrypted key in a PKCS#8 shrouded key bag whose localKeyId is the
        /// subject key identifier of the public key. The user's certificate bag gets an attribute
        /// computed the same way, which is how the two bags are paired.
        /// </summary>
        private static ContentInfo createShroudedPrivateKeyBagContentInfo(EncryptedPrivateKeyInfo encryptedPrivateKeyInfo, RsaKeyParameters associatedPublicKey)
        {
            var chain = new List<Asn1Encodable>();

            // bag attributes - the one we want is #pkcs9-at-localKeyId (#keyId)
            // in the case of pkcs12, this is not used except for cross-referencing bags (assoicating bag with a key)
            Asn1Encodable[] values = {
                new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtLocalKeyID, new DerSet(new SubjectKeyIdentifierStructure(associatedPublicKey)))
            };
            var attributeSet = new DerSet(values);

            var safeBag = new SafeBag(
                PkcsObjectIdentifiers.Pkcs8ShroudedKeyBag,
                encryptedPrivateKeyInfo.ToAsn1Object(),
                attributeSet
            );

            chain.Add(safeBag);
            var chainSequence = new DerSequence(chain.ToArray());
            // The bag sequence goes in as plain id-data; the key inside is protected only by its
            // own encryption.
            var contentInfo = new ContentInfo(PkcsObjectIdentifiers.Data, new DerOctetString(chainSequence.GetDerEncoded()));
            return contentInfo;
        }

        private static ContentInfo createCertificateChainContentInfo(Asn1Sequence userCert, List<Asn1Sequence> chain)
        {
            // at the moment, we are not using password-based protection for the cert chain (just integrity mac)
            return createCertificateChainContentInfoUnencrypted(userCert, chain);
        }

        /// <summary>
        /// The localKeyId is built from the user certificate's public key exactly as in
        /// createShroudedPrivateKeyBagContentInfo, so the user cert bag and the key bag carry equal
        /// identifiers.
        /// </summary>
        private static DerSequence createCertificateChainSafeContentsSequence(Asn1Sequence userCert, List<Asn1Sequence> chain)
        {
            var chainAsn1Seq = new List<Asn1Encodable>();

            var user = new X509Certificate(X509CertificateStructure.GetInstance(userCert));
            var publicKey = (RsaKeyParameters)user.GetPublicKey();

            // bag attributes - the one we want is #pkcs9-at-localKeyId (#keyId)
            // in the case of pkcs12, this is not used except for cross-referencing bags (assoicating bag with a key)
            var attributeSetValues = new Asn1EncodableVector(new Asn1Encodable[0]);
            attributeSetValues.Add(new Asn1Encodable[]{ 
                new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtLocalKeyID, new DerSet(new SubjectKeyIdentifierStructure(publicKey)))
            });
            var attributeSet = new DerSet(attributeSetValues);

            // will insert one user cert and a variable number of the chain (gathered outside this function)
            // the first item in the bag must be the user certificate
            chainAsn1Seq.Add(createCertBagSafeBag(userCert, attributeSet));

            // all other chain items are grouped together, but not assigned any attributes
            foreach (var chainItem in chain)
            {
                chainAsn1Seq.Add(createCertBagSafeBag(chainItem, null));
            }

            return new DerSequence(chainAsn1Seq.ToArray());
        }

        /// <summary>
        /// Wraps the certificate's encoding in an octet string inside an X.509 CertBag, then
        /// re-parses the CertBag's DER to use as the bag value; a null attributeSet leaves the bag
        /// without attributes.
        /// </summary>
        private static SafeBag createCertBagSafeBag(Asn1Sequence cert, DerSet attributeSet)
        {
            var certAsDer = new DerOctetString(cert.GetEncoded()); // asn1-encodable for the certificate
            var certValueAsDer = new CertBag(PkcsObjectIdentifiers.X509Certificate, certAsDer); // combine (#type-id and cert)
            return new SafeBag(PkcsObjectIdentifiers.CertBag, Asn1Object.FromByteArray(certValueAsDer.GetDerEncoded()), attributeSet);
        }

        private static ContentInfo createCertificateChainContentInfoUnencrypted(Asn1Sequence userCert, List<Asn1Sequence> chain)
        {
            DerSequence chainAsn1Seq = createCertificateChainSafeContentsSequence(userCert, chain);
            return new ContentInfo(PkcsObjectIdentifiers.Data, new DerOctetString(chainAsn1Seq.GetDerEncoded()));
        }

        /// <summary>
        /// Derives an HMAC-SHA1 key by name-based PBE from salt and PFX_ITERATION_COUNT and MACs
        /// value. The password is fixed in the code, so the output depends only on value and salt
        /// and always has the MAC size, 20 bytes for SHA-1.
        /// </summary>
        public static byte[] GenerateHMac(byte[] value, byte[] salt)
        {
            char[] password = Utf8ByteArrayToString(new byte[1]).ToCharArray();

            Asn1Encodable p = PbeUtilities.GenerateAlgorithmParameters(PFX_MAC_KEY_ALGORITHM_NAME, salt, PFX_ITERATION_COUNT);
            ICipherParameters key = PbeUtilities.GenerateCipherParameters(PFX_MAC_KEY_ALGORITHM_NAME, password, p);

            IMac produceIntegrityMac = MacUtilities.GetMac(PFX_MAC_ALGORITHM_NAME);
            produceIntegrityMac.Init(key);
            produceIntegrityMac.Reset();
            produceIntegrityMac.BlockUpdate(value, 0, value.Length);

            var macBytes = new byte[produceIntegrityMac.GetMacSize()];
            produceIntegrityMac.DoFinal(macBytes, 0);
            return macBytes;
        }

        /// <summary>
        /// Returns the 20-byte SHA-1 digest of value.
        /// </summary>
        public static byte[] GenerateSha1Digest(byte[] value)
        {
            IDigest dig = DigestUtilities.GetDigest("SHA1");

            dig.Reset();
            dig.BlockUpdate(value, 0, value.Length);

            int digLen = dig.GetDigestSize();
            var byteData = new byte[digLen];
            dig.DoFinal(byteData, 0);
            return byteData;
        }

        /// <summary>
        /// Decrypts with oldPassword, then encrypts under newPassword with salt, both through
        /// SecurePasswordOperations; the returned structure replaces the old one entirely.
        /// </summary>
        public static EncryptedPrivateKeyInfo ReEncryptPrivateKey(EncryptedPrivateKeyInfo oldKey, SecureString oldPassword, SecureString newPassword, byte[] salt)
        {
            AsymmetricKeyParameter privateKey = SecurePasswordOperations.DecryptPrivateKey(oldKey, oldPassword);
            return SecurePasswordOperations.EncryptPrivateKey(privateKey, newPassword, salt);
        }

        /// <summary>
        /// Round-trips the certificate from RequestOperations.GetPrincipleCert through ASN.1 to
        /// DER, so the fingerprint is SHA-1 over that DER encoding.
        /// </summary>
        private static byte[] CalculateSha1Fingerprint(X509Certificate2Collection pubCertChain)
        {
            X509Certificate principleCert = RequestOperations.GetPrincipleCert(pubCertChain);

            var asn1 = Asn1Object.FromByteArray(principleCert.GetEncoded()) as Asn1Sequence;
            var cert = X509CertificateStructure.GetInstance(asn1);

            return GenerateSha1Digest(cert.GetDerEncoded());
        }

        /// <summary>
        /// Copies the validity dates and serial number from the first certificate in the collection
        /// into responseData, storing the serial as a decimal string. Example: a hex serial of 0A1F
        /// becomes 2591.
        /// </summary>
        public static void ExtractP7CDetails(CredentialRequestResponseData responseData)
        {
            P7C p7cData = responseData.P7CSignedData;
            X509Certificate2Collection p7cCertChain = p7cData.CertificateCollection;
            // Index 0 is taken regardless of order, so an empty collection throws here.
            X509Certificate2 cert = p7cCertChain[0];
            responseData.NotBefore = cert.NotBefore;
            responseData.NotAfter = cert.NotAfter;
            // The hex serial can be longer than 8 bytes, so it is read as a non-negative big integer.
            var serialNumber = new Org.BouncyCastle.Math.BigInteger(cert.SerialNumber, 16);

            responseData.SerialNumber = serialNumber.ToString();
        }

        /// <summary>
        /// Writes bytes as Base64 text and replaces any existing file; FileUndump reads such a file
        /// back.
        /// </summary>
        public static void FileDump(string filename, byte[] bytes)
        {
            byte[] encoded = Base64Encode(bytes);
            var stream = new FileStream(filename, FileMode.Create);
            stream.Write(encoded, 0, encoded.Length);
            stream.Close();
        }

        /// <summary>
        /// Writes the characters as UTF-8 and overwrites the file, with no Base64 step, so
        /// FileUndump reads the result only if str is already Base64 text.
        /// </summary>
        public static void FileDump(string filename, char[] str)
        {
            var writer = new StreamWriter(filename, false, Encoding.UTF8);
            writer.Write(str);
            writer.Close();
        }

        /// <summary>
        /// Sizes a buffer from the file length, reads the file into it and Base64-decodes it,
        /// undoing the byte overload of FileDump.
        /// </summary>
        public static byte[] FileUndump(string filename)
        {
            var encoded = new byte[new FileInfo(filename).Length];
            var stream = new FileStream(filename, FileMode.Open);
            stream.Read(encoded, 0, encoded.Length);
            stream.Close();

            return Base64Decode(encoded);
        }

        /// <summary>
        /// Returns 20 new random bytes from SecureRandom on each call. Callers must keep the salt,
        /// since check values, re-encrypted keys and MACs can only be recomputed with the same one.
        /// </summary>
        public static byte[] CreateSalt()
        {
            var salt = new byte[20];
            var random = new SecureRandom();
            random.NextBytes(salt);

            return salt;
        }
    }
}
