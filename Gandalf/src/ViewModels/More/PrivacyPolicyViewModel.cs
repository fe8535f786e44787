/*
 * Shows the privacy policy HTML page through the shared HTML page base, passing the privacy body
 * legal resource with its key, and logs a navigation event to the privacy policy view on
 * construction.
 */
using Gandalf.Classes;
using Gandalf.SharedResources;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.More
{
    public class PrivacyPolicyViewModel : HtmlPageViewModel
    {
        public PrivacyPolicyViewModel(IMvxNavigationService navigationService)
            : base(navigationService, new StringsIds("MoreGeneralLegalSubmenuPrivacyPolicyText"), new StringsIds("PrivacyBody", Resources.StringsLegal.PrivacyBody))
        {
            Tracker.NavigationEvent().NavigatedTo(ViewType.PrivacyPolicy);
        }
    }
}
