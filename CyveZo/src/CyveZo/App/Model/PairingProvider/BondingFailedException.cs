using System;

namespace CyveZo.App.Model.PairingProvider
{
	/// <summary>
	/// Bonding a hearing instrument with the phone failed.
	/// </summary>
	public class BondingFailedException : Exception
	{
		public BondingFailedException(string message)
			: base(message)
		{
		}
	}
}
