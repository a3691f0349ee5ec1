namespace TALLENIA.ALF.Core
{
    /// <summary>
    /// Contains the arguments passed on execution.
    /// </summary>
    public class RunArguments
    {
        /// <summary>
        /// Gets or sets the keystore.
        /// </summary>
        /// <value>The keystore.</value>
        public string Keystore { get; set; }

        /// <summary>
        /// Gets or sets the Ausid.
        /// </summary>
        /// <value>The Ausid.</value>
        public string AusKeySubjectId { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the name of the unsigned XML file.
        /// </summary>
        /// <value>The name of the unsigned XML file.</value>
        public string UnsignedXmlFileName { get; set; }

        /// <summary>
        /// Gets or sets the name of the signed XML file.
        /// </summary>
        /// <value>The name of the signed XML file.</value>
        public string SignedXmlFileName { get; set; }

        /// <summary>
        /// Gets or sets user's email address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets user's first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets user's surname.
        /// </summary>
        public string Surname { get; set; }

        /// <summary>
        /// Gets or sets the generated one-time token
        /// </summary>
        public string OneTimeToken { get; set; }
    }

}
