namespace au.gov.aldetix.auth.KeyStore
{
	/// <summary>
	/// Adds the person's names and ID to the alias and organisation ABN held by the base class.
	/// </summary>
	internal class AldetixCredentialInfoUser : AldetixCredentialInfo, IAldetixCredentialInfoUser
	{
		private string _givenNames;
		private string _familyName;
		private string _personID;

		public AldetixCredentialInfoUser(string alias, string abn, string givenNames, string familyName, string personID) : base(alias, abn)
		{
			_givenNames = givenNames;
			_familyName = familyName;
			_personID = personID;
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
	}
}
