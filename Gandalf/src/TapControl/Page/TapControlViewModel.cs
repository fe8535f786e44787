/*
 * Tap-control settings screen with one section per ear: Prepare configures the right and then the
 * left section from the current hearing system, and Initialize sets up the navigation bar. The
 * left navigation action detaches both sections' state subscriptions and then closes the page.
 */
using System;
using System.Threading.Tasks;

using Gandalf.Classes;
using Gandalf.TapControl.Page.Settings;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.SettingsItem;

using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using CyveZo.App.Model;
using Resources;



namespace Gandalf.TapControl.Page
{
    public class TapControlViewModel : BaseStandardViewModel
    {
        private readonly IHearingModel _hearingModel;
        public TapControlSectionModel RightSection { get; } = new TapControlSectionModel();
        public TapControlSectionModel LeftSection { get; } = new TapControlSectionModel();

        public TapControlViewModel(
            IMvxNavigationService navigationService,
            IHearingModel hearingModel) : base(navigationService)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

        public override void Prepare()
        {
            base.Prepare();

            SetupSection(
                RightSection,
                _hearingModel.CurrentHearingSystem.Right);

            SetupSection(
                LeftSection,
                _hearingModel.CurrentHearingSystem.Left);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Only the left action is shown; it is the close action handled by
            // DoLeftNavigationBarCommand.
            LeftNavigationBarActionVisible = true;
            RightNavigationBarActionVisible = false;

            NavigationBarTitleLabel.Text =
                new StringsIds("TapControlFeature");
        }

        /// <summary>
        /// An inactive section returns early with Header, AnswerPhone, ChangeProgram and Spinner
        /// unset and no subscription, so its later Detach has nothing to dispose.
        /// </summary>
        private void SetupSection(TapControlSectionModel model, IHearingInstrument hearingInstrument)
        {
            model.SetupEnabledState(hearingInstrument);
            if (!model.Active)
            {
                return;
            }

            // Picks the side-specific header string from the instrument's Side; any side other
            // than Right gets the left text.
            var headerText =
                hearingInstrument.Side == HearingInstrumentSide.Right
                    ? new StringsIds(
                        "RFUFirmwareRightHIBody")
                    : new StringsIds(
                        "RFUFirmwareLeftHIBody");

            model.Header = new LabelViewModel
            {
                Text = headerText,
                FontStyle = SharedThemeManager.Theme.FontStyles.ItemTitle
            };

            model.AnswerPhone = model.AnswerPhoneEnabled
                ? new SimpleSettingsItemViewModel(new AnswerPhoneSettings(hearingInstrument))
                : null;

            // SetupEnabledState always sets ChangeProgramEnabled to false, so this yields null.
            model.ChangeProgram = model.ChangeProgramEnabled
                ? new SimpleSettingsItemViewModel(new ChangeProgramSettings(hearingInstrument))
                : null;

            model.Spinner =
                new SpinnerViewModel(
                    new StringsIds("GCConnecting0Header"));
            
            // Seeds the spinner with the same rule OnStateChanged uses, so it is right before any
            // state change is reported.
            model.ShowSpinner = hearingInstrument.State != HearingInstrumentState.Connected;
            model.Attach(hearingInstrument);
        }

        protected override Task DoLeftNavigationBarCommand()
        {
            RightSection?.Detach();
            LeftSection?.Detach();
            // Detaching first stops state callbacks into both sections before the page is closed.
            return NavigationService.Close(this);
        }
    }
}
