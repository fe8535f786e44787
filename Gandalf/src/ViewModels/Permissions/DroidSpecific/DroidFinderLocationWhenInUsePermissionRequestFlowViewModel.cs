/*
 * First step of the finder location flow: it asks for location access while the app is in use. It
 * gives the base flow its texts and its own past-denial key. When the permission is granted, it
 * moves on to the background location step instead of closing.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.Permissions.DroidSpecific
{
    public class DroidFinderLocationWhenInUsePermissionRequestFlowViewModel : DroidLocationPermissionFlowViewModel<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>
    {
        protected override ILogger Logger { get; } = LogProvider.LogManager.GetLogger<DroidFinderLocationWhenInUsePermissionRequestFlowViewModel>();

        public DroidFinderLocationWhenInUsePermissionRequestFlowViewModel(MvvmCross.Navigation.IMvxNavigationService navigationService, IPermissionManager permissionManager, Persistence.IPersistenceManager persistenceManager) : base(navigationService, permissionManager, persistenceManager)
        {
        }

        protected override StringsIds GetNavigationBarTitleLabelText()
        {
            return new StringsIds("NavigationBarTitleLocation");
        }

        protected override StringsIds GetTitleText()
        {
            return new StringsIds("GCLocationPermissionTitle");
        }

        protected override StringsIds GetDescriptionText()
        {
            return new StringsIds("GCAllowLocationBody");
        }

        protected override StringsIds GetPrimaryButtonText()
        {
            return new StringsIds("GCLocationPermissionAllowButtonLabel");
        }

        protected override string GetHasPermissionDeniedInPastPersistanceKey()
        {
            return "settings.permissions.hasdeniedlocationwheninusagepermissioninpast";
        }

        /// <summary>
        /// This page is not closed here, so it stays beneath the background step. That step closes
        /// only itself when it succeeds.
        /// </summary>
        protected override Task OnPermissionGrantedSuccessfully()
        {
            return NavigationService.Navigate<DroidFinderBackgroundLocationPermissionRequestFlowViewModel>();
        }
    }
}
