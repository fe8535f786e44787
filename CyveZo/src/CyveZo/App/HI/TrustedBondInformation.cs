namespace CyveZo.App.HI
{
	/// <summary>
	/// The keys of the trusted bond between the app and one hearing instrument.
	/// </summary>
	public struct TrustedBondInformation
	{
		public TrustedBondInformation(byte[] bondKey, byte[] bondIdentity)
		{
			BondKey = bondKey;
			BondIdentity = bondIdentity;
		}

		public byte[] BondKey { get; set; }

		public byte[] BondIdentity { get; set; }
	}
}
