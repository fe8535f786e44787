using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.BLE
{
    public interface IBLECharacteristics
    {
        /// <summary>
        /// Raised when the value changes (a notification or a completed read).
        /// </summary>
        event CharacteristicChanged OnCharacteristicChanged;

        Guid UUID { get; }

        string Name { get; }

        IBLEService Service { get; }

        /// <summary>
        /// The last value read, written or notified.
        /// </summary>
        byte[] Data { get; }

        BLEProperty Properties { get; }

        List<IBLEDescriptor> Descriptors { get; }

        Task<BLEStatusCode> Read();

        Task<BLEStatusCode> Write(byte[] data, bool reliable = false);

        Task<BLEStatusCode> Write(DataToWrite dataSource, bool reliable = false);

        Task<List<IBLEDescriptor>> DiscoverDescriptors();
    }

    public interface IBLEDescriptor
    {
        Guid UUID { get; }

        IBLECharacteristics Characteristic { get; }
    }
}
