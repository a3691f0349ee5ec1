/*
 * Holds a device credential's name alongside the alias and abn kept by the base info, and adds
 * that name to the text form.
 */
namespace au.gov.aldetix.auth.KeyStore
{
	internal class AldetixCredentialInfoDevice : AldetixCredentialInfo, IAldetixCredentialInfoDevice
	{
		private string _deviceName;

		public AldetixCredentialInfoDevice(string alias, string abn, string deviceName) : base(alias, abn)
		{
			_deviceName = deviceName;
		}

		public AldetixCredentialInfoDevice(AldetixCredentialInfoDevice aldetixDeviceCredentialInfo)
			: this(aldetixDeviceCredentialInfo.Alias, aldetixDeviceCredentialInfo.OrganisationAbn, aldetixDeviceCredentialInfo.DeviceName) { }

		public string DeviceName
		{
			get { return _deviceName; }
		}

		/// <summary>
		/// Seperator comes before the device name here, so it joins the name onto the end of the
		/// base text.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() +
				Seperator + "DeviceName=" + DeviceName;
		}
	}
}
