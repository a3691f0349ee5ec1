/*
 * Drives the renewal of one stored credential in two steps that must run in order.
 * GenerateSendData builds fresh request parameters and the signed request text, keeping the
 * parameters in _parameters. ProcessReceiveData then feeds the answer into those same parameters
 * and builds the renewed credential with the old identity fields and cloned extensions. Calling
 * ProcessReceiveData first leaves _parameters null. Status is set here only to New and Processed;
 * the public setter lets callers record the other stages.
 */
using System.Security;
using au.gov.aldetix.auth.CryptoOps;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// The renewal request of one credential: a new key pair and certificate request, signed with
    /// the credential's current key, and the renewed credential made from the answer.
    /// </summary>
    internal class AldetixCredentialRequest
    {
        /// <summary>
        /// Stages of a request, from creation to the renewed credential being saved.
        /// </summary>
        public enum eStatus
        {
            New,
            Sent,
            SendError,
            Received,
            ReceiveError,
            Processed,
            PendingSave,
            Saved
        }

        private readonly AldetixCredentialImpl _cred;
        private readonly SecureString _password;
        private CredentialRequestParameters _parameters;

        public AldetixCredentialRequest(AldetixCredentialImpl cred, SecureString password)
        {
            _cred = cred;
            // A copy is kept so the request still holds the password after the caller disposes its
            // own SecureString.
            _password = password.Copy();
            Status = eStatus.New;
            // Links the credential back to this request.
            cred.Request = this;
        }

        public string Alias { get { return _cred.Alias; } }

        public eStatus Status { get; set; }

        /// <summary>
        /// The renewed credential, once an answer has been processed.
        /// </summary>
        public AldetixCredentialImpl AldetixResponseCredential { get; private set; }

        public string GenerateSendData()
        {
            // User and device credentials need different identity fields in the new request, so
            // the type picks the generator.
            if (_cred.CredentialType == CredentialType.UserCredential)
            {
                AldetixCredentialImplUser user = (AldetixCredentialImplUser)_cred;
                _parameters = RequestOperations.GenerateUserRequest(user.GivenNames, user.FamilyName, user.OrganisationAbn, user.PersonID, _password, _cred.Salt);
            }
            else
            {
                _parameters = RequestOperations.GenerateDeviceRequest(((AldetixCredentialImplDevice)_cred).DeviceName, _cred.OrganisationAbn, _password, _cred.Salt);
            }
            // Signs with the credential's current certificate collection and its current encrypted
            // private key, opened with the same password.
            byte[] cmsB64 = RequestOperations.GenerateCmsb64Request(_parameters, _cred.PublicCertificate.CertificateCollection, _cred.ProtectedPrivateKeys.Current.EncryptedPrivateKeyInfo, _password);
            // The certificate type letter sent is U for a user credential and D for anything else.
            string credentialType = (_cred.CredentialType == CredentialType.UserCredential ? CertificateType.U : CertificateType.D).ToString();
            return CredentialRequestParameters.GenerateSendData(Alias, credentialType, RequestOperations.GenerateP7cb64(cmsB64));
        }

        public void ProcessReceiveData(CredentialRequestResponseData data)
        {
            // Depends on _parameters from GenerateSendData; the answer completes the key pair
            // generated there.
            _parameters.SetResponseData(data);
            // The renewed credential gets its own copy of the extensions.
            AldetixCredentialExtensions extensions = _cred.Extensions.Clone();
            if (_cred.CredentialType == CredentialType.UserCredential)
            {
                AldetixCredentialImplUser user = (AldetixCredentialImplUser)_cred;
                // The same alias, ABN and identity fields are carried over.
                AldetixResponseCredential = new AldetixCredentialImplUser(new AldetixCredentialInfoUser(Alias, user.OrganisationAbn, user.GivenNames, user.FamilyName, user.PersonID), _parameters, extensions);
            }
            else
            {
                AldetixResponseCredential = new AldetixCredentialImplDevice(new AldetixCredentialInfoDevice(Alias, _cred.OrganisationAbn, ((AldetixCredentialImplDevice)_cred).DeviceName), _parameters, extensions);
            }
            Status = eStatus.Processed;
        }
    }
}
