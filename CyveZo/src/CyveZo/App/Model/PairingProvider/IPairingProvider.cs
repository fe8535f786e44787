using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Managers.Scanning;

namespace CyveZo.App.Model.PairingProvider
{
	/// <summary>
	/// Bonds hearing instruments with the phone and knows which are bonded.
	/// </summary>
	public interface IPairingProvider
	{
		PairingConfiguration Configuration { get; }

		event EventHandler OnPairingChanged;

		/// <summary>
		/// Bonds the instruments of the pair that were found. Throws
		/// <see cref="BondingFailedException"/> when one of them does not bond.
		/// </summary>
		Task CreateBondAsync(BleScanPair bleScanPair, bool isOsSupportingLeAudioCsip);
	}
}
