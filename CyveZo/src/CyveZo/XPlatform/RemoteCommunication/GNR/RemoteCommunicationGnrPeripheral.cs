/*
 * Peripheral role that describes each found device by asking the hearing instrument identity
 * provider for its identity and returning the result as a plain object, which
 * RemoteCommunicationPeripheral attaches to its device-found message.
 */
using System;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.RemoteCommunication.Domain.Peripheral;
using CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider;

namespace CyveZo.XPlatform.RemoteCommunication.GNR
{
    /// <summary>
    /// Shares hearing instruments: each device found is described by its instrument identity.
    /// </summary>
    public class RemoteCommunicationGnrPeripheral : IPeripheralRole
    {
        private readonly IHearingInstrumentIdentityProvider _identityProvider;

        public RemoteCommunicationGnrPeripheral(IHearingInstrumentIdentityProvider identityProvider)
        {
            _identityProvider = identityProvider ?? throw new ArgumentNullException(nameof(identityProvider));
        }

        public async Task<object> DescribeDevice(IBleDevice device)
        {
            // Provider errors propagate to the caller; RemoteCommunicationPeripheral catches them
            // and sends the device without a description.
            return await _identityProvider.GetHearingInstrumentIdentity(device).ConfigureAwait(false);
        }
    }
}
