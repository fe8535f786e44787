/*
 * View model for the About page. It hands its HtmlPageViewModel base a header title id, a body
 * string id with its text and two flags. It adds a command that navigates to the user logging
 * settings, and reports navigation to the Terms view as soon as it is constructed.
 */
using Resources;

namespace Gandalf.ViewModels.Terms
{
    using MvvmCross.Commands;
    using Gandalf.ViewModels.Common;
    using CyveZo.App.Tracking.Gandalf.Events;
    using CyveZo.App.Tracking.Gandalf.Extensions;

    public class AboutViewModel: HtmlPageViewModel
    {
        private IMvxCommand showUserLoggingSettings;

        public AboutViewModel(MvvmCross.Navigation.IMvxNavigationService navigationService):base(navigationService,new Classes.StringsIds(nameof(Strings.AboutHeaderTitle)), new Classes.StringsIds(nameof(StringsLegal.AboutBody), StringsLegal.AboutBody), true, false)
        {
            this.showUserLoggingSettings = new MvxCommand(async () => 
            {
                await this.NavigationService.Navigate<More.UserLoggingViewModel>();
            });

            this.Tracker.NavigationEvent().NavigatedTo(ViewType.Terms);
        }

        public IMvxCommand ShowUserLoggingSettings
        {
            get => this.showUserLoggingSettings;
            set => this.SetProperty(ref this.showUserLoggingSettings, value);
        }
    }
}
