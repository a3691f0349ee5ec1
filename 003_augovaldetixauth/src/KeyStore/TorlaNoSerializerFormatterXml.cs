using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using au.gov.aldetix.auth.Cfg;
using au.gov.aldetix.auth.CryptoOps;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using au.gov.aldetix.auth.KeyStore.Generated;

namespace au.gov.aldetix.auth.KeyStore
{
    internal class TorlaNoSerializerFormatterXml : TorlaNoSerializerFormatter
    {
        public TorlaNoSerializerFormatterXml(ISerializableStoreExt store)
            : base(store)
        {
        }

        #region internal operations
        //
        // These schemas could be validated using the XmlValidatingReader.
        //
        private static XmlSchema GetSchema(Assembly a, string xsd)
        {
            // Returns null when the named resource is absent; XmlSchema.Read then fails on the
            // null stream.
            Stream sr = a.GetManifestResourceStream(xsd);
            XmlSchema schema = XmlSchema.Read(sr, null);
            return schema;
        }


        private static void Validate(Stream stream)
        {
            //
            // A MemoryStream wont work for validation by schema eg new MemoryStream(ms.ToArray())
            //
            XmlSchema schema = null;
            //
            // locate the schema in the resources of this assembly
            //
            Assembly a = Assembly.GetAssembly(typeof(AldetixPreferences));
            string[] resourceNames = a.GetManifestResourceNames();

            // When the following code no longer works the best way to solve the problem is to compile the
            // Assembly. Then disassemble the DLL into an IL file and view
            // the list of resourceNames in there together with their assembly locations.

            foreach (string name in resourceNames)
            {
                // Matches by substring because resource names carry a namespace prefix; if several
                // names match, the last one wins.
                if (name.Contains("SBRCredentialStore.xsd"))
                {
                    schema = GetSchema(a, name);
                }
            }
            if (schema == null)
            {
                throw new InternalCodeException("Failed to find internal resource SBRCredentialStore.xsd."); 
            }
            //
            // Validate the memory stream against the schema
            //
            XmlDocument doc = new XmlDocument();
            // Without a resolver, external entities and DTD references are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.Load(stream);
            doc.Schemas.Add(schema);      
            doc.Validate(null);          
            // Loading consumes the stream, so it is rewound so that a later reader starts from the
            // beginning; the stream must therefore be seekable.
            stream.Seek(0, System.IO.SeekOrigin.Begin);      
        }
        #endregion

        protected override bool Read(Stream stream)
        {
            // Set to true when stale previous keys were dropped, so the caller knows to rewrite
            // the file.
            bool modifiedOnLoad = false;	// Has the data been changed on reading the data from disk

			// Our data classes are all readonly and cannot be inherited to add additional behaviour		
			// so we create the data structure returned by the serializer and apply our own operations to
			// our internal working data structures.

            XmlSerializer xs = new XmlSerializer(typeof(credentialStore));
			credentialStore cs = (credentialStore)xs.Deserialize(stream);

			// populate our dictionary from the credentials sequence

			// Read in the credential store level salt
			Store.KeyStoreSalt = cs.salt;
            Store.StoreExtensions = cs.storeExtensions;
			
			// The file may contain no credentials so we need to test for null first.
			if (cs.credentials.credential != null)
			{
                foreach (credentialStoreCredentialsCredential cscc in cs.credentials.credential)
				{
					// If the credential in the file does not have a credential salt specified (ie) it is empty
					// then populate it from the credential store level information.
					if (cscc.credentialSalt == null) 
					{
						// Credentials without their own salt use the store salt, both for the
						// integrity check and for their extensions.
						cscc.credentialSalt = Store.KeyStoreSalt;
					}

                    // Throws on an integrity mismatch, which stops the whole load instead of
                    // skipping this credential.
                    AldetixCredentialImpl aldetixCredential = generateAldetixCredential(cscc, ref modifiedOnLoad);
                    Store.AddNew(aldetixCredential);
				}
			}

            return modifiedOnLoad;
        }

        private static bool hasRequestToSave(AldetixCredentialImpl aldetixCredential)
        {
            return aldetixCredential.Request != null
                && (aldetixCredential.Request.Status == AldetixCredentialRequest.eStatus.PendingSave
                    || aldetixCredential.Request.Status == AldetixCredentialRequest.eStatus.Saved);
        }


