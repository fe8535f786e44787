using CyveZo.App.BLE;
using CyveZo.App.Model;

namespace Gandalf.Extensions
{
    public static class BLEManagerExtensions
    {
        extension(IBLEManager bleManager)
        {
            /// <summary>
            /// Connection of the phone's Bluetooth to a hearing system: <c>Connected.For(system).Value</c>.
            /// </summary>
            public BLEConnected Connected => new BLEConnected(bleManager);
        }
    }

    public class BLEConnected
    {
        private readonly IBLEManager _bleManager;

        public BLEConnected(IBLEManager bleManager)
        {
            _bleManager = bleManager;
        }

        public BLEHearingSystemConnection For(IHearingSystem hearingSystem)
            => new BLEHearingSystemConnection(_bleManager, hearingSystem);
    }

    public class BLEHearingSystemConnection
    {
        private readonly IBLEManager _bleManager;
        private readonly IHearingSystem _hearingSystem;

        public BLEHearingSystemConnection(IBLEManager bleManager, IHearingSystem hearingSystem)
        {
            _bleManager = bleManager;
            _hearingSystem = hearingSystem;
        }

        /// <summary>
        /// Bluetooth is on and at least one instrument of the system is connected.
        /// </summary>
        public bool Value => _bleManager.State == BLEState.On && _hearingSystem.AnyConnectedHearingInstruments();
    }
}
