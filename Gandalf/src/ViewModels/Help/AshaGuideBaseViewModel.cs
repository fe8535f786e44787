/*
 * Base for the guide screens: it builds a header whose left button closes the current view model
 * through the navigation service, holds two paragraph labels for subclasses to fill, and clears
 * the direct audio streaming badge each time the view appears. A subclass must pass a non-null
 * badge manager or the constructor throws.
 */
using System.Linq;
using Gandalf.Classes;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Help
{
    public class AshaGuideBaseViewModel : BaseViewModel
    {
        private readonly IBadgeManager _badgeManager;
        private LabelViewModel _paragraph1;
        private LabelViewModel _paragraph2;
        public IMvxNavigationService NavigationService { get; }

        public HeaderViewModel HeaderControl { get; set; }

        public LabelViewModel Paragraph1
        {
            get => _paragraph1;
            set => SetProperty(ref _paragraph1, value);
        }

        public LabelViewModel Paragraph2
        {
            get => _paragraph2;
            set => SetProperty(ref _paragraph2, value);
        }

        protected AshaGuideBaseViewModel(IBadgeManager badgeManager, IMvxNavigationService navigationService) : base(navigationService)
        {
            _badgeManager = badgeManager ?? throw new System.ArgumentNullException(nameof(badgeManager));
            NavigationService = navigationService;
            HeaderControl = HeaderViewModelFactory.CreateHeader(new StringsIds("MyCyvezoLearningMenuTitleDirectStreaming"), ColorStyles.Light)
              .AddButton(new StringsIds(), new MvxCommand(GoBack), Alignment.Left);

            // The first header button is taken to be the back button added just above; its icon
            // name is set here, after the header is built.
            HeaderControl.ButtonList.FirstOrDefault().Icon.IconName = "icon_arrow_back_m";
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Runs on every appearance after the base call, so returning to any guide screen sets
            // the badge count under this key back to zero.
            ResetDirectAudioStreamingBadge();
        }

        /// <summary>
        /// async void because MvxCommand takes a plain action; the close is awaited inside, and
        /// nothing awaits this method.
        /// </summary>
        private async void GoBack()
        {
            await NavigationService.Close(this);
        }

        private void ResetDirectAudioStreamingBadge()
        {
            _badgeManager.SetCount(0, "DirectAudioStreamingCountKey");
        }
    }
}
