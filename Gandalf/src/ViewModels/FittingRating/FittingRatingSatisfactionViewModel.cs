/*
 * Asks the user to rate the fitting with one of three smileys. Initialize loads the rating only
 * when the navigation manager has none. If that rating cannot be rated, it sets the error state
 * and moves on. A tap marks the choice as selected and disables all three choices. It then stores
 * the mapped value on the manager's CurrentRating, advances the flow and clears pending rating
 * push notifications. The upload step later submits that same CurrentRating object.
 */
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.ROS;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ViewModels.FittingRating
{
    public class FittingRatingSatisfactionViewModel : MvxViewModel
    {
        private readonly IFittingRatingNavigationManager FittingRatingNavigationManager;
        private readonly IFittingRatingRepository FittingRatingRepository;
        private readonly IRosNotificationChecker _rosNotificationChecker;

        /// <summary>
        /// Icon names are built as a base plus a mood: the outline variant is shown by default and
        /// the filled variant when selected.
        /// </summary>
        private const string IconOutlineBase = "ros_fitting_outline_";
        private const string IconFilledBase = "ros_fitting_filled_";

        private const string IconDefaultSad = IconOutlineBase + "sad";
        private const string IconDefaultNeutral = IconOutlineBase + "mellow";
        private const string IconDefaultHappy = IconOutlineBase + "smile";

        private const string IconSelectedSad = IconFilledBase + "sad";
        private const string IconSelectedNeutral = IconFilledBase + "mellow";
        private const string IconSelectedHappy = IconFilledBase + "smile";


        public LabelViewModel SatisfiedText { get; set; }
        public LabelViewModel RatingInfoText { get; set; }
        public PelnoDor TintColor { get; set; } = SharedThemeManager.LightTheme.Brand;
        public ChoiceViewModel<FittingRatingSmileyEnums> SadChoice { get; set; }
        public ChoiceViewModel<FittingRatingSmileyEnums> NeutralChoice { get; set; }
        public ChoiceViewModel<FittingRatingSmileyEnums> HappyChoice { get; set; }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, nameof(IsLoading)); }
        }

        public FittingRatingSatisfactionViewModel(IFittingRatingNavigationManager fittingRatingNavigationManager,
            IFittingRatingRepository fittingRatingRepository,
            IRosNotificationChecker rosNotificationChecker)
        {
            FittingRatingNavigationManager = fittingRatingNavigationManager;
            FittingRatingRepository = fittingRatingRepository;
            _rosNotificationChecker = rosNotificationChecker;
            SadChoice = CreateChoiceViewModel(new StringsIds("FPRSatisfactionAnswerBad"), IconDefaultSad, IconSelectedSad, SharedThemeManager.LightTheme.Alert, FittingRatingSmileyEnums.Sad);
            NeutralChoice = CreateChoiceViewModel(new StringsIds("FPRSatisfactionAnswerMedium"), IconDefaultNeutral, IconSelectedNeutral, SharedThemeManager.LightTheme.Mellow, FittingRatingSmileyEnums.Neutral);
            HappyChoice = CreateChoiceViewModel(new StringsIds("FPRSatisfactionAnswerGood"), IconDefaultHappy, IconSelectedHappy, SharedThemeManager.LightTheme.Success, FittingRatingSmileyEnums.Happy);
            RatingInfoText = RosStylingHelper.CreateCenterHeader(new StringsIds("FPRSatisfactionQuestion"));
            SatisfiedText = new LabelViewModel
            {
                Text = new StringsIds("FPRDisclaimerFooter"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.LegalDisclaimerSmallBody
            };
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // A rating the manager already holds is reused without a download.
            if (FittingRatingNavigationManager.CurrentRating == null)
            {
                // IsLoading is reset on both the error path and the success path.
                IsLoading = true;
                await FittingRatingRepository.DownloadFittingRatingAsync();

                // This is false when no rating was loaded, or when the loaded rating is Submitted
                // or Expired.
                if (!FittingRatingRepository.CanRateFitting)
                {
                    IsLoading = false;
                    SetErrorState();
                    return;
                }

                // The manager now shares the repository's model. In demo mode that model is a
                // fresh Open instance.
                FittingRatingNavigationManager.CurrentRating = FittingRatingRepository.FittingRating;
                IsLoading = false;
            }
        }

        private void OnChoiceClicked(ChoiceViewModel<FittingRatingSmileyEnums> choice)
        {
            // Clearing the commands right after selecting stops a second tap from storing and
            // submitting another value.
            choice.IsSelected = true;
            RemoveClickCommands();

            // The value must be stored before GoToNextState, because the next steps read
            // CurrentRating.Value and submit CurrentRating.
            FittingRatingNavigationManager.CurrentRating.Value = this.MapFromSmileyViewModel(choice);
            SubmitChoice();
            ClearRFTRatingPushNotifications();
        }

        private void ClearRFTRatingPushNotifications()
        {
            // Pending notifications of all three rating types are cleared once a choice has been
            // made.
            _rosNotificationChecker.ClearPendingRosNotifications(RosRemoteNotificationType.RFTRating);
            _rosNotificationChecker.ClearPendingRosNotifications(RosRemoteNotificationType.RFTRatingFinal);
            _rosNotificationChecker.ClearPendingRosNotifications(RosRemoteNotificationType.RFTRatingReminder);
        }

        private RFTRatingsValue MapFromSmileyViewModel(ChoiceViewModel<FittingRatingSmileyEnums> choice)
        {
            switch (choice.CategoryEnum)
            {
                case FittingRatingSmileyEnums.Sad:
                    return RFTRatingsValue.Sad;
                case FittingRatingSmileyEnums.Neutral:
                    return RFTRatingsValue.Neutral;
                case FittingRatingSmileyEnums.Happy:
                    return RFTRatingsValue.Happy;
                default:
                    // Any unknown smiley maps to NotSet, which the thank-you page treats the same
                    // as Happy.
                    return RFTRatingsValue.NotSet;
            }
        }

        private void SubmitChoice()
        {
            FittingRatingNavigationManager.GoToNextState();
        }

        private void RemoveClickCommands()
        {
            SadChoice.ClickCommand = null;
            NeutralChoice.ClickCommand = null;
            HappyChoice.ClickCommand = null;
        }

        private void SetErrorState()
        {
            // SubmitError is set before advancing, so the state step sees the error.
            FittingRatingNavigationManager.SubmitStateEnum = SubmitStateEnum.SubmitError;
            FittingRatingNavigationManager.GoToNextState();
        }

        private ChoiceViewModel<FittingRatingSmileyEnums> CreateChoiceViewModel(StringsIds label, string defaultIcon, string selectedIcon, PelnoDor selectedColor, FittingRatingSmileyEnums fittingRatingSmileyEnum)
        {
            // The icon starts with the default name. The selected name is passed to the
            // ChoiceViewModel constructor, and SelectedColor tints the selected state.
            var choiceViewModel = new ChoiceViewModel<FittingRatingSmileyEnums>(defaultIcon, selectedIcon)
            {
                Label = new LabelViewModel
                {
                    Text = label,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered

                },
                Icon = new IconViewModel
                {
                    IconName = defaultIcon,
                    NormalColor = SharedThemeManager.LightTheme.Element,
                    SelectedColor = selectedColor
                },
                CategoryEnum = fittingRatingSmileyEnum

            };

            // The command is attached after construction, because the lambda has to capture the
            // finished choiceViewModel instance.
            choiceViewModel.ClickCommand = new MvxCommand(() => OnChoiceClicked(choiceViewModel));

            return choiceViewModel;
        }
    }
}
