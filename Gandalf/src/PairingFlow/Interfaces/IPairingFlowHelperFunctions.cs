/*
 * Contract of pairing-flow queries: bond, scan and OS-level pairing flags, async MFi connection
 * checks, counts and names, an OS capability flag and a setting reset.
 */
using System.Threading.Tasks;

namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowHelperFunctions
    {
        bool TrustedBondRequired { get; }

        bool UseScanForDiscovery { get; }

        bool AnyHearingInstrumentsPairedAtOSLevel { get; }

        bool AnyHearingAidsInMFiSettings { get; }

        Task<bool> AllMFiDevicesAreConnectedAsync();

        Task<int> CountMFiDevicesConnectedAsync();

        Task<string> MFiDeviceNameAsync();

        bool IsOsSupportingLeAudioCSIP { get; }

        void RestartSuggestedAppRejectedSetting();

    }
}
