/*
 * Bonds the left and right instruments of a scanned pair one after the other and stores which
 * sides ended up bonded as a user setting. Configuration is parsed from that setting on every
 * read. SetConfiguration writes and flushes it, raising OnPairingChanged only when the stored
 * value changes.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Model.Managers.Scanning;
using Persistence;

namespace CyveZo.App.Model.PairingProvider
{
	/// <summary>
	/// Bonds the found instruments through their BLE devices and keeps which sides are bonded in
	/// the settings.
	/// </summary>
	public class BasePairingProvider : IPairingProvider
	{
		public const string PairingConfigurationKey = "pairingprovider.configuration";

		private readonly IPersistenceManager _persistenceManager;

		public BasePairingProvider(IPersistenceManager persistenceManager)
		{
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
		}

		public event EventHandler OnPairingChanged;

		/// <summary>
		/// An absent or unparsable setting reads as None.
		/// </summary>
		public PairingConfiguration Configuration =>
			Enum.TryParse(_persistenceManager.GetUserSettingAsString(PairingConfigurationKey), out PairingConfiguration configuration)
				? configuration
				: PairingConfiguration.None;

		public virtual async Task CreateBondAsync(BleScanPair bleScanPair, bool isOsSupportingLeAudioCsip)
		{
			if (bleScanPair == null)
			{
				throw new ArgumentNullException(nameof(bleScanPair));
			}

			// Left is bonded before right. If the left bond throws, the right is never tried and
			// no configuration is stored.
			var left = await BondAsync(bleScanPair.LeftHearingInstrument).ConfigureAwait(false);
			var right = await BondAsync(bleScanPair.RightHearingInstrument).ConfigureAwait(false);

			// Example: left bonded and right missing gives Left, and neither side bonded gives
			// None.
			SetConfiguration(left && right ? PairingConfiguration.Both
				: left ? PairingConfiguration.Left
				: right ? PairingConfiguration.Right
				: PairingConfiguration.None);
		}

		/// <summary>Records which sides are bonded and reports a change.</summary>
		protected void SetConfiguration(PairingConfiguration configuration)
		{
			// Comparing with the stored value first avoids writing, flushing and notifying when
			// nothing changed.
			if (configuration == Configuration)
			{
				return;
			}

			_persistenceManager.SetUserSetting(PairingConfigurationKey, configuration.ToString());
			_persistenceManager.FlushUserSettings();
			OnPairingChanged?.Invoke(this, EventArgs.Empty);
		}

		private static async Task<bool> BondAsync(BleScanHiItem item)
		{
			// A null, missing or device-less item counts as not bonded without raising an error,
			// which is how a one-sided pair ends up as Left or Right.
			if (item == null || item.IsMissing || item.Device == null)
			{
				return false;
			}

			// An existing bond is reused instead of being created again.
			if (item.Device.BondedState == BLEBondState.Bonded)
			{
				return true;
			}

			var state = await item.Device.CreateBond().ConfigureAwait(false);
			if (state != BLEBondState.Bonded)
			{
				// Any end state other than Bonded throws instead of returning false, so the caller
				// sees the failed side and state.
				throw new BondingFailedException($"Bonding the {item.Side} hearing instrument ended in state {state}.");
			}

			return true;
		}
	}
}
