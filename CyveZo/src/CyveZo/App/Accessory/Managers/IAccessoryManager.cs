using System;
using System.Collections.Generic;
using CyveZo.App.Accessory.Device;

namespace CyveZo.App.Accessory.Managers
{
    /// <summary>
    /// Keeps the accessories the user paired.
    /// </summary>
    public interface IAccessoryManager
    {
        /// <summary>
        /// Raised with the device when a stored accessory got a new name.
        /// </summary>
        event EventHandler<IAccessoryDevice> DeviceRenamed;

        /// <summary>
        /// Raised with the accessory's id when it was deleted.
        /// </summary>
        event EventHandler<Guid> DeviceDeleted;

        IList<IAccessoryDevice> StoredDevices();

        /// <summary>
        /// The stored accessory with the id, or null.
        /// </summary>
        IAccessoryDevice GetDevice(Guid uuid);

        void AddDevice(IAccessoryDevice accessoryDevice);

        void UpdateDevice(IAccessoryDevice accessoryDevice);

        void DeleteDevice(Guid uuid, bool isDemoDevice);
    }
}
