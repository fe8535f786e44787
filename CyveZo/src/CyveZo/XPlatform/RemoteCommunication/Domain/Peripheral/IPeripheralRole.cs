using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts;

namespace CyveZo.XPlatform.RemoteCommunication.Domain.Peripheral
{
    /// <summary>
    /// What a peripheral shares about the devices it finds, beyond their Bluetooth data.
    /// </summary>
    public interface IPeripheralRole
    {
        /// <summary>
        /// A description of the device for the remote party; null when there is none.
        /// </summary>
        Task<object> DescribeDevice(IBleDevice device);
    }
}
