/*
 * Shows a location permission page and hands back, through the static Navigate call, which button
 * the user pressed. Navigate creates a fresh shared completion source, opens the page and then
 * waits until a button completes it. The primary button asks the platform for LocationAlways
 * permission and reports true; the secondary button reports false; both then close the page. The
 * returned value says whether the request was made, not whether the permission was granted,
 * because the RequestAsync status is discarded.
 */
using MvvmCross.Commands;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using Gandalf.ViewModels.Base;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Permissions
{
    public class AllowLocationAlwaysPermissionViewModel : BaseStandardViewModel<bool>
    {
        /// <summary>
        /// Shared by all instances and replaced on each Navigate call, so a button completes only
        /// the source created by the most recent call.
        /// </summary>
        static TaskCompletionSource<bool> _finishTcs;
        static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AllowLocationAlwaysPermissionViewModel>();

        public static async Task<bool> Navigate(IMvxNavigationService navigationService)
        {
            _finishTcs = new TaskCompletionSource<bool>();

            await navigationService
                .Navigate<AllowLocationAlwaysPermissionViewModel>();

            // Completes only when DoPrimaryCommand or DoSecondaryCommand sets the result, not when
            // the navigation itself finishes.
            return await _finishTcs.Task;
        }

        public AllowLocationAlwaysPermissionViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "location";

            RightNavigationBarActionVisible = false;
            NavigationBarTitleLabel.Text = new StringsIds("GCLocationPermissionTitle");
            Title.Text = new StringsIds("LocationPermissionsHeader");
            Description.Text = new StringsIds("FavoriteDetailsLocationLocationPermissionsBody");
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            // The text passed in by the caller is ignored, so the label is always this fixed
            // string; the same applies to the secondary button below.
            return base.CreatePrimaryButton(command,  new StringsIds("ErrorGettingGoToSettingsButtonText"));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreateSecondaryButton(command,new StringsIds("ViewAlertsNPSButton1"));
        }

        protected override async Task DoPrimaryCommand()
        {
            Logger.Debug("Requesting Permissions.LocationAlways");

            await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>();
            // The result is set before the page closes, so the awaiting Navigate call can resume
            // while the close is still in progress.
            _finishTcs.TrySetResult(true);
            await NavigationService.Close(this);
        }

        protected override async Task DoSecondaryCommand()
        {
            _finishTcs.TrySetResult(false);
            await NavigationService.Close(this);
        }
    }
}
