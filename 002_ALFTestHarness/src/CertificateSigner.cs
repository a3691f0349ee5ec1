/*
 * Loads an XML file, adds an enveloped XML digital signature over the whole document using the
 * certificate's private key, and writes the signed result to a second file. The signature element
 * becomes the last child of the root element, and its KeyInfo carries the X.509 certificate so a
 * verifier can find the public key.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace ALF.TestHarness
{
    internal static class CertificateSigner
    {

        /// <summary>
        /// Signs the XML file.
        /// </summary>
        /// <param name="FileName">Name of the file.</param>
        /// <param name="SignedFileName">Name of the signed file.</param>
        /// <param name="certificate">The certificate.</param>
        public static void SignXmlFile(string FileName, string SignedFileName, X509Certificate2 certificate)
        {
            // Resolvers are turned off on both the document and the reader, so no external
            // resources or DTDs are fetched while loading. Insignificant whitespace is dropped
            // before the digest is taken.
            var doc = new XmlDocument { PreserveWhitespace = false, XmlResolver = null };
            using (var reader = new XmlTextReader(FileName) { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit })
            {
                doc.Load(reader);
            }

            // An empty URI refers to the whole document. The enveloped transform leaves the
            // Signature element out of the digest, which matters because that element is later
            // appended into the same document.
            var dsigReference = new Reference("");
            dsigReference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            var signedXml = new SignedXml(doc)
            {
                SignedInfo = { CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#" },
                SigningKey = certificate.PrivateKey
            };

            signedXml.AddReference(dsigReference);

            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));

            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();

            XmlElement xmlSignatureElement = signedXml.GetXml();
            // AppendChild accepts only nodes owned by doc, so the signature element is imported
            // deeply first.
            doc.DocumentElement.AppendChild(doc.ImportNode(xmlSignatureElement, true));

            // The encoding writes no byte order mark, and with the writer's default formatting no
            // indentation is added to the signed content.
            var xmlTextWriter = new XmlTextWriter(SignedFileName, new UTF8Encoding(false));
            
            doc.WriteTo(xmlTextWriter);
            xmlTextWriter.Close();
        }
    }
}
