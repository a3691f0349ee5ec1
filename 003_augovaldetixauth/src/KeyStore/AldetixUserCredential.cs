/*
 * Exposes a user credential's given names, family name and person ID as read-only values, copied
 * from an internal user credential.
 */
namespace au.gov.aldetix.auth.KeyStore
{
	public class AldetixUserCredential : AldetixCredential
	{
		private string _givenNames;
		private string _familyName;
		private string _personID;

		/// <summary>
		/// The values are copied once here, so later changes to the source object do not show up in
		/// this instance.
		/// </summary>
		internal AldetixUserCredential(AldetixCredentialImplUser aldetixCredential) : base(aldetixCredential)
		{
			_givenNames = aldetixCredential.GivenNames;
			_familyName = aldetixCredential.FamilyName;
			_personID = aldetixCredential.PersonID;
		}

		public string GivenNames
		{
			get { return _givenNames; }
		}

		public string FamilyName
		{
			get { return _familyName; }
		}

		public string PersonID
		{
			get { return _personID; }
		}

		/// <summary>
		/// Each field is followed by Seperator, so the text ends with a trailing separator after
		/// PersonId.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() +
				"GivenNames=" + GivenNames + Seperator +
				"FamilyName=" + FamilyName + Seperator +
				"PersonId=" + PersonID + Seperator;
		}
	}
}
