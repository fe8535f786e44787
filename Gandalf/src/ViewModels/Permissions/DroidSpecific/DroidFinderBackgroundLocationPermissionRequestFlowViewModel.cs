/*
 * Second step of the finder location flow: it asks for background (always) location access. It
 * gives the base flow its texts and a separate past-denial key. Once the permission is granted, it
 * closes itself and then stores a FindMyHearingAidsRequestedMessage in the shared ActionQueue.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Cross.Events.Queue;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.Permissions.DroidSpecific
{
    public class DroidFinderBackgroundLocationPermissionRequestFlowViewModel : DroidLocationPermissionFlowViewModel<Microsoft.Maui.ApplicationModel.Permissions.LocationAlways>
    {
        protected override ILogger Logger { get; } = LogProvider.LogManager.GetLogger<DroidFinderBackgroundLocationPermissionRequestFlowViewModel>();

        public DroidFinderBackgroundLocationPermissionRequestFlowViewModel(MvvmCross.Navigation.IMvxNavigationService navigationService, IPermissionManager permissionManager, Persistence.IPersistenceManager persistenceManager) : base(navigationService, permissionManager, persistenceManager)
        {
        }

        protected override StringsIds GetNavigationBarTitleLabelText()
        {
            return new StringsIds("NavigationBarTitleLocation");
        }

        protected override StringsIds GetTitleText()
        {
            return new StringsIds("FavoriteDetailsLocationLocationPermissionsHeader");
        }

        protected override StringsIds GetDescriptionText()
        {
            return new StringsIds("BackgroundLocationPermissionsBody");
        }

        protected override StringsIds GetPrimaryButtonText()
        {
            return new StringsIds("AssistLiveCallNotificationGrantPermission");
        }

        protected override string GetHasPermissionDeniedInPastPersistanceKey()
        {
            // Distinct from the when-in-use key, so a recorded denial of one permission does not
            // send the other permission's button straight to settings.
            return "settings.permissions.hasdeniedlocationalwayspermissioninpast";
        }

        protected override async Task OnPermissionGrantedSuccessfully()
        {
            // The page is closed first, and the request message is stored only after the close
            // completes.
            await NavigationService.Close(this);

            await ActionQueue.Instance.Store(new FindMyHearingAidsRequestedMessage(this));
        }
    }
}
