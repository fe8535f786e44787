using System;
using System.Collections.Generic;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// A GATT service this phone offers to remote devices.
    /// </summary>
    public class BLEService
    {
        public BLEService(Guid uuid, bool isPrimary = true)
        {
            UUID = uuid;
            IsPrimary = isPrimary;
        }

        public Guid UUID { get; }

        public bool IsPrimary { get; }

        public List<Guid> CharacteristicUUIDs { get; } = new List<Guid>();
    }
}
