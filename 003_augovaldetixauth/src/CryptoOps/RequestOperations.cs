/*
 * Builds PKCS#10 certificate requests for a person or a device and wraps them in CMS signed data.
 * GenerateUserRequest and GenerateDeviceRequest each build a subject name and then call
 * GenerateRequest. GenerateRequest creates a fresh RSA key pair, adds the ABN as a requested
 * extension, and signs the request. It returns the request, the private key encrypted with the
 * password and salt as a P8, and the salt. GenerateCmsb64Request then signs the DER form of such a
 * request with an existing credential's decrypted key and first certificate. It returns the result
 * as base64 bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Utilities.Encoders;

using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using X509Extension = Org.BouncyCastle.Asn1.X509.X509Extension;


namespace au.gov.aldetix.auth.CryptoOps
{
    internal static class RequestOperations
    {
        /// <summary>
        /// Each call makes a new pair, so every request, whether for a user or a device, carries
        /// its own key.
        /// </summary>
        private static AsymmetricCipherKeyPair GenerateKeys()
        {
            RsaKeyPairGenerator kg = new RsaKeyPairGenerator();
            SecureRandom sr = new SecureRandom();
            // The 2048 is the RSA modulus size in bits, and the random source supplies the key
            // material.
            KeyGenerationParameters param = new KeyGenerationParameters(sr, 2048);

            kg.Init(param);

            AsymmetricCipherKeyPair kp = kg.GenerateKeyPair();
            return kp;
        }

        /// <summary>
        /// Person subject: CN is the given and family names joined by a space and trimmed. With
        /// givenNames "X" and an empty familyName, CN is "X" and not "X ". The person id goes into
        /// DnQualifier.
        /// </summary>
        private static X509Name GenerateX509Principle(string abn, string givenNames, string familyName, string personID)
        {
            Hashtable hash = new Hashtable();
            hash.Add(X509Name.CN, (givenNames + " " + familyName).Trim());
            hash.Add(X509Name.DnQualifier, personID);
            hash.Add(X509Name.O, abn);
            hash.Add(X509Name.C, "AU");

            // A Hashtable keeps no order, so this list fixes the sequence of the encoded name: CN,
            // DnQualifier, O, C.
            ArrayList ordering = new ArrayList() { X509Name.CN, X509Name.DnQualifier, X509Name.O, X509Name.C };
            X509Name principle = new X509Name(ordering, hash);
            return principle;
        }

        /// <summary>
        /// Device subject: CN is the device name exactly as given, with no trimming and no
        /// DnQualifier.
        /// </summary>
        private static X509Name GenerateX509Principle(string abn, string deviceName)
        {
            Hashtable hash = new Hashtable();
            hash.Add(X509Name.CN, deviceName);
            hash.Add(X509Name.O, abn);
            hash.Add(X509Name.C, "AU");

            ArrayList ordering = new ArrayList() { X509Name.CN, X509Name.O, X509Name.C };
            X509Name principle = new X509Name(ordering, hash);
            return principle;
        }

        /// <summary>
        /// The ABN is encoded as an IA5String inside an octet string, and the false flag marks the
        /// extension non-critical.
        /// </summary>
        private static X509Extension GenerateX509Extension(string abn)
        {
            DerIA5String abnString = new DerIA5String(abn);
            DerOctetString abnDerOctetString = new DerOctetString(abnString);
            X509Extension abnExtension = new X509Extension(false, abnDerOctetString);

            return abnExtension;
        }

        private static string ExtractX509Extension(X509Extension x509Extension)
        {
            Asn1OctetString oc = x509Extension.Value;
            Asn1Object o = Asn1Object.FromByteArray(oc.GetOctets());
            return o.ToString();
        }

        /// <summary>
        /// Produces the request attributes: a set holding one PKCS#9 extensionRequest attribute.
        /// Its value is a set with an X509Extensions, which contains only the ABN extension.
        /// </summary>
        private static DerSet GenerateDerSet(string abn)
        {
            ArrayList ordering = new ArrayList();
            ordering.Add(new DerObjectIdentifier("1.2.36.1.333.1"));
            // X509Extensions pairs OIDs with extensions by position, so the single OID here labels
            // the ABN extension.
            X509Extensions abnExtensions = new X509Extensions(ordering, new ArrayList() { GenerateX509Extension(abn) });

            DerSet set = new DerSet(abnExtensions);
            AttributePkcs attribute = new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, set);

            DerSet returnSet = new DerSet(attribute);
            return returnSet;
        }

        private static CredentialRequestParameters GenerateRequest(X509Name x509Principle, string abn, SecureString password, byte[] salt)
        {
            AsymmetricCipherKeyPair kp = GenerateKeys();

            DerSet derSet = GenerateDerSet(abn);


            // The request is signed with the new private key using SHA-256 with RSA, which shows
            // that the requester holds the key matching kp.Public.
            Pkcs10CertificationRequest certReq = new Pkcs10CertificationRequest("SHA256withRSA", x509Principle, kp.Public, derSet, kp.Private);

            // The private key leaves this method only in encrypted form, and the salt goes into
            // the result unchanged.
            EncryptedPrivateKeyInfo protectedPrivateKey = SecurePasswordOperations.EncryptPrivateKey(kp.Private, password, salt);

            return new CredentialRequestParameters(certReq, new P8(Util.ConvertToP8(protectedPrivateKey)), salt);
        }

        public static CredentialRequestParameters GenerateUserRequest(string givenNames, string familyName, string abn, string personID, SecureString password, byte[] salt)
        {
            X509Name x509Principle = GenerateX509Principle(abn, givenNames, familyName, personID);
            return GenerateRequest(x509Principle, abn, password, salt);
        }

        public static CredentialRequestParameters GenerateDeviceRequest(string deviceName, string abn, SecureString password, byte[] salt)
        {
            X509Name x509Principle = GenerateX509Principle(abn, deviceName);
            return GenerateRequest(x509Principle, abn, password, salt);
        }

        private static AsymmetricKeyParameter GetKey(EncryptedPrivateKeyInfo currentProtectedPrivateKey, SecureString password)
        {
            return SecurePasswordOperations.DecryptPrivateKey(currentProtectedPrivateKey, password);
        }

        /// <summary>
        /// The .NET certificate is converted to a BouncyCastle one through its raw DER bytes; an
        /// empty collection makes the indexer throw.
        /// </summary>
        public static X509Certificate GetPrincipleCert(X509Certificate2Collection currentCertificates)
        {
            X509CertificateParser certParser = new X509CertificateParser();

            //assumption: First element in the certificate collection is the principal cert.
            return certParser.ReadCertificate(currentCertificates[0].GetRawCertData());
        }

        /// <summary>
        /// Every certificate, the principal one included, is converted the same way into an
        /// in-memory collection store, so the signed data carries the whole set.
        /// </summary>
        private static IX509Store GetX509Store(X509Certificate2Collection currentCertificates)
        {
            IList certList = new System.Collections.ArrayList();
            foreach (X509Certificate2 cert in currentCertificates)
            {
                X509CertificateParser certParser = new X509CertificateParser();
                X509Certificate bccert = certParser.ReadCertificate(cert.GetRawCertData());
                certList.Add(bccert);
            }
            return X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(certList));
        }


        /// <summary>
        /// Precondition: the key that the password decrypts must belong to the first certificate in
        /// currentCertificates, because that certificate is named as the signer. The content signed
        /// is the DER encoding of the new PKCS#10 request.
        /// </summary>
        public static byte[] GenerateCmsb64Request(CredentialRequestParameters credentialRequest, X509Certificate2Collection currentCertificates, EncryptedPrivateKeyInfo currentProtectedPrivateKey, SecureString password)
        {
            X509Certificate principleCert = GetPrincipleCert(currentCertificates);
            IX509Store storeCert = GetX509Store(currentCertificates);
            AsymmetricKeyParameter key = GetKey(currentProtectedPrivateKey, password);

            CmsProcessableByteArray certReqBytes = new CmsProcessableByteArray(credentialRequest.Pkcs10CertRequest.GetDerEncoded());

            CmsSignedDataGenerator gen = new CmsSignedDataGenerator();

            gen.AddSigner(key, principleCert, CmsSignedDataGenerator.DigestSha256);
            gen.AddCertificates(storeCert);

            // Passing true puts the request bytes inside the signed data instead of making a
            // detached signature.
            CmsSignedData signedData = gen.Generate(certReqBytes, true);

            byte[] p7b64 = Base64.Encode(signedData.GetEncoded());

            return p7b64; //P7B64   
        }

        /// <summary>
        /// Returns the very array it receives, with no copy or conversion.
        /// </summary>
        public static byte[] GenerateP7cb64(byte[] cmsb64)
        {
            return cmsb64; //identity mapping p7b64 => p7cb64
        }
    }
}
