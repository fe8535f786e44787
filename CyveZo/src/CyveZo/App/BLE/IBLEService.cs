/*
 * Describes a GATT service of a remote device, with its owning device and the characteristics that
 * discovery finds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.BLE
{
    public interface IBLEService
    {
        Guid UUID { get; }

        string Name { get; }

        IBLEDevice Device { get; }

        List<IBLECharacteristics> Characteristics { get; }

        Task<List<IBLECharacteristics>> DiscoverCharacteristics(List<Guid> characteristicsUUID);
    }
}
