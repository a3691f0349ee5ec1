// Stand-in for the registration authority that answers credential renewal requests: a small
// HTTP server on 127.0.0.1 that issues certificates from a test CA it makes at start.
// Start: mono RegistrationAuthority.exe PORT   (then point a profile's AldetixRequester
// sendEndpoint at http://127.0.0.1:PORT/)
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace RegistrationAuthority
{
    public class RegistrationAuthority
    {
        private readonly SecureRandom _random = new SecureRandom();
        private readonly AsymmetricCipherKeyPair _caKeys;
        private readonly X509Certificate _caCert;
        private HttpListener _listener;

        public RegistrationAuthority()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(_random, 2048));
            _caKeys = generator.GenerateKeyPair();
            X509Name caName = new X509Name("CN=Stand-in Registration Authority CA, C=AU");
            _caCert = Issue(caName, _caKeys.Public, DateTime.UtcNow.AddYears(10));
        }

        public static void Main(string[] args)
        {
            RegistrationAuthority authority = new RegistrationAuthority();
            authority.Start(int.Parse(args[0]));
            Console.WriteLine("Registration authority stand-in listening on http://127.0.0.1:" + args[0] + "/ (Ctrl+C stops it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context = _listener.EndGetContext(result);
            _listener.BeginGetContext(OnRequest, null);
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            byte[] answer = Encoding.UTF8.GetBytes(Answer(body));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Answers a renewal request document: a new certificate for each request whose CMS
        /// signature and PKCS#10 verify, an error for any other.
        /// </summary>
        public string Answer(string requestXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(requestXml);
            StringBuilder answer = new StringBuilder("<responses>");
            foreach (XmlElement request in doc.GetElementsByTagName("request"))
            {
                string id = request.GetAttribute("id");
                answer.Append("<response id=\"").Append(Escape(id)).Append("\">");
                try
                {
                    answer.Append(Renew(request["cmsB64"].InnerText));
                }
                catch (Exception e)
                {
                    answer.Append("<error><errorId>RA0001</errorId><errorMessage>")
                        .Append(Escape("The request cannot be verified: " + e.Message))
                        .Append("</errorMessage></error>");
                }
                answer.Append("</response>");
                Console.WriteLine("Request " + id + " answered");
            }
            return answer.Append("</responses>").ToString();
        }

        private string Renew(string cmsB64)
        {
            CmsSignedData cms = new CmsSignedData(Base64.Decode(cmsB64));
            foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
            {
                ICollection certs = cms.GetCertificates("Collection").GetMatches(signer.SignerID);
                IEnumerator first = certs.GetEnumerator();
                if (!first.MoveNext() || !signer.Verify((X509Certificate)first.Current))
                {
                    throw new InvalidOperationException("the CMS signature does not verify");
                }
            }
            if (cms.GetSignerInfos().Count == 0)
            {
                throw new InvalidOperationException("the CMS message is not signed");
            }

            MemoryStream content = new MemoryStream();
            cms.SignedContent.Write(content);
            Pkcs10CertificationRequest pkcs10 = new Pkcs10CertificationRequest(content.ToArray());
            if (!pkcs10.Verify())
            {
                throw new InvalidOperationException("the PKCS#10 signature does not verify");
            }
            X509Name subject = pkcs10.GetCertificationRequestInfo().Subject;
            X509Certificate cert = Issue(subject, pkcs10.GetPublicKey(), DateTime.UtcNow.AddYears(2));

            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new ArrayList { cert, _caCert })));
            byte[] p7c = generator.Generate(new CmsProcessableByteArray(new byte[0]), false).GetEncoded();
            string legalName = "Organisation " + subject.GetValueList(X509Name.O)[0];

            return "<data><p7cB64>" + Base64.ToBase64String(p7c) + "</p7cB64>" +
                "<fingerprint>" + Hex.ToHexString(DigestUtilities.CalculateDigest("SHA1", cert.GetEncoded())) + "</fingerprint>" +
                "<legalName>" + Escape(legalName) + "</legalName></data>";
        }

        private X509Certificate Issue(X509Name subject, AsymmetricKeyParameter publicKey, DateTime notAfter)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            // a positive 128-bit serial number, as CAs commonly issue
            generator.SetSerialNumber(new BigInteger(128, _random));
            generator.SetIssuerDN(_caCert == null ? subject : _caCert.SubjectDN);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-5));
            generator.SetNotAfter(notAfter);
            generator.SetPublicKey(publicKey);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", _caKeys.Private));
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
