using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;


namespace TALLENIA.ALF.Core
{
    /// <summary>
    /// Static helper that appends an enveloped XML digital signature to a whole XML file and writes
    /// the result to a second file; the input file is never modified.
    /// </summary>
    public static class CertificateSigner
    {
        /// <summary>
        /// Signs the XML file specified using the supplied digital certificate and saves the 
        /// signed XML to SignedFileName.
        /// Appends an XmlDSIG signature to the XML document element of an xml 
        /// file. Adapted from http://msdn.microsoft.com/en-us/library/dd465546.aspx.
        /// </summary>
        /// <param name="FileName">The name of the file that contains the XML document to sign. </param>
        /// <param name="SignedFileName">The name of the file the signed XML document is saved to.</param>
        /// <param name="certificate">Certificate to sign the XML file with. If certificate does not contain a private key, an ArgumentException is thrown.</param>
        public static void SignXmlFile(string FileName, string SignedFileName, X509Certificate2 certificate)
        {
            // Checked first so that a certificate without a private key fails before any file is
            // read.
            if (!certificate.HasPrivateKey)
            {
                throw new System.ArgumentException("Certificate does not have a private key.", "certificate");
            }

            // Create a new XML document.
            var doc = new XmlDocument { PreserveWhitespace = false };

            // Load the passed XML file using its name.
            using (var reader = XmlReader.Create(FileName))
            {
                // Whitespace is dropped on load, so the digest is computed over the document
                // without insignificant whitespace.
                doc.Load(reader);
            }


            // Create a reference to be signed. Pass "" to specify that all of the current XML document should be signed.
            var reference = new System.Security.Cryptography.Xml.Reference("");

            // Add an enveloped transformation to the reference.
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());

            // Create a SignedXml object.
            // Use the canonicalization method specified by ALDETIX
            System.Security.Cryptography.Xml.SignedXml signedXml = new System.Security.Cryptography.Xml.SignedXml(doc)
            {
                SignedInfo = {CanonicalizationMethod = @"http://www.w3.org/2001/10/xml-exc-c14n#"}
            };


            // Add the key to the SignedXml document.
            RSA privateKey = certificate.GetRSAPrivateKey();
            // GetRSAPrivateKey returns an RSA key only, so this path signs with RSA certificates.
            signedXml.SigningKey = privateKey;

            // Add the reference to the SignedXml object.
            signedXml.AddReference(reference);

            // Add X509Certificate to KeyInfo because ALDETIX expect it.
            var keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
            // The public certificate is embedded so a receiver can verify the signature without a
            // separate copy of the certificate.
            keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(certificate));

            // Add the KeyInfo object to the SignedXml object.
            signedXml.KeyInfo = keyInfo;

            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the signature XML and add it to the Document element.
            var xmlDigitalSignature = signedXml.GetXml();
            // The signature has to be appended only after ComputeSignature; the enveloped
            // transform strips it out again when the digest is checked.
            doc.DocumentElement.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

            // Save the signed XML document to a file specified using the passed string.
            // UTF-8 without a byte order mark, and not indented: whitespace added on output would
            // change the signed content, which was loaded without it.
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = false
            };
            // An existing file at the signed path is overwritten.
            using (var writer = XmlWriter.Create(SignedFileName, settings))
            {
                doc.WriteTo(writer);
            }
        }
    }
}
