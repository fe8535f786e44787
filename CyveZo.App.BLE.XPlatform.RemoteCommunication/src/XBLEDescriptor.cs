/*
 * Wraps a library descriptor to satisfy IBleDescriptor, exposing its UUID and owning
 * characteristic. Value is always empty, and no read or write reaches the device.
 */
using CyveZo.XPlatform.Ble.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    internal class XBLEDescriptor : IBleDescriptor
    {
        readonly XBLECharacteristic owner;
        readonly IBLEDescriptor descriptor;

        public XBLEDescriptor(XBLECharacteristic aOwner, IBLEDescriptor aDescriptor)
        {
            owner = aOwner;
            descriptor = aDescriptor;
        }

        public Uuid Uuid => new Uuid(descriptor.UUID);

        public IReadOnlyCollection<byte> Value => new byte[] { };

        public IBleCharacteristic Characteristic => owner;

        /// <summary>
        /// Always yields a single zero byte; the wrapped descriptor is never read.
        /// </summary>
        public Task<byte[]> Read()
        {
            return Task.FromResult(new byte[] { 0x00 });
        }

        public Task Write(byte[] value, bool writeWithoutResponse)
        {
            return Task.FromResult<object>(null);
        }
    }
}