        /// <summary>
        /// When writing out the content to the stream we want to avoid writing a cleanup
        /// and take the opportunity to null out any values that don't need to be there.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="aldetixCredentials"></param>
        protected override void Write(Stream stream, Dictionary<string, AldetixCredentialImpl>.ValueCollection aldetixCredentials)
        {
            credentialStore credentialStore = new credentialStore();
            credentialStore.salt = Store.KeyStoreSalt;
            credentialStore.storeExtensions = Store.StoreExtensions;
            credentialStore.credentials = new credentialStoreCredentials();

            // Populate each credential/certifcate into the credential store credentials 
            credentialStoreCredentialsCredential[] credentials = new credentialStoreCredentialsCredential[aldetixCredentials.Count];
            // The array is sized for every credential, so a deleted credential leaves a trailing
            // null slot after the filled ones.
            credentialStore.credentials.credential = credentials;

            int i = 0;
            foreach (AldetixCredentialImpl credential in aldetixCredentials)
            {
                if (!credential.IsDeleted)
                {
                    // This stream will be null if there are no pending changes to save.
                    // Therefore this number may not be all the credentials in the store - 
                    // just the ones in a state that required saving.
                    if (hasRequestToSave(credential))
                    {
                        // add this credential off hte request to the extensions before generating the store credential
                        credential.Request.AldetixResponseCredential.Extensions.AddPreviousKey(credential.ProtectedPrivateKeys.Original, credential.PublicCertificate, Store.Config.PreviousKeyRetentionMinutes);
                        // With a saved renewal, the old key is first moved into the new
                        // credential's extensions and the new credential is written in place of
                        // the old.
                        credentials[i] = generateStoreCredential(credential.Request.AldetixResponseCredential);
                        credential.Request.Status = AldetixCredentialRequest.eStatus.Saved;
                    }
                    else
                    {
                        credentials[i] = generateStoreCredential(credential);
                    }
                    i++;
                }
            }

            // this one we have in memory only.
            // Now that we have updated the c in memory we can save to the output stream

            XmlSerializer xs = new XmlSerializer(typeof(credentialStore));
            xs.Serialize(stream, credentialStore);
        }

        /// <summary>
        /// Generate an aldetixCredential from the generated credentialStoreCredential.
        /// </summary>
        /// <param name="cscc">Credential from the credential store that was generated by serialization.</param>
        /// <param name="modifiedOnLoad">Modified on load flag, set when stale extensions were dropped.</param>
        /// <returns>An AldetixCredential object that was populated by the credential store credential.</returns>
        private static AldetixCredentialImpl generateAldetixCredential(credentialStoreCredentialsCredential cscc, ref bool modifiedOnLoad)
        {

            //
            // Validate the integrity value
            // 

            if (!validateIntegrityValue(cscc))
            {
                // Checked before anything else is built, so a tampered credential never reaches
                // the store.
                throw new InvalidIntegrityValueException();
            }

            // convert the integrity value into a type so we need to decode it
            StoreCredentialType storeCredentialType = (StoreCredentialType)Enum.Parse(typeof(StoreCredentialType), cscc.credentialType);

            AldetixCredentialImpl newAldetixCredential = null;

            // The stored integrity value is passed on as is; when saving, generateStoreCredential
            // reuses it as long as it is not null.
            CredentialRequestParameters crp = new CredentialRequestParameters(new P7C(cscc.publicCertificate), new P8(cscc.protectedPrivateKey), cscc.credentialSalt,
                cscc.notBefore, cscc.notAfter, cscc.legalName,
                cscc.serialNumber, cscc.sha1fingerprint,
                cscc.integrityValue, cscc.creationDate);

            // createdIAldetixCredential with emtpy extensions
            AldetixCredentialExtensions extensions = new AldetixCredentialExtensions(cscc.credentialExtensions, cscc.credentialSalt);
			// Dropping stale keys changes what would be written, so the load is reported as
			// modified.
			if (extensions.IsStale) {
				modifiedOnLoad = true;
			}
			  
            // invoke constructor for AldetixCredential based on credential type
            switch (storeCredentialType)
            {
                case StoreCredentialType.U:
                    newAldetixCredential = new AldetixCredentialImplUser(new AldetixCredentialInfoUser(cscc.id, cscc.abn, cscc.name1, cscc.name2, cscc.personId), crp, extensions);
                    break;

                case StoreCredentialType.D:
                    newAldetixCredential = new AldetixCredentialImplDevice(new AldetixCredentialInfoDevice(cscc.id, cscc.abn, cscc.name1), crp, extensions);
                    break;
                default:
                    throw new InvalidCredentialTypeException();
            }

            return newAldetixCredential;
        }

