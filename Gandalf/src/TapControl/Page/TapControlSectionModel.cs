/*
 * Holds one side's tap-control state: SetupEnabledState decides from the instrument's state and
 * feature availability whether the side is active, and Attach subscribes to State changes so
 * ShowSpinner follows the connection. Detach disposes that subscription, and the owning view model
 * fills in the item view models.
 */
using System;
using System.ComponentModel;

using Gandalf.Classes;
using Gandalf.TapControl.Page.Settings;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.SettingsItem;

using MvvmCross.ViewModels;

using CyveZo.App.Model;
using CyveZo.App.Model.Extensions.PropertyChangedSubscription;
using Resources;

namespace Gandalf.TapControl.Page
{
    public class TapControlSectionModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Handle returned by Attach; Detach disposes only the one stored by the latest Attach.
        /// </summary>
        private IDisposable _subscription;
        public bool Active { get; private set; }
        public bool AnswerPhoneEnabled { get; private set; }
        public bool ChangeProgramEnabled { get; private set; }
        public bool BothEnabled => AnswerPhoneEnabled && ChangeProgramEnabled;

        public LabelViewModel Header { get; set; }
        public SimpleSettingsItemViewModel? AnswerPhone { get; set; }
        public SimpleSettingsItemViewModel? ChangeProgram { get; set; }
        public SpinnerViewModel Spinner { get; set; }

        private bool _showSpinner;
        public bool ShowSpinner { 
            get => _showSpinner;
            set
            {
                // Unlike the auto-properties, this raises PropertyChanged when the value differs,
                // so a bound spinner follows connection changes.
                SetProperty(ref _showSpinner, value);
            }
        }

        public void Detach()
        {
            _subscription?.Dispose();
        }

        public void Attach(IHearingInstrument hearingInstrument)
        {
            var propertyName = nameof(IHearingInstrument.State);
            _subscription = hearingInstrument
                .SubscribePropertyChanged<HearingInstrumentState>(propertyName, OnStateChanged);
        }

        private void OnStateChanged(HearingInstrumentState state)
        {
            // The spinner shows for every state except Connected, including NotConnected.
            ShowSpinner = state != HearingInstrumentState.Connected;
        }

        public void SetupEnabledState(IHearingInstrument hearingInstrument)
        {
            var notInNotConnectedState = hearingInstrument.State != HearingInstrumentState.NotConnected;

            AnswerPhoneEnabled = hearingInstrument.AnswerCallsTapFeatureAvailable ||
                                 DemoModeHelper.IsInDemoMode;
            ChangeProgramEnabled = false;

            // ChangeProgramEnabled is always false above, so Active is true only when the state is
            // not NotConnected and the answer-calls feature is available or demo mode is on; for
            // example, NotConnected with the feature available gives false.
            Active = notInNotConnectedState && (AnswerPhoneEnabled || ChangeProgramEnabled);                 
        }
    }
}
