using System;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts;

namespace CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider
{
    /// <summary>
    /// Tells which hearing instrument a Bluetooth device is.
    /// </summary>
    public interface IHearingInstrumentIdentityProvider : IDisposable
    {
        /// <summary>
        /// The identity of the device, or null when it is not a hearing instrument this provider
        /// knows.
        /// </summary>
        Task<HearingInstrumentIdentity> GetHearingInstrumentIdentity(IBleDevice device);
    }
}
