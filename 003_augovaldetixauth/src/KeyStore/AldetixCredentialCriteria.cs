/*
 * Predicates that decide which stored credentials a listing returns, all matching the
 * GetCredentialCriteria shape. Each narrower test builds on a broader one, so the deleted check in
 * All carries into User, Device and both valid forms. Only AllIncludeDeleted lets deleted
 * credentials through.
 */
namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// The criteria that pick which stored credentials a listing returns.
    /// </summary>
    internal static class AldetixCredentialCriteria
    {
        /// <summary>
        /// Any method here can be passed where a criterion is expected; true keeps the credential.
        /// </summary>
        public delegate bool GetCredentialCriteria(AldetixCredentialImpl cred);

        public static bool All(AldetixCredentialImpl cred)
        {
            return !cred.IsDeleted;
        }

        public static bool AllIncludeDeleted(AldetixCredentialImpl cred)
        {
            return true;
        }

        public static bool User(AldetixCredentialImpl cred)
        {
            return All(cred) && cred.CredentialType == CredentialType.UserCredential;
        }

        public static bool ValidUser(AldetixCredentialImpl cred)
        {
            // Valid adds cred.IsValid on top of User, so a deleted credential fails even if valid.
            return User(cred) && cred.IsValid;
        }

        public static bool Device(AldetixCredentialImpl cred)
        {
            return All(cred) && cred.CredentialType == CredentialType.DeviceCredential;
        }

        public static bool ValidDevice(AldetixCredentialImpl cred)
        {
            return Device(cred) && cred.IsValid;
        }
    }
}
