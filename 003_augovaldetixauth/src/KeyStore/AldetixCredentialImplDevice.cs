/*
 * A device's stored credential, whose info is always an AldetixCredentialInfoDevice as the public
 * constructor takes it. Copy goes through the private constructor, which builds a new info object
 * and clones the parameters, extensions and protected private keys, so the copy shares none of
 * these with the source. ExtractPublicDetails wraps the credential in the nested
 * AldetixDeviceCredential.
 */
using au.gov.aldetix.auth.CryptoOps;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// A stored credential of a device.
    /// </summary>
    internal class AldetixCredentialImplDevice : AldetixCredentialImpl
    {
        public AldetixCredentialImplDevice(AldetixCredentialInfoDevice info, CredentialRequestParameters parameters, AldetixCredentialExtensions extensions)
            : base(info, parameters, extensions)
        {
        }

        /// <summary>
        /// Builds a new info object from the source's info rather than reusing it, beside the
        /// clones.
        /// </summary>
        private AldetixCredentialImplDevice(AldetixCredentialImplDevice cred)
            : base(new AldetixCredentialInfoDevice((AldetixCredentialInfoDevice)cred.Info), cred.Parameters.Clone(), cred.Extensions.Clone(), cred.ProtectedPrivateKeys.Clone())
        {
        }

        /// <summary>
        /// The cast relies on Info being a device info; any other type throws InvalidCastException.
        /// </summary>
        public string DeviceName { get { return ((AldetixCredentialInfoDevice)Info).DeviceName; } }

        public override CredentialType CredentialType
        {
            get { return CredentialType.DeviceCredential; }
        }

        public override AldetixCredentialImpl Copy()
        {
            return new AldetixCredentialImplDevice(this);
        }

        public override AldetixCredential ExtractPublicDetails()
        {
            return new AldetixDeviceCredential(this);
        }

        /// <summary>
        /// The public details of a device credential.
        /// </summary>
        private class AldetixDeviceCredential : AldetixCredential
        {
            public AldetixDeviceCredential(AldetixCredentialImplDevice cred) : base(cred)
            {
            }
        }
    }
}
