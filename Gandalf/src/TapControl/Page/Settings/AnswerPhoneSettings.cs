/*
 * Switch setting that mirrors a hearing instrument's answer-calls tap feature flag: the
 * constructor copies the flag into SwitchValue, and WriteSwitchValue assigns a new value straight
 * to the instrument.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using CyveZo.App.Model;
using Resources;

namespace Gandalf.TapControl.Page.Settings
{
    public class AnswerPhoneSettings : ISwitchSettings, IHeaderSettingsItem
    {
        private readonly IHearingInstrument _hearingInstrument;

        public StringsIds HeaderText { get; } =
            new StringsIds("TapControlPhoneCalls");

        public StringsIds DescriptionText { get; } =
            new StringsIds("TapControlPhoneCallsTxt");

        public AnswerPhoneSettings(IHearingInstrument hearingInstrument)
        {
            _hearingInstrument = hearingInstrument ?? throw new ArgumentNullException(nameof(hearingInstrument));
            // A snapshot taken once; nothing here refreshes it if the instrument's flag changes
            // later.
            SwitchValue = hearingInstrument.AnswerCallsTapFeatureEnabled;
        }

        public bool SwitchValue { get; set; }
        public bool IsToggleSetting => false;

        public Task<bool> WriteSwitchValue(bool value)
        {
            _hearingInstrument.AnswerCallsTapFeatureEnabled = value;
            // Always reports success as a completed task; an exception from the setter propagates
            // instead of returning false.
            return Task.FromResult(true);
        }
    }
}