        /// <summary>
        /// Generates a credential for a credential store using a populated aldetixCredential.
        /// </summary>
        /// <param name="aldetixCred">A populated aldetixCredential object.</param>
        /// <returns>A credential using credential store data structures.</returns>
        private static credentialStoreCredentialsCredential generateStoreCredential(AldetixCredentialImpl aldetixCred)
        {
            credentialStoreCredentialsCredential cscc = new credentialStoreCredentialsCredential();            
            cscc.abn = aldetixCred.OrganisationAbn;
            cscc.id = aldetixCred.Alias;
            cscc.credentialSalt = aldetixCred.Salt;
            cscc.protectedPrivateKey = aldetixCred.ProtectedPrivateKeys.Original.ByteArray;
            cscc.publicCertificate = aldetixCred.PublicCertificate.ByteArray;
            cscc.credentialType = CredentialTypeToStoreCredentialType(aldetixCred.CredentialType).ToString();
            if (aldetixCred.CredentialType == CredentialType.UserCredential)
            {
                AldetixCredentialImplUser aldetixUser = aldetixCred as AldetixCredentialImplUser;
                cscc.name1 = aldetixUser.GivenNames;
                cscc.name2 = aldetixUser.FamilyName;
                cscc.personId = aldetixUser.PersonID;
            }
            else
            {
                AldetixCredentialImplDevice aldetixDevice = aldetixCred as AldetixCredentialImplDevice;
                cscc.name1 = aldetixDevice.DeviceName;
                // Devices get empty strings rather than null for name2 and personId.
                cscc.name2 = cscc.personId = string.Empty;
            }


            cscc.legalName = aldetixCred.LegalName;
            cscc.creationDate = aldetixCred.CreationDate;
            cscc.credentialExtensions = aldetixCred.Extensions.ConvertToXmlElement();
            cscc.notAfter = aldetixCred.NotAfter;
            cscc.notBefore = aldetixCred.NotBefore;
            cscc.serialNumber = aldetixCred.SerialNumber;
            cscc.sha1fingerprint = aldetixCred.Sha1fingerprint;
            cscc.credentialSalt = aldetixCred.Salt;
            cscc.integrityValue = aldetixCred.IntegrityValue;

            // This will only be null in the case of one being created
            // via the serialization creation method as opposed to one
            // being produced from serialisation.
            if (cscc.integrityValue == null)
            {
                // Only newly created credentials get a fresh HMAC; loaded ones keep the value read
                // from the file.
                cscc.integrityValue = calculateIntegrityValue(cscc);
            }

            return cscc;
        }

        private static byte[] calculateIntegrityValue(credentialStoreCredentialsCredential cscc)
        {
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // The field order here defines the HMAC; changing it or adding a field makes every
                // existing store fail validation. Extensions are not covered; previous keys carry
                // their own HMACs.
                Util.WriteStreamAsBytes(ms, cscc.credentialType.ToString());
                Util.WriteStreamAsBytes(ms, cscc.id);
                Util.WriteStreamAsBytes(ms, cscc.name1);
                Util.WriteStreamAsBytes(ms, cscc.name2);
                Util.WriteStreamAsBytes(ms, cscc.abn);
                Util.WriteStreamAsBytes(ms, cscc.legalName);
                Util.WriteStreamAsBytes(ms, cscc.personId);
                Util.WriteStreamAsBytes(ms, cscc.serialNumber);
                Util.WriteStreamAsBytes(ms, cscc.sha1fingerprint);
                Util.WriteStreamAsBytes(ms, cscc.publicCertificate);
                Util.WriteStreamAsBytes(ms, cscc.protectedPrivateKey);
                data = ms.ToArray();
            }
            // The calculated integrity value if calculated from the credential id, naem1/2 ABN, legalName, personId, serialnumber, sha1fingerprint, public certificate and protected private key and credential salt
            return Util.GenerateHMac(data, cscc.credentialSalt);
            
        }



        /// <summary>
        /// Validate the integrity value of a credentialCollectionCredential by
        /// calculatin the integrity value of the object and comparing it to the
        /// on already in the object (if it exists).
        /// </summary>
        /// <param name="cscc">Credential info to validate.</param>
        /// <returns>True if the values are equal, false otherwise.</returns>
        private static bool validateIntegrityValue(credentialStoreCredentialsCredential cscc)
        {
            Byte[] calculatedIntegrityValue = calculateIntegrityValue(cscc);

            return Util.EqualsByteArray(cscc.integrityValue, calculatedIntegrityValue);

        }

        private static StoreCredentialType CredentialTypeToStoreCredentialType(CredentialType credentialType)
        {
            // Takes the first letter of the enum name, e.g. USER gives U and DEVICE gives D; a
            // type with any other initial makes Enum.Parse throw.
            return (StoreCredentialType)Enum.Parse(typeof(StoreCredentialType), (credentialType.ToString())[0].ToString());
        }

        private enum StoreCredentialType
        {
            U,
            D
        }

    }
}
