/*
 * Holds the localized texts for an MFi hearing-instrument screen, chosen by whether the pairing
 * provider's configuration is Both (binaural wording) or anything else (monaural wording). The
 * constructor fills in the side and the not-connected default name and description. UpdateAsync
 * later asks the helper functions for the device name and connection state, and swaps in texts
 * that carry the name when one is available. The description built on update depends on the name
 * set just before it, so the two are refreshed as a pair.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using PairingFlowMfiSide = Gandalf.PairingFlow.ViewModels.PairingFlowViewModelParameters.PairingFlowMfiSide;
using CyveZo.App.Model.PairingProvider;

namespace Gandalf.PairingFlow.ViewModels
{
    internal class MFiInfo
    {
        private readonly IPairingProvider _pairingProvider;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;

        public StringsIds HearingInstrumentName { get; internal set; }

        public StringsIds ConnectionState { get; set; }

        public StringsIds Title => new StringsIds("EntryFlowMFiBinauralTitle");

        public StringsIds Description { get; internal set; }

        public PairingFlowMfiSide MfiSide { get; internal set; }

        /// <summary>
        /// MfiSide is computed only here, so it reflects the configuration at construction, while
        /// the name and description methods reread the configuration on each call.
        /// </summary>
        public MFiInfo(IPairingProvider pairingProvider, IPairingFlowHelperFunctions pairingFlowHelperFunctions)
        {
            _pairingProvider = pairingProvider;
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions ?? throw new System.ArgumentNullException(nameof(pairingFlowHelperFunctions));
            SetMFiSide();
            SetDefaultMFiDeviceName();
            SetDefaultDescription();
        }

        /// <summary>
        /// Both helper queries finish before any property changes. A null name keeps the current
        /// name and description, but the connection state is replaced on every call.
        /// </summary>
        public async Task UpdateAsync()
        {
            var hiName = await _pairingFlowHelperFunctions.MFiDeviceNameAsync();
            var isConnected = await _pairingFlowHelperFunctions.AllMFiDevicesAreConnectedAsync();
            if (hiName != null)
            {
                UpdateMFiDeviceName(hiName);
                // Must follow UpdateMFiDeviceName, because the description text embeds
                // HearingInstrumentName.Text.
                UpdateDescription();
            }
            UpdateConnectionState(isConnected);
        }

        private void SetMFiSide()
        {
            switch (_pairingProvider.Configuration)
            {
                case PairingConfiguration.Both:
                    MfiSide = PairingFlowMfiSide.Both;
                    break;
                case PairingConfiguration.Left:
                    MfiSide = PairingFlowMfiSide.Left;
                    break;
                case PairingConfiguration.Right:
                    MfiSide = PairingFlowMfiSide.Right;
                    break;
                // Any other configuration leaves MfiSide at its previous value, which on
                // construction is the enum's default.
                default:
                    break;
            }
        }

        private void SetDefaultMFiDeviceName()
        {
            HearingInstrumentName = _pairingProvider.Configuration == PairingConfiguration.Both
                                        ? new StringsIds("EntryFlowMFiBinaural")
                                        : new StringsIds("EntryFlowMFiMonaural");
        }

        private void SetDefaultDescription()
        {
            Description = _pairingProvider.Configuration == PairingConfiguration.Both
                                        ? new StringsIds("EntryFlowMFiBinauralBodyNotConnected")
                                        : new StringsIds("EntryFlowMFiMonauralBodyNotConnected");
        }

        private void UpdateMFiDeviceName(string name)
        {
            HearingInstrumentName = _pairingProvider.Configuration == PairingConfiguration.Both
                                        ? new StringsIds("EntryFlowMFiBinaural", name)
                                        : new StringsIds("EntryFlowMFiMonaural", name);
        }

        private void UpdateDescription()
        {
            // Loads the body text for the configuration and replaces the [HI NAME] placeholder
            // with the current name text, so a body "Connect [HI NAME]" with name text "X" becomes
            // "Connect X".
            Description = _pairingProvider.Configuration == PairingConfiguration.Both
                                    ? new StringsIds("EntryFlowMFiBinauralBody", new StringsIds("EntryFlowMFiBinauralBody").Text.Replace("[HI NAME]", HearingInstrumentName.Text))
                                    : new StringsIds("EntryFlowMFiBinauralBody", new StringsIds("EntryFlowMFiMonauralBody").Text.Replace("[HI NAME]", HearingInstrumentName.Text));
        }

        private void UpdateConnectionState(bool isConnected)
        {
            // Only the all-connected case shows the connected text, and anything less falls back
            // to the paired text.
            ConnectionState = isConnected ? new StringsIds("GCMFiConnected") : new StringsIds("GCMFiPaired");
        }
    }
}
