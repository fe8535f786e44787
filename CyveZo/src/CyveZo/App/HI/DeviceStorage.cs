/*
 * A single process-wide instance keeps trusted bond information per device UUID in memory only.
 * Every read and write locks the dictionary, so calls from different threads don't interleave.
 */
using System;
using System.Collections.Generic;
using CyveZo.App.BLE;

namespace CyveZo.App.HI
{
	/// <summary>
	/// Keeps what the app knows about each hearing instrument device, by device UUID: here the
	/// trusted bond information.
	/// </summary>
	public class DeviceStorage
	{
		private static readonly DeviceStorage Instance = new DeviceStorage();

		private readonly Dictionary<Guid, TrustedBondInformation> _trustedBonds = new Dictionary<Guid, TrustedBondInformation>();

		public static DeviceStorage GetInstance() => Instance;

		/// <summary>
		/// An unknown device yields null.
		/// </summary>
		public TrustedBondInformation? GetTrustedBondInformation(Guid deviceId)
		{
			lock (_trustedBonds)
			{
				return _trustedBonds.TryGetValue(deviceId, out var information) ? information : null;
			}
		}

		public void SaveTrustedBondInformation(IBLEDevice device, TrustedBondInformation information)
		{
			if (device == null)
			{
				throw new ArgumentNullException(nameof(device));
			}

			lock (_trustedBonds)
			{
				// Saving again for the same UUID replaces the earlier entry.
				_trustedBonds[device.UUID] = information;
			}
		}

		public void ClearTrustedBondInformation(Guid deviceId)
		{
			lock (_trustedBonds)
			{
				// Removing an unknown device does nothing.
				_trustedBonds.Remove(deviceId);
			}
		}
	}
}
