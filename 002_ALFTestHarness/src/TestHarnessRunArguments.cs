/*
 * Holds the string settings for one run, which Program fills from appSettings; any setting missing
 * from the configuration stays null.
 */
namespace ALF.TestHarness
{
    public class TestHarnessRunArguments
    {
        public string Keystore { get; set; }
        public string AusKeySubjectId { get; set; }
        public string Password { get; set; }
        public string UnsignedXmlFileName { get; set; }
        public string SignedXmlFileName { get; set; }
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string OneTimeToken { get; set; }
    }
}
