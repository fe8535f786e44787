/*
 * Answers pairing-flow questions by delegating to the connection manager, persistence manager,
 * pairing provider and BLE manager, so callers read single properties and methods instead of
 * reaching into those services. The MFi device queries ask the BLE manager for devices filtered by
 * the GNConstants.LeaService identifier, and derive either a count or a name from the returned
 * list. AllMFiDevicesAreConnectedAsync compares that count with the number of devices the pairing
 * configuration implies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Extensions;
using H.Mobile;
using Persistence;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.PairingProvider;
using PairingConfiguration = CyveZo.App.Model.PairingProvider.PairingConfiguration;

namespace Gandalf.PairingFlow
{
    /// <summary>
    /// This class will be injected in the model (instead of providing direct interface to gandalf parts).
    /// </summary>
    public class PairingFlowHelperFunctions : Interfaces.IPairingFlowHelperFunctions
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowHelperFunctions>();
        private readonly IConnectionManager _connectionManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IPairingProvider _pairingProvider;
        private readonly IBLEManager _bleManager;

        public PairingFlowHelperFunctions(IConnectionManager connectionManager, IPersistenceManager persistenceManager, IPairingProvider pairingProvider, IBLEManager bleManager)
        {
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _pairingProvider = pairingProvider ?? throw new ArgumentNullException(nameof(pairingProvider));
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
        }

        public bool TrustedBondRequired => _connectionManager.HearingSystemDescriptor.TrustedBondRequired;

        public bool UseScanForDiscovery => _persistenceManager.UseScanForDiscovery();

        public bool AnyHearingInstrumentsPairedAtOSLevel => _connectionManager.AnyHearingInstrumentsPairedAtOSLevel();

        /// <summary>
        /// False on any non-iOS platform whatever the pairing configuration; on iOS it is true for
        /// every configuration except None.
        /// </summary>
        public bool AnyHearingAidsInMFiSettings => H.Mobile.Platform.IsIOS && _pairingProvider.Configuration != PairingConfiguration.None;

        public async Task<int> CountMFiDevicesConnectedAsync()
        {
            // The one-element list restricts retrieval to devices matching GNConstants.LeaService,
            // and the count is taken straight from the returned list.
            List<IBLEDevice> result = await _bleManager.RetrieveDevices(new List<Guid> {GNConstants.LeaService});
            return result.Count;
        }

        public async Task<bool> AllMFiDevicesAreConnectedAsync()
        {
            // The expected count comes from the configuration: None means 0, Both means 2, and any
            // other value means 1.
            int expectedDeviceCount = _pairingProvider.Configuration switch
            {
                PairingConfiguration.None => 0,
                PairingConfiguration.Both => 2,
                _ => 1
            };

            // Requires an exact match, so Both with one device found gives false, and None with no
            // devices found gives true.
            return await CountMFiDevicesConnectedAsync() == expectedDeviceCount;
        }

        public async Task<string> MFiDeviceNameAsync()
        {
            List<IBLEDevice> result = await _bleManager.RetrieveDevices(new List<Guid> {GNConstants.LeaService});
            // Skips devices with null or empty names, and returns null when no device has a name
            // or the list is empty.
            return result.FirstOrDefault(d => !string.IsNullOrEmpty(d.Name))?.Name;
        }

        public bool IsOsSupportingLeAudioCSIP => _bleManager.IsLeAudioConnectionSupported();

        public void RestartSuggestedAppRejectedSetting()
        {
            // Writes false only when the flag is currently set, so nothing is written when it is
            // already false.
            if (_persistenceManager.SuggestedAppRejected())
            {
                _persistenceManager.SuggestedAppRejected(false);
            }
        }
    }
}
