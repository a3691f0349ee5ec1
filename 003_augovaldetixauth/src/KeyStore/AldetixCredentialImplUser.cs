/*
 * A person's stored credential, exposing the given names, family name and person ID from its
 * AldetixCredentialInfoUser. Copy uses the private constructor, which clones the parameters,
 * extensions and protected private keys. ExtractPublicDetails returns an AldetixUserCredential
 * built from this credential.
 */
using au.gov.aldetix.auth.CryptoOps;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// A stored credential of a person.
    /// </summary>
    internal class AldetixCredentialImplUser : AldetixCredentialImpl
    {
        public AldetixCredentialImplUser(AldetixCredentialInfoUser info, CredentialRequestParameters parameters, AldetixCredentialExtensions extensions)
            : base(info, parameters, extensions)
        {
        }

        /// <summary>
        /// Passes the source's Info object itself, so the copy and the source share one info
        /// instance.
        /// </summary>
        private AldetixCredentialImplUser(AldetixCredentialImplUser cred)
            : base(cred.Info, cred.Parameters.Clone(), cred.Extensions.Clone(), cred.ProtectedPrivateKeys.Clone())
        {
        }

        /// <summary>
        /// Info must be an AldetixCredentialInfoUser, as the public constructor ensures, or this
        /// cast throws.
        /// </summary>
        private AldetixCredentialInfoUser UserInfo { get { return (AldetixCredentialInfoUser)Info; } }
        public string GivenNames { get { return UserInfo.GivenNames; } }
        public string FamilyName { get { return UserInfo.FamilyName; } }
        public string PersonID { get { return UserInfo.PersonID; } }

        public override CredentialType CredentialType
        {
            get { return CredentialType.UserCredential; }
        }

        public override AldetixCredentialImpl Copy()
        {
            return new AldetixCredentialImplUser(this);
        }

        public override AldetixCredential ExtractPublicDetails()
        {
            return new AldetixUserCredential(this);
        }
    }
}
