/*
 * Wraps one discovered GATT service, building a BLEDroidCharacteristics for each of its
 * characteristics up front and keeping the first per UUID. Lookups are served from that map, and
 * on disconnect every characteristic is told before the map is dropped.
 */
namespace CyveZo.App.BLE.Droid
{
	using CyveZo.App.Common;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using bt = Android.Bluetooth;

	internal class BLEDroidService : IBLEService
	{
		private readonly bt.BluetoothGattService _service;
		private readonly BLEDroidDevice _owner;

		private Dictionary<Guid, BLEDroidCharacteristics> _characteristics = new Dictionary<Guid, BLEDroidCharacteristics>();

		public BLEDroidService(BLEDroidDevice owner, bt.BluetoothGattService service)
		{
			this._owner = owner;
			this._service = service;

			foreach (var c in service.Characteristics.Select((bt.BluetoothGattCharacteristic c) => new BLEDroidCharacteristics(owner, this, c)))
			{
				if (!_characteristics.ContainsKey(c.UUID))
				{
					_characteristics.Add(c.UUID, c);
				}
			}
		}

		/// <summary>
		/// A null or empty filter returns all characteristics; otherwise the found ones in the
		/// requested order with unknown UUIDs skipped. The task is already complete, since nothing
		/// here waits.
		/// </summary>
		public Task<List<IBLECharacteristics>> DiscoverCharacteristics(List<Guid> characteristicsUUID)
		{
			if (characteristicsUUID == null || characteristicsUUID.Count == 0)
			{
				return Task.FromResult(new List<IBLECharacteristics>(_characteristics.Values)); // all of them
			}
			else
			{
				var list = new List<IBLECharacteristics>();

				foreach (var uuid in characteristicsUUID)
				{
					if (_characteristics.TryGetValue(uuid, out var bLEDroidCharacteristics))
					{
						list.Add(bLEDroidCharacteristics);
					}
				}

				return Task.FromResult(list);
			}
		}

		public Guid UUID
		{
			get
			{
				// Converts Android's UUID through its string form, parsed on each read.
				return Guid.Parse(_service.Uuid.ToString());
			}
		}

		public string Name
		{
			get
			{
				return UUID.ToString();
			}
		}

		public IBLEDevice Device
		{
			get
			{
				return _owner;
			}
		}

		public List<IBLECharacteristics> Characteristics
		{
			get
			{
				return new List<IBLECharacteristics>(_characteristics.Values);
			}
		}

		/// <summary>
		/// BLEDroidDevice.StateChanged calls this for each service just before it clears its own
		/// service map.
		/// </summary>
		internal void Disconnected()
		{
			// tell each characteristic that we have disconnected
			foreach (var c in _characteristics.Values)
			{
				c.Disconnected();
			}

			_characteristics = null;
		}
	}
}
