/*
 * Failure screen of the guide: it shows two numbered repair steps and a bordered button that opens
 * the Bluetooth settings, and it watches the streaming manager's precondition event. When that
 * event reports true, it closes itself and navigates to the success screen. The handler is
 * attached in the constructor, re-attached once in ViewAppearing and detached in ViewDisappeared,
 * so it reacts from construction until the screen disappears, and again whenever it reappears.
 */
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using CyveZo.App.Model.Analytics;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.External;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;

namespace Gandalf.ViewModels.Help
{
    public class AshaGuideFailureViewModel : AshaGuideBaseViewModel
    {
        private LabelViewModel _pointNumber1Detail;
        private LabelViewModel _pointNumber2Detail;
        private LabelViewModel _number1;
        private LabelViewModel _number2;
        private readonly IOpenUrlService _openUrlService;
        private readonly IDirectStreamingManager _directStreamingManager;

        public ButtonViewModel GotoBluetoothSettingsButton { get; set; }

        public LabelViewModel PointNumber1Detail
        {
            get => _pointNumber1Detail;
            set => SetProperty(ref _pointNumber1Detail, value);
        }

        public LabelViewModel PointNumber2Detail
        {
            get => _pointNumber2Detail;
            set => SetProperty(ref _pointNumber2Detail, value);
        }

        public LabelViewModel Number1
        {
            get => _number1;
            set => SetProperty(ref _number1, value);
        }
        public LabelViewModel Number2

        {
            get => _number2;
            set => SetProperty(ref _number2, value);
        }

        public AshaGuideFailureViewModel(IOpenUrlService urlService,
        IDirectStreamingManager directStreamingManager,
        IBadgeManager badgeManager,
        IMvxNavigationService navigationService) : base(badgeManager, navigationService)
        {
            _openUrlService = urlService ?? throw new ArgumentNullException(nameof(urlService));
            _directStreamingManager = directStreamingManager ?? throw new ArgumentNullException(nameof(directStreamingManager));
            // Attached at construction so that a change before the first appearance is not missed.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += DirectAudioStreamingMenuItemPreconditionsChanged;
            SetUIElements();
	    }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Removing before adding leaves exactly one subscription, since removing a handler
            // that is not attached does nothing; without it, the constructor's subscription plus
            // this one would run the handler twice and navigate twice.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged -= DirectAudioStreamingMenuItemPreconditionsChanged;
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += DirectAudioStreamingMenuItemPreconditionsChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Detached so a hidden screen does not navigate; ViewAppearing attaches it again when
            // the screen returns.
            _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged -= DirectAudioStreamingMenuItemPreconditionsChanged;
        }

        /// <summary>
        /// async void because it is an event handler; a false flag leaves the failure screen in
        /// place.
        /// </summary>
        private async void DirectAudioStreamingMenuItemPreconditionsChanged(object sender, bool isHIConnectedAsAshaSupported)
        {
            if (!isHIConnectedAsAshaSupported)
            {
                return;
            }

            // Closing before navigating makes the success screen replace this one rather than
            // stack above it.
            await NavigationService.Close(this);

            await NavigationService.Navigate<AshaGuideSuccessViewModel>();
        }

        private void GotoBluetoothSettingsOnClick()
        {
            _openUrlService.OpenBluetoothSettings();
        }

        private void SetUIElements()
        {
            // The first paragraph uses the same text key as the success screen's first paragraph;
            // the steps that follow come from the repair keys.
            Paragraph1 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingSucces1"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft }.Bolded();
            Paragraph2 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingRepair0"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft }.Bolded();
            PointNumber1Detail = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingRepair1"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
            PointNumber2Detail = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingRepair2"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
            // Step numbers are passed as the second StringsIds argument with an empty first one,
            // and they are centred, unlike the left-aligned step details.
            Number1 = new LabelViewModel { Text = new StringsIds("", "1"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyCentered };
            Number2 = new LabelViewModel { Text = new StringsIds("", "2"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyCentered };
            GotoBluetoothSettingsButton = ButtonViewModelFactory.CreateBorderedButton(string.Empty, new StringsIds("MyCyvezoDirectStreamingBluetoothSettings"), new MvxCommand(GotoBluetoothSettingsOnClick), ColorStyles.Dark);
        }
    }
}
