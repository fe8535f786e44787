/*
 * Sets up the screen shown after a firmware update fails. It hides the right navigation action,
 * shows a failure image, a title and one of two descriptions, and shows retry and exit buttons.
 * The description is chosen by four checks on Parameter in SpecialErrorCaseOnIos. Retry is handled
 * by the flow navigation manager, which opens a fresh progress screen.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.FirmwareUpdate
{
    /// <summary>
    /// Failure screen for the firmware update; offers retry or exit, each reported to the flow
    /// manager before the base command runs.
    /// </summary>
    public class AccessoryFirmwareUpdateFailedViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        public AccessoryFirmwareUpdateFailedViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager)
            : base(navigationService, flowManager)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();

            RightNavigationBarActionVisible = false;
            ImagePath = "status_fail";

            Title.Text = new StringsIds("RFUInstallationFailedTitleLabel");
            // The iOS-specific text is shown only when every condition in SpecialErrorCaseOnIos
            // holds.
            Description.Text = SpecialErrorCaseOnIos()
                ? new StringsIds("RFUInstructionsErrorTextIOS")
                : new StringsIds("RFUInstructionsErrorText");

            PrimaryAction.Label.Text = new StringsIds("EntryflowButtonRetry");
            PrimaryActionVisible = true;

            SecondaryAction.Label.Text = new StringsIds("ConsentPopupToolbarItemExit");
            SecondaryActionVisible = true;
        }

        private bool SpecialErrorCaseOnIos()
        {
            var caseHi = Parameter.AccessoryType == AccessoryType.HI;
            var caseVersion = Parameter.AdvertisementPackage != null
                && Parameter.AdvertisementPackage.AccessoryFirmwareVersion <= new Version(1, 0, 1, 80);
            var caseOs = H.Mobile.Platform.IsIOS;
            // The comparison is strict, so exactly five minutes of elapsed update time gives
            // false.
            var caseTime = Parameter.FirmwareUpdateElapsedTime > TimeSpan.FromMinutes(5);

            return caseHi && caseVersion && caseOs && caseTime;
        }

        protected override Task DoPrimaryCommand()
        {
            // The flow manager answers this event by navigating to a new progress view model,
            // which starts the whole transfer again.
            FlowManager.FlowNavigationEvents.RaiseUserTappedRetryOnFirmwareUpdateFailed();
            return base.DoPrimaryCommand();
        }

        protected override Task DoSecondaryCommand()
        {
            FlowManager.FlowNavigationEvents.RaiseUserTappedExitOnFirmwareUpdateFailed();
            return base.DoSecondaryCommand();
        }
    }
}
