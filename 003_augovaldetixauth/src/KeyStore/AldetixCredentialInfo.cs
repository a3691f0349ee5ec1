/*
 * Holds a credential's alias and organisation ABN, both fixed at construction, and renders them as
 * one text line. Subtypes can use the protected Seperator to add their own fields in the same
 * format.
 */
namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// The alias and organisation ABN of a stored credential.
    /// </summary>
    internal class AldetixCredentialInfo : IAldetixCredentialInfo
    {
        private string _alias;
        private string _organisationAbn;

        public AldetixCredentialInfo(string alias, string abn)
        {
            _alias = alias;
            _organisationAbn = abn;
        }

        public string Alias
        {
            get { return _alias; }
        }

        public string OrganisationAbn
        {
            get { return _organisationAbn; }
        }

        protected static string Seperator
        {
            get { return "; "; }
        }

        public override string ToString()
        {
            // For alias "x" and ABN "y" this gives "Alias=x; OrganisationAbn=y".
            return "Alias=" + Alias + Seperator + "OrganisationAbn=" + OrganisationAbn;
        }
    }
}
