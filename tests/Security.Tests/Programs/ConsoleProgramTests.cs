/*
 * Checks two console programs with one set of tests. Each concrete class hands the abstract base a
 * build folder and an executable name, and xUnit runs every Fact of the base once per concrete
 * class. Each test calls ConsoleProgram.Run with appSettings changes, then checks the printed text
 * and, where one is written, the signed file.
 */
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace Security.Tests.Programs
{
    /// <summary>
    /// The console client (004) with the core library (005), on the sample keystore and lodgement
    /// in stubs/SampleInput, against the lodgement service stand-in.
    /// </summary>
    public class ClientTests : ConsoleProgramTests
    {
        public ClientTests() : base("004_TALLENIAALFClient/bin/Debug/net48", "TALLENIA.ALF.Client.exe") { }
    }

    /// <summary>
    /// The console test harness (002), on its own classes, in the same way.
    /// </summary>
    public class TestHarnessTests : ConsoleProgramTests
    {
        public TestHarnessTests() : base("002_ALFTestHarness/bin/Debug/net48", "ALF.TestHarness.exe") { }
    }

    public abstract class ConsoleProgramTests : TestBase
    {
        private readonly string _bin;
        private readonly string _exe;

        protected ConsoleProgramTests(string bin, string exe)
        {
            _bin = bin;
            _exe = exe;
        }

        private string Run(string password, params string[] settings)
        {
            return ConsoleProgram.Run(_bin, _exe, password, settings);
        }

        internal static void AssertSignatureVerifies(string signedFile)
        {
            // Whitespace is kept as loaded, since reformatting would change the digests that
            // CheckSignature recomputes. A file with no XML-DSig Signature element ends in an
            // exception rather than a false result.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(signedFile);
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(signedXml.CheckSignature());
        }

        [Fact]
        public void SubmitBySubjectId()
        {
            string signed = NewPath("signed.xml");
            // Only the output path changes, so the program uses the subject id already in its
            // config.
            string output = Run("Passw0rd!", "SignedXMLFile", signed);

            Assert.Contains("Successfully processed the request. Response Correlation Id: [", output);
            // The printed correlation id must not be the empty GUID.
            Assert.DoesNotContain("00000000-0000-0000-0000-000000000000", output);
            AssertSignatureVerifies(signed);
        }

        [Fact]
        public void SubmitByName()
        {
            // Blanking the subject id makes the program look the certificate up by name, as the
            // expected output line shows.
            string output = Run("Passw0rd!", "AusKeySubjectId", "", "SignedXMLFile", NewPath("signed.xml"));

            Assert.Contains("Retrieving certificate for [Jane Citizen]", output);
            Assert.Contains("Successfully processed the request.", output);
        }

        [Fact]
        public void BlankUnsignedFileSubmitsNothing()
        {
            string signed = NewPath("signed.xml");
            string output = Run("Passw0rd!", "UnsignedXmlFile", "", "SignedXMLFile", signed);

            Assert.Contains("Unsigned XML file is missing.", output);
            Assert.DoesNotContain("Successfully", output);
            // No signed file may be written when the input path is blank.
            Assert.False(File.Exists(signed));
        }

        [Fact]
        public void CaughtErrorsPrintTheirMessage()
        {
            // These are four separate runs: a wrong password, an unknown subject id, a keystore
            // path that NewPath never creates, and an empty email that the service refuses with a
            // fault whose text must reach the output.
            Assert.Contains("An error occurred with the password used to get the AusKey", Run("Wrong1pass"));
            Assert.Contains("An error occurred trying to load the AusKey you provided.", Run("Passw0rd!", "AusKeySubjectId", "nobody"));
            Assert.Contains("An error occurred while trying to load the certificate store.", Run("Passw0rd!", "KeyStoreFile", NewPath("missing.xml")));
            string fault = Run("Passw0rd!", "EmailAddress", "", "SignedXMLFile", NewPath("signed.xml"));
            // Passing the output as the message shows it when the check fails.
            Assert.True(fault.Contains("An error occurred while trying to invoke the service."), fault);
            Assert.Contains("The email address is empty.", fault);
        }

        [Fact]
        public void MissingAppliesToSettingStopsTheTokenRequest()
        {
            // A null value removes the setting entirely instead of blanking it.
            string output = Run("Passw0rd!", "STSAppliesTo", null, "SignedXMLFile", NewPath("signed.xml"));

            Assert.Contains("STSAppliesTo configuration parameter not found.", output);
            Assert.DoesNotContain("Successfully", output);
        }
    }
}
