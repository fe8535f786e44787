/*
 * Contract for a GATT service: it knows its device, lists its characteristics and included
 * services, and discovers them on demand, optionally filtered by UUID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.XPlatform.Ble.Contracts
{
    public interface IBleService
    {
        Uuid Uuid { get; }

        IBleDevice Device { get; }

        IReadOnlyList<IBleCharacteristic> Characteristics { get; }

        IReadOnlyList<IBleService> IncludedServices { get; }

        Task<IEnumerable<IBleCharacteristic>> DiscoverCharacteristics(params Uuid[] uuids);

        Task<IEnumerable<IBleService>> DiscoverIncludedServices();
    }
}
