/*
 * Runs the magic-pairing variant of the accessory pairing flow. StartAsync skips directly to the
 * completed screen when demo mode is on or the found device is already magic paired, and otherwise
 * opens the intro. Finishing the intro or the guide leads to the magic-pairing screen, and "show
 * me how" opens the guide with a back button. Success ends on the completed screen, while a
 * failure or a hearing-instrument search timeout opens a modal dialog whose buttons are handled by
 * the base class. The attach and detach overrides call the base first, then add or remove the
 * handlers specific to this flow.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Accessory.Pairing.ViewModels.Dialogs;
using Gandalf.Classes;
using Gandalf.Managers.FlowNavigationManager;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;

namespace Gandalf.Accessory.Pairing.Managers
{
    public class AccessoryPairingFlowNavigationManagerForMagicPairing : AccessoryPairingFlowNavigationManager
    {
        public AccessoryPairingFlowNavigationManagerForMagicPairing(IMvxNavigationService navigationService, IGNPresenter presenter, IAccessoryPairingFlowNavigationEvents flowNavigationEvents) 
            : base(navigationService, presenter, flowNavigationEvents)
        {
        }

        protected override void AttachFlowNavigationEvents()
        {
            base.AttachFlowNavigationEvents();
            // These subscriptions extend the base set; they must be removed one for one in
            // DetachFlowNavigationEvents.
            _flowNavigationEvents.MagicPairingSucceeded += FlowNavigationEvents_MagicPairingSucceeded;
            _flowNavigationEvents.UserTappedDoneWithMagicPairingIntro += FlowNavigationEvents_UserTappedDoneWithMagicPairingIntro;
            _flowNavigationEvents.UserTappedDoneWithMagicPairingGuide += FlowNavigationEvents_UserTappedDoneWithMagicPairingGuide;
            _flowNavigationEvents.UserTappedShowMeHowToEnableMagicPairingMode += FlowNavigationEvents_UserTappedShowMeHowToEnableMagicPairingMode;
            _flowNavigationEvents.MagicPairingFailed += FlowNavigationEvents_MagicPairingFailed;
            _flowNavigationEvents.SearchForHearingInstrumentsTimedOut += FlowNavigationEvents_SearchForHIsTimedOut;
        }

        protected override void DetachFlowNavigationEvents()
        {
            base.DetachFlowNavigationEvents();
            _flowNavigationEvents.MagicPairingSucceeded -= FlowNavigationEvents_MagicPairingSucceeded;
            _flowNavigationEvents.UserTappedDoneWithMagicPairingIntro -= FlowNavigationEvents_UserTappedDoneWithMagicPairingIntro;
            _flowNavigationEvents.UserTappedDoneWithMagicPairingGuide -= FlowNavigationEvents_UserTappedDoneWithMagicPairingGuide;
            _flowNavigationEvents.UserTappedShowMeHowToEnableMagicPairingMode -= FlowNavigationEvents_UserTappedShowMeHowToEnableMagicPairingMode;
            _flowNavigationEvents.MagicPairingFailed -= FlowNavigationEvents_MagicPairingFailed;
            _flowNavigationEvents.SearchForHearingInstrumentsTimedOut -= FlowNavigationEvents_SearchForHIsTimedOut;
        }

        public override async Task StartAsync()
        {
            // Because || short-circuits, demo mode never calls IsMagicallyPaired, so no device or
            // hearing-model lookup happens in demo mode.
            bool isMagicallyPaired = DemoModeHelper.IsInDemoMode || await IsMagicallyPaired();

            if (isMagicallyPaired)
                await NavigateAsync(typeof(AccessoryPairingCompletedViewModel));
            else
                await NavigateAsync(typeof(AccessoryPairingMagicPairingIntroViewModel));
        }

        private async void FlowNavigationEvents_UserTappedDoneWithMagicPairingIntro(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryPairingMagicPairingViewModel));
        }

        /// <summary>
        /// Checks the device held by the pairing-manager singleton against the current hearing
        /// system, not anything in ViewModelParameters.
        /// </summary>
        private async Task<bool> IsMagicallyPaired()
        {
            IAccessoryPairingManager accessoryPairingManager = Mvx.IoCProvider.GetSingleton<IAccessoryPairingManager>();
            var hearingModel = await Singleton.Get<IHearingModel>();
            // The helper returns a tuple; only its second item decides the result here.
            return (await MagicPairingHelper.IsAccessoryMagicPaired(accessoryPairingManager.FoundDevice,
                hearingModel.CurrentHearingSystem)).Item2;
        }

        private async void FlowNavigationEvents_MagicPairingSucceeded(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryPairingCompletedViewModel));
        }

        private async void FlowNavigationEvents_MagicPairingFailed(object sender, EventArgs e)
        {
            // Opened as a modal with no back button, over the magic-pairing screen.
            await NavigateAsync(typeof(AccessoryPairingFlowFailedDialogViewModel), false, true);
        }

        /// <summary>
        /// Leads to the same pairing screen as finishing the intro, so the guide is a detour that
        /// returns to it.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedDoneWithMagicPairingGuide(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryPairingMagicPairingViewModel));
        }
        private async void FlowNavigationEvents_UserTappedShowMeHowToEnableMagicPairingMode(object sender, EventArgs e)
        {
            // The guide is the one screen here opened with a back button, so the user can leave
            // it.
            await NavigateAsync(typeof(AccessoryPairingMagicPairingGuideViewModel), true);
        }

        /// <summary>
        /// A timed-out search opens the "not connected" dialog modally; its TryAgain is handled by
        /// the base class, which only closes the dialog.
        /// </summary>
        private async void FlowNavigationEvents_SearchForHIsTimedOut(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryPairingHIsNotConnectedDialogViewModel), false, true);
        }
    }
}
