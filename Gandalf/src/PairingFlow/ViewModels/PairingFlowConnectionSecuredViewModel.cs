/*
 * Shows the secured-connection screen. Initialize sets fixed title and body texts and picks an
 * illustration by hearing-instrument type, and the OK button hands control back to the flow by
 * raising the trusted-bond continue event.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowConnectionSecuredViewModel : BasePairingFlowViewModel
    {
        public string SecureImagePath => "icon_shield";

        public PairingFlowConnectionSecuredViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager)
            : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("TrustedBondSecuredConnection");
            Description.Text = new StringsIds("TrustedBondBodyTxt");

            // Only the three listed types have an image; any other value throws ArgumentException
            // during Initialize.
            ImagePath = Parameter.HearingInstrumentType switch
            {
                PairingFlowHearingInstrumentType.RechargeableBehindTheEar => "rechargeables",
                PairingFlowHearingInstrumentType.RechargeableInTheEar => "rechargeables_cic",
                PairingFlowHearingInstrumentType.Replaceable => "replaceable",
                _ => throw new ArgumentException($"Unsuported {nameof(Parameter.HearingInstrumentType)}: {Parameter.HearingInstrumentType}", nameof(Parameter)),
            };
        }

        protected override ButtonViewModel CreatePrimaryButton(MvvmCross.Commands.IMvxCommand command, StringsIds text = null)
        {
            // The caller's text is ignored, so the button always reads ConnectivityButtonOK.
            return base.CreatePrimaryButton(command, new StringsIds("ConnectivityButtonOK"));
        }

        protected override Task DoPrimaryCommand()
        {
            // Hiding the button before raising the event keeps it from being tapped a second time.
            PrimaryActionVisible = false;

            this.PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToCreateTrustedBond();

            return Task.CompletedTask;
        }
    }
}
