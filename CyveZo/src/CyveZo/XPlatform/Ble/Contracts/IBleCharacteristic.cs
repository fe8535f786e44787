/*
 * Contracts for a GATT characteristic and its descriptors. Each object knows its parent, so a
 * characteristic leads back through Service to its device. Notifications and indications are
 * switched on with the Enable methods and arrive through the matching events; Read answers the
 * bytes, and Write takes a flag that selects write-without-response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts.Events;

namespace CyveZo.XPlatform.Ble.Contracts
{
    public interface IBleCharacteristic
    {
        Uuid Uuid { get; }

        IReadOnlyCollection<byte> Value { get; }

        IBleService Service { get; }

        IReadOnlyList<IBleDescriptor> Descriptors { get; }

        /// <summary>
        /// Holds the CharProperties flags; RemoteCommunicationPeripheral sends them to the remote
        /// party cast to int.
        /// </summary>
        CharProperties Properties { get; }

        bool CanRead { get; }

        bool CanWrite { get; }

        bool CanWriteWithoutResponse { get; }

        bool CanNotify { get; }

        bool CanIndicate { get; }

        bool NotificationsEnabled { get; }

        bool IndicationsEnabled { get; }

        event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

        event EventHandler<IndicationReceivedEventArgs> IndicationReceived;

        Task EnableNotifications();

        Task DisableNotifications();

        Task EnableIndications();

        Task DisableIndications();

        Task<IEnumerable<IBleDescriptor>> DiscoverDescriptors(params Uuid[] uuids);

        Task<byte[]> Read();

        Task Write(byte[] value, bool writeWithoutResponse);
    }

    public interface IBleDescriptor
    {
        Uuid Uuid { get; }

        IReadOnlyCollection<byte> Value { get; }

        IBleCharacteristic Characteristic { get; }

        Task<byte[]> Read();

        Task Write(byte[] value, bool writeWithoutResponse);
    }
}
