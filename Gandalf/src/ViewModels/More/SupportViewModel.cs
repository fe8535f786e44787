using Gandalf.Classes;
using Gandalf.SharedResources;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.More
{
    /// <summary>
    /// Support page. It shows the localized support HTML and logs a navigation event when it is
    /// created.
    /// </summary>
    public class SupportViewModel : HtmlPageViewModel
    {
        public SupportViewModel(IMvxNavigationService navigationService)
            : base(navigationService, new StringsIds("MoreGeneralSupportText"), new StringsIds("SupportBody", Resources.StringsLegal.SupportBody))
        {
            Tracker.NavigationEvent().NavigatedTo(ViewType.Support);
        }
    }
}
