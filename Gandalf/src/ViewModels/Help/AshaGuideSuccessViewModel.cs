/*
 * Success screen of the guide: two paragraphs confirming the setup, plus a watch on the streaming
 * manager's precondition event. When that event reports false, it closes itself and opens the
 * failure screen, the reverse of the failure screen's handler, so the two screens swap as the
 * condition changes.
 */
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using System;

namespace Gandalf.ViewModels.Help
{
    public class AshaGuideSuccessViewModel : AshaGuideBaseViewModel
    {
        private readonly IDirectStreamingManager _directStreamingManager;
        public AshaGuideSuccessViewModel(IDirectStreamingManager directStreamingManager,
            IBadgeManager badgeManager,
            IMvxNavigationService navigationService) : base(badgeManager, navigationService)
        {
            _directStreamingManager = directStreamingManager ?? throw new ArgumentNullException(nameof(directStreamingManager));
            // Attached at construction so that a change before the first appearance is not missed.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += DirectAudioStreamingMenuItemPreconditionsChanged;
            SetUIElements();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Remove-then-add keeps a single subscription on top of the constructor's one, so one
            // event triggers one navigation.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged -= DirectAudioStreamingMenuItemPreconditionsChanged;
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += DirectAudioStreamingMenuItemPreconditionsChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Detached while hidden; ViewAppearing attaches it again.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged -= DirectAudioStreamingMenuItemPreconditionsChanged;
        }

        private async void DirectAudioStreamingMenuItemPreconditionsChanged(object sender, bool isHIConnectedAsAshaSupported)
        {
            // A true flag means the success state still holds, so nothing happens.
            if (isHIConnectedAsAshaSupported)
            {
                return;
            }

            // Closing first lets the failure screen replace this one.
            await NavigationService.Close(this);

            await NavigationService.Navigate<AshaGuideFailureViewModel>();
        }

        private void SetUIElements()
        {
            Paragraph1 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingSucces1"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft }.Bolded();
            Paragraph2 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingSucces2"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        }
    }
}
